/*
 * Checks the loading screen, UIManager's open, close and cache behaviour, the message box, and
 * message routing through Facade, each against a freshly reset scene. UIs are found as children of
 * UIManager by prefab name, and labels are read from Text components by path.
 * Facade.SendMessageCommand delivers to views and observers during the call, so assertions follow
 * each send without running frames.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using LANVAZA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoadingTests
{
    const string Loading = "Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading.prefab";
    const string Background = "Assets/LANVAZA/UI/Loading/Resources/Loading/UI_Loading_Background.prefab";
    const string MessageBox = "Assets/LANVAZA/UI/Common/Resources/Common/UI_MessageBox.prefab";
    const string WaitMask = "Assets/LANVAZA/UI/Common/Resources/Common/UI_NetworkWaitMask.prefab";

    public LoadingTests()
    {
        TestScene.Reset();
    }

    static Transform UI(string name)
    {
        return UIManager.Instance.transform.Find(name);
    }

    static string TextOf(Transform ui, string path)
    {
        return ui.Find(path).GetComponent<Text>().text;
    }

    /// <summary>
    /// Records the frame count and yields three times; each yield null lets exactly one frame pass,
    /// so consecutive entries differ by 1.
    /// </summary>
    static IEnumerator Routine(List<int> frames)
    {
        for (int i = 0; i < 3; i++)
        {
            frames.Add(Time.frameCount);
            yield return null;
        }
    }

    [Fact]
    public void LoadingScreenShowsTipRunsRoutineAndProgress()
    {
        UIManager.Instance.OpenUI(Loading);
        Host.RunFrames(1);
        Transform ui = UI("UI_Loading");
        Assert.Contains(TextOf(ui, "Center/TipBg/content"), ConfigData.Instance.lanvaza_helptips.Select(t => t.helptip_content));

        var frames = new List<int>();
        Facade.Instance.SendMessageCommand("StartLoading", Routine(frames));
        // Five frames are more than the routine's three steps.
        Host.RunFrames(5);
        Assert.Equal(3, frames.Count);
        Assert.Equal(new[] { 1, 1 }, new[] { frames[1] - frames[0], frames[2] - frames[1] });

        // The slider takes 0.567 as is, while the label truncates 56.7 to 56%; 1.2 shows as 100%.
        Facade.Instance.SendMessageCommand("UpdateLoadingProgress", 0.567f);
        Assert.Equal(0.567f, ui.Find("Bottom/ProgressBar").GetComponent<Slider>().value);
        Assert.Equal("56%", TextOf(ui, "Bottom/ProgressBar/PercentBg/percent"));
        Facade.Instance.SendMessageCommand("UpdateLoadingProgress", 1.2f);
        Assert.Equal("100%", TextOf(ui, "Bottom/ProgressBar/PercentBg/percent"));

        // A closed view no longer takes progress, so the label keeps 100%.
        UIManager.Instance.CloseUI(Loading);
        Facade.Instance.SendMessageCommand("UpdateLoadingProgress", 0.3f);
        Assert.Equal("100%", TextOf(ui, "Bottom/ProgressBar/PercentBg/percent"));
    }

    [Fact]
    public void OpenUIMakesOneInstanceAndClosesOthersOnlyWhenAsked()
    {
        UIManager.Instance.OpenUI(Background);
        // Passing false, like the default, leaves other UIs open; opening Loading twice still
        // gives one instance, two children in all.
        UIManager.Instance.OpenUI(Loading, false);
        UIManager.Instance.OpenUI(Loading);
        Assert.True(UIManager.Instance.HasOpen(Background) && UIManager.Instance.HasOpen(Loading));
        Assert.Equal(2, UIManager.Instance.transform.childCount);

        // Passing true closes every other open UI, hiding it rather than destroying it.
        UIManager.Instance.OpenUI(Background, true);
        Assert.True(UIManager.Instance.HasOpen(Background));
        Assert.False(UIManager.Instance.HasOpen(Loading));
        Assert.False(UI("UI_Loading").gameObject.activeSelf);
    }

    [Fact]
    public void CloseUIHidesOrDestroysAndIgnoresUIsNotOpen()
    {
        UIManager.Instance.OpenUI(Loading);
        Transform ui = UI("UI_Loading");
        // CloseUI without destroy hides the object, and reopening reuses the same instance.
        UIManager.Instance.CloseUI(Loading);
        Assert.False(ui.gameObject.activeSelf);
        UIManager.Instance.OpenUI(Loading);
        Assert.Same(ui, UI("UI_Loading"));
        Assert.True(ui.gameObject.activeSelf);

        // With destroy true the object is gone; closing a UI that is gone or was never opened does
        // nothing.
        UIManager.Instance.CloseUI(Loading, true);
        Assert.False((bool)ui);
        Assert.Null(UI("UI_Loading"));
        UIManager.Instance.CloseUI(Loading, true);
        UIManager.Instance.CloseUI(Background);
        Assert.False(UIManager.Instance.HasOpen(Loading) || UIManager.Instance.HasOpen(Background));
    }

    [Fact]
    public void PushUIInfoCacheAsyncReportsProgressAndCallsBackInOrder()
    {
        string[] names = { Loading, MessageBox, WaitMask };
        UIInfo[] infos = null;
        // Loads one asset per frame, so progress steps by a third: 0, 1/3, 2/3, 1. The callback
        // gets the infos in the order of names, and nothing is instantiated under UIManager.
        IProgress progress = UIManager.Instance.PushUIInfoCacheAsync(names, result => infos = result);
        var seen = new List<float> { progress.Progress };
        for (int i = 0; i < 3; i++)
        {
            Host.RunFrames(1);
            seen.Add(progress.Progress);
        }
        Assert.Equal(new[] { 0f, 1f / 3, 2f / 3, 1f }, seen);
        Assert.Equal(names, infos.Select(info => info.assetName));
        Assert.Equal(0, UIManager.Instance.transform.childCount);
    }

    [Fact]
    public void MessageBoxButtonsRunTheirActionsAndEmptyCancelIsHidden()
    {
        UIManager.Instance.InitGlobalUIInfoPool();
        int confirmed = 0;
        // Confirm runs its delegate and leaves the box open; the cancel action here is
        // CloseMessageBox.
        UIManager.Instance.OpenMessageBox("Retry?", "OK", () => confirmed++, "Cancel", UIManager.Instance.CloseMessageBox);
        Transform box = UI("UI_MessageBox");
        Assert.Equal(new[] { "Retry?", "OK", "Cancel" },
            new[] { TextOf(box, "Content"), TextOf(box, "ConfirmButton/Text"), TextOf(box, "CancelButton/Text") });
        box.Find("ConfirmButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, confirmed);
        box.Find("CancelButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(UIManager.Instance.HasOpen(MessageBox));

        // With no cancel text or action given, the cancel button is hidden.
        UIManager.Instance.OpenMessageBox("Lost", "Retry", UIManager.Instance.CloseMessageBox);
        Assert.True(box.Find("ConfirmButton").gameObject.activeSelf);
        Assert.False(box.Find("CancelButton").gameObject.activeSelf);
        box.Find("ConfirmButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, confirmed);
        Assert.False(UIManager.Instance.HasOpen(MessageBox));
    }

    [Fact]
    public void MessagesReachOnlyEnabledViewsAndRegisteredObservers()
    {
        var bodies = new List<object>();
        var observer = new Observer();
        observer.AddMethod("UpdateLoadingProgress", message => bodies.Add(((IMessage)message).Body));
        observer.RegisterMessage();

        UIManager.Instance.OpenUI(Loading);
        Transform ui = UI("UI_Loading");
        // A disabled CustomView gets no update, though the observer still receives 0.5; once
        // re-enabled, 0.25 shows as 25%.
        ui.GetComponent<CustomView>().enabled = false;
        Facade.Instance.SendMessageCommand("UpdateLoadingProgress", 0.5f);
        // The ?? lets the label be null or empty before any update.
        Assert.Equal("", TextOf(ui, "Bottom/ProgressBar/PercentBg/percent") ?? "");
        ui.GetComponent<CustomView>().enabled = true;
        Facade.Instance.SendMessageCommand("UpdateLoadingProgress", 0.25f);
        Assert.Equal("25%", TextOf(ui, "Bottom/ProgressBar/PercentBg/percent"));

        // After RemoveMessage the observer misses 0.75, so only the first two bodies are recorded.
        observer.RemoveMessage();
        Facade.Instance.SendMessageCommand("UpdateLoadingProgress", 0.75f);
        Assert.Equal(new object[] { 0.5f, 0.25f }, bodies);
    }
}
