/*
 * Covers four separate pieces in the test host: the battle joystick, wing planes following an
 * aircraft, the voice channel manager and store order actions. The joystick tests open UI_Battle,
 * register an observer for CHARACTER_NOTIFY_BY_ID, and call the pointer handlers directly with
 * screen positions computed around the joystick's centre. Voice puts a GameMain in the scene for
 * two frames with Console captured, then returns the log for regex checks. The constructor resets
 * the scene, sets StorePaymentService.Pays to false and calls RtcEngineForGaming.Destroy before
 * every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFramework;
using IAP;
using LANVAZA;
using Payment;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

public class JoystickVoiceOrderTests
{
    const string Battle = "Assets/LANVAZA/UI/Battle/Resources/Battle/UI_Battle.prefab";
    const string AircraftPrefab = "Assets/LANVAZA/Battle/Resources/Battle/CharacterModle/Aircraft.prefab";

    public JoystickVoiceOrderTests()
    {
        TestScene.Reset();
        StorePaymentService.Pays = false;
        agora_gaming_rtc.RtcEngineForGaming.Destroy();
    }

    // The host's event system calls the joystick's handlers with screen positions.
    static PointerEventData At(float x, float y)
    {
        return new PointerEventData { position = new Vector2(x, y) };
    }

    // Opens UI_Battle as the battle does and records each "CHARACTER_NOTIFY_BY_ID" body.
    static JoystickController OpenJoystick(List<object[]> sent, out Vector2 centre)
    {
        GameData.BattleStateData.SelfSeatId = 1;
        UIManager.Instance.OpenUI(Battle);
        Host.RunFrames(1);
        var observer = new Observer();
        observer.AddMethod("CHARACTER_NOTIFY_BY_ID", m => sent.Add(((IMessage)m).Body as object[]));
        observer.RegisterMessage();
        JoystickController joystick = UIManager.Instance.transform.Find("UI_Battle/Joystick").GetComponent<JoystickController>();
        Vector3 local = joystick.transform.localPosition;
        // Screen centre (integer division) plus the joystick's local offset; for example, a
        // 1280x720 screen with local (-400, -200) gives (240, 160).
        centre = new Vector2(Screen.width / 2 + local.x, Screen.height / 2 + local.y);
        return joystick;
    }

    static void Near(Vector2 expected, Vector2 actual)
    {
        // Compares within 0.01 in length because the axes come from float math.
        Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    }

    [Fact]
    public void JoystickDragSendsClampedAxisAndReleaseStops()
    {
        var sent = new List<object[]>();
        JoystickController joystick = OpenJoystick(sent, out Vector2 c);
        // The axis is measured from the press point, not the centre: pressing at (+10, 0) and
        // dragging to (+40, +40) gives (30, 40). The first drag sends DRAG and MOVE; the second,
        // 990 to the right, sends only DRAG, clamped to the joystick radius (half its width).
        joystick.OnPointerDown(At(c.x + 10, c.y));
        joystick.OnDrag(At(c.x + 40, c.y + 40));
        joystick.OnDrag(At(c.x + 1000, c.y));
        Assert.Equal(new object[] { 1, "JOYSTICK_DRAG", 1, "JOYSTICK_MOVE", 1, "JOYSTICK_DRAG" }, sent.SelectMany(b => b.Take(2)));
        Near(new Vector2(30, 40), (Vector2)sent[0][2]);
        Near(new Vector2(30, 40), (Vector2)sent[1][2]);
        float radius = joystick.GetComponent<RectTransform>().sizeDelta.x / 2;
        Near(new Vector2(radius, 0), (Vector2)sent[2][2]);
        Transform thumb = joystick.transform.Find("Thumb");
        Near(new Vector2(radius, 0), thumb.localPosition);

        // Release sends JOYSTICK_STOP and returns the thumb to the centre.
        joystick.OnPointerUp(At(c.x, c.y));
        Assert.Equal(new object[] { 1, "JOYSTICK_STOP" }, sent[3]);
        Assert.Equal(Vector3.zero, thumb.localPosition);
    }

    [Fact]
    public void JoystickHeldStillMovesAgainOnceAndPressOutsideThumbIsIgnored()
    {
        var sent = new List<object[]>();
        JoystickController joystick = OpenJoystick(sent, out Vector2 c);
        joystick.OnPointerDown(At(c.x, c.y));
        joystick.OnDrag(At(c.x + 20, c.y));
        // The first frame takes the new axis; it is sent again after more than 4 equal frames.
        Host.RunFrames(5);
        // Two bodies from the drag; five more equal frames add nothing, the sixth repeats MOVE,
        // and the next ten add none.
        Assert.Equal(2, sent.Count);
        Host.RunFrames(1);
        Assert.Equal(3, sent.Count);
        Assert.Equal("JOYSTICK_MOVE", sent[2][1]);
        Host.RunFrames(10);
        Assert.Equal(3, sent.Count);

        joystick.OnPointerUp(At(c.x, c.y));
        float thumbRadius = joystick.transform.Find("Thumb").GetComponent<RectTransform>().sizeDelta.x / 2;
        // Release adds JOYSTICK_STOP, making 4; a press thumbRadius + 5 from the centre is
        // ignored, so its drag and seven frames add nothing.
        joystick.OnPointerDown(At(c.x + thumbRadius + 5, c.y));
        joystick.OnDrag(At(c.x + 50, c.y));
        Host.RunFrames(7);
        Assert.Equal(4, sent.Count);
    }

    // A seat with two wing-plane levels, built as CreateAircrafts builds them.
    static (Transform aircraft, Transform[] slots, Transform[] planes) WingPlanes()
    {
        // The aircraft sits under a layer object at (100, 50); each BattleWingPlane takes its
        // slot's local position, and the planes end up as siblings of the aircraft under the
        // layer.
        Transform layer = new GameObject("Layer0", typeof(RectTransform)).transform;
        GameObject obj = Object.Instantiate(LoadAssetManager.Instance.LoadAsset<GameObject>(AircraftPrefab));
        obj.transform.SetParent(layer);
        obj.transform.localPosition = new Vector3(100, 50, 0);
        Aircraft aircraft = CharacterManager.Instance.CreateCharacter<Aircraft>(obj);
        lanvaza_wingplane_level level = ConfigData.Instance.lanvaza_wingplane_levels[0];
        var slots = new Transform[2];
        for (int wp = 0; wp < 2; wp++)
        {
            slots[wp] = obj.transform.Find("Model/WingPlane/" + wp);
            new BattleWingPlane(aircraft, level, new IntVector2(slots[wp].localPosition));
        }
        Transform[] planes = layer.gameObject.GetComponentsInChildren<WingPlaneFollowController>().Select(p => p.transform).ToArray();
        return (obj.transform, slots, planes);
    }

    [Fact]
    public void WingPlanesStandAtTheirSlotsAndEaseAfterTheAircraft()
    {
        var (aircraft, slots, planes) = WingPlanes();
        Assert.Equal(2, planes.Length);
        Assert.All(planes, p => Assert.Same(aircraft.parent, p.parent));
        Assert.Equal(slots.Select(s => s.position), planes.Select(p => p.position));

        // After a one-unit step the plane has covered only part of the gap after one frame (0.5 to
        // 0.95 away), and after 18 more frames it is within 0.001.
        aircraft.localPosition += new Vector3(1, 0, 0);
        Host.RunFrames(1);
        Assert.InRange(Vector3.Distance(planes[0].position, slots[0].position), 0.5f, 0.95f);
        Host.RunFrames(18);
        Assert.All(Enumerable.Range(0, 2), i => Assert.True(Vector3.Distance(planes[i].position, slots[i].position) < 0.001f));
    }

    [Fact]
    public void WingPlaneSnapsAtOncePastTwoUnits()
    {
        var (aircraft, slots, planes) = WingPlanes();
        // A three-unit jump is more than two units, so the plane lands on its slot in the same
        // frame.
        aircraft.localPosition += new Vector3(3, 0, 0);
        Host.RunFrames(1);
        Assert.Equal(slots[0].position, planes[0].position);
    }

    static string Voice(Action<StringWriter> run)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // GameMain runs two frames before run; this is where the frame rate of 30 and vSync 0,
            // checked in VoiceJoinsLogsStatsAndLeaves, are set. The finally block restores Console
            // even if run throws.
            new GameObject("GameMain").AddComponent<GameMain>();
            Host.RunFrames(2);
            run(log);
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    [Fact]
    public void VoiceJoinsLogsStatsAndLeaves()
    {
        string log = Voice(_ =>
        {
            AgoraGamingManager.Instance.JoinChannel("room1");
            Host.RunFrames(75);
            AgoraGamingManager.Instance.LeaveChannel();
            Host.RunFrames(1);
        });
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Matches(@"joinChannel callback uid: [1-9]\d*, channel: room1, version: \S+", log);
        Assert.Matches(@"onRtcStats callback duration 2, .*\n.*Mixing File Meta", log);
        Assert.Matches(@"onLeaveChannel callback duration \d+, tx: \d+", log);
    }

    [Fact]
    public void VoiceCallbacksComeOnlyThroughPollOnceAndEmptyNameDoesNothing()
    {
        int beforePoll = -1;
        string log = Voice(output =>
        {
            // An empty name logs the tap line but joins nothing. The room1 join callback appears
            // only after frames run, not inside JoinChannel.
            AgoraGamingManager.Instance.JoinChannel("");
            AgoraGamingManager.Instance.JoinChannel("room1");
            // Splitting on a phrase gives n + 1 parts for n occurrences.
            beforePoll = output.ToString().Split("joinChannel callback").Length - 1;
            Host.RunFrames(2);
        });
        Assert.Equal(0, beforePoll);
        Assert.Equal(1, log.Split("joinChannel callback").Length - 1);
        Assert.Equal(new[] { "tap joinChannel with channel name ", "tap joinChannel with channel name room1" },
            log.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("tap joinChannel")));
    }

    [Fact]
    public void OrderIsUnpaidUnlessTheServiceIsSetToPay()
    {
        var results = new List<object[]>();
        var action = new IAPStoreOrderAction();
        action.OnActionOrdered = (a, success, orderID, productID, quantity) => results.Add(new object[] { a, success, orderID, productID, quantity });
        // With Pays false the first Execute reports failure with a null order id; after Pays is
        // set, the second reports success with the id the action now holds.
        Assert.True(action.init(3, "gold_100", 1));
        action.Execute();
        StorePaymentService.Pays = true;
        action.Execute();
        Assert.Equal(new object[] { action, false, null, "gold_100", 1 }, results[0]);
        Assert.NotNull(action.OrderID);
        Assert.Equal(new object[] { action, true, action.OrderID, "gold_100", 1 }, results[1]);
    }

    [Fact]
    public void RejectedInitKeepsOldValues()
    {
        var action = new IAPStoreOrderAction();
        action.init(3, "gold_100", 1);
        // A negative item id or an empty product id fails and leaves all three values unchanged,
        // including quantity.
        Assert.False(action.init(-1, "gold_200", 2));
        Assert.False(action.init(4, "", 2));
        Assert.Equal((3, "gold_100", 1), (action.IAPItemID, action.ProductID, action.Quantity));
    }

    /// <summary>
    /// Stub order whose request answers at once with code 2 and order id "x", which the base class
    /// reports as a failure.
    /// </summary>
    class FailedWithOrderID : IAPOrderActionBase
    {
        protected override void SendRequest(Action<int, string> iOnResponsedCallback)
        {
            iOnResponsedCallback(2, "x");
        }
    }

    [Fact]
    public void FailedOrderReportsNullOrderID()
    {
        string reported = "unset";
        var action = new FailedWithOrderID();
        action.OnActionOrdered = (a, success, orderID, productID, quantity) => reported = orderID;
        action.init(3, "gold_100", 1);
        action.Execute();
        // On failure the callback gets null, while OrderID keeps the id from the response.
        Assert.Null(reported);
        Assert.Equal("x", action.OrderID);
    }
}
