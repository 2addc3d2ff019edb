/*
 * Tests the main-menu state, hangar and leaderboard against a loopback listener playing the game
 * server. The constructor connects as the login screen would, reads the handshake and answers with
 * a player profile, so each test starts owning and using aircraft 1 with 100 gold. ReadFrame
 * returns the game's next request with heartbeats dropped. Reply writes a framed server message
 * and runs frames until a view refresh shows it was handled. One observer collects
 * loading-progress and store-page bodies into a single list and counts refresh messages.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameFramework;
using LANVAZA;
using LANVAZA.GameState;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : IDisposable
{
    static string Path(string dir, string ui) => "Assets/LANVAZA/UI/" + dir + "/Resources/" + dir + "/" + ui + ".prefab";
    static readonly string Loading = Path("Loading", "UI_Loading"), MainMenu = Path("MainMenu", "UI_MainMenu"), Hangar = Path("Hangar", "UI_Hangar");

    readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);
    readonly TcpClient peer;
    readonly Observer observer = new Observer();
    /// <summary>
    /// The loading tests read these bodies as floats and the hangar test reads them as store page
    /// numbers.
    /// </summary>
    readonly List<object> bodies = new List<object>();
    /// <summary>
    /// Reply waits for this count to grow. Any reply a test sends must therefore cause a refresh
    /// message, or it fails after five seconds.
    /// </summary>
    int refreshes;

    public MainMenuTests()
    {
        TestScene.Reset();
        observer.AddMethod("UpdateLoadingProgress", Record);
        observer.AddMethod("SetCurStorePage", Record);
        observer.AddMethod("RefreshHangarMainView", (object m) => refreshes++);
        observer.AddMethod("RefreshCurView", (object m) => refreshes++);
        observer.RegisterMessage();
        // The game-server connection as the login screen makes it.
        server.Start();
        // 4000 is the heartbeat interval in milliseconds; ReadFrame skips any heartbeat that does
        // arrive.
        TcpSocketManager.Instance.Init(new ReceiveInvokeElement(new TcpReceiveMsgFactory()), new c2s_heartbeat(), 4000);
        TcpSocketManager.Instance.Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, NetInvokeFunc.GetConnetctGameServiceInvokeElement());
        peer = server.AcceptTcpClient();
        peer.ReceiveTimeout = 5000;
        Assert.StartsWith("c2s_login_handshake", ReadFrame());
        Reply("s2c_player_profile", "{\"ProfilePlayer\":{\"cur_aircraft_id\":1,\"gold\":100},\"ProfileAircrafts\":[{\"id\":1}]}");
    }

    void Record(object message) => bodies.Add(((IMessage)message).Body);

    public void Dispose()
    {
        observer.RemoveMessage();
        peer.Close();
        server.Stop();
    }

    // The next request that reached the game server, heartbeats aside.
    string ReadFrame()
    {
        byte[] length = new byte[4];
        peer.GetStream().ReadExactly(length);
        // Each frame is a 4-byte big-endian length followed by that many bytes of UTF-8. The
        // message name and body are split by a newline, which becomes a space here, giving strings
        // such as "c2s_task_profile {}".
        byte[] frame = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
        peer.GetStream().ReadExactly(frame);
        string text = Encoding.UTF8.GetString(frame).Replace('\n', ' ');
        // Heartbeats are read and dropped recursively, so a test sees only its own requests.
        return text.StartsWith("c2s_heartbeat") ? ReadFrame() : text;
    }

    // The server's reply frame, received and handled on the main thread.
    void Reply(string name, string body)
    {
        // The four dots only reserve room for the length prefix, which the next line writes over
        // them.
        byte[] frame = Encoding.UTF8.GetBytes("...." + name + "\n" + body);
        // The length excludes the prefix itself: "....a", a newline and "{}" make 8 bytes, so the
        // prefix holds 4.
        BinaryPrimitives.WriteInt32BigEndian(frame, frame.Length - 4);
        peer.GetStream().Write(frame);
        int before = refreshes;
        Assert.True(SpinWait.SpinUntil(() => { Host.RunFrames(1); return refreshes > before; }, 5000));
    }

    static Transform UI(string name) => UIManager.Instance.transform.Find(name);
    static bool Open(string name) => UIManager.Instance.HasOpen(name);
    static bool Active(Transform ui, string path) => ui.Find(path).gameObject.activeSelf;
    static string TextOf(Transform ui, string path) => ui.Find(path).GetComponent<Text>().text;
    static string SpriteOf(Transform ui, string path) => ui.Find(path).GetComponent<Image>().sprite.name;
    static void Click(Transform ui, string path) => ui.Find(path).GetComponent<Button>().onClick.Invoke();
    static string Sound() => Singleton<AudioManager>.Instance.GetComponent<AudioSource>().clip.name;
    /// <summary>
    /// Visibility of the rank-number text and the three medal marks in the player's own row, in
    /// that order. For example, rank 7 gives true, false, false, false.
    /// </summary>
    static bool[] Marks(Transform ui) => new[] { "rank_num", "rank_1", "rank_2", "rank_3" }.Select(n => Active(ui, "Bottom/my/" + n)).ToArray();

    void AssertBarSteps()
    {
        Assert.Equal(1f, bodies.Last());
        // The bar must end at exactly 1, and each step (measured from 0 for the first body) must
        // lie between 0 and 0.0301. So the bar never goes back and rises by at most about 0.03 per
        // update, which means reaching 1 takes at least 34 updates, since 33 steps give only 0.99.
        Assert.All(bodies.Select((object p, int i) => (float)p - (i == 0 ? 0 : (float)bodies[i - 1])), (float step) => Assert.InRange(step, 0f, 0.0301f));
    }

    [Fact]
    public void MainMenuOpensItsUIsSendsTheProfileRequestsAndFinishesLoading()
    {
        new GameStateMainMenu().Enter();
        Assert.True(Open(Loading) && UI("UI_Loading_Background").gameObject.activeSelf);
        Host.RunFrames(5);
        Assert.True(UI("UI_MainMenuBackground").gameObject.activeSelf && Open(MainMenu));
        Assert.False(UI("UI_Chat").gameObject.activeSelf);
        Assert.Equal("audio_bgm_mainmenu", MusicManager.Instance.GetComponent<AudioSource>().clip.name);
        Assert.Equal(new[] { "c2s_task_profile {}", "c2s_activity_profile {}", "c2s_player_profile {}" }, new[] { ReadFrame(), ReadFrame(), ReadFrame() });

        Host.RunFrames(29);
        // One progress body per frame: 5 plus 29 frames give 34, the fewest the step limit allows
        // for reaching 1.
        Assert.Equal(34, bodies.Count);
        AssertBarSteps();
        Assert.True(Open(Loading));
        Host.RunFrames(1);
        Assert.False(Open(Loading));
        Assert.True(GameData.MainMenuStateData.loadingCompeleted);
    }

    [Fact]
    public void LoadingBarWaitsForTheRealProgress()
    {
        // With the asset manager disabled no real progress is made, and the bar stays at 0 for all
        // ten frames instead of running ahead.
        LoadAssetManager.Instance.enabled = false;
        new GameStateMainMenu().Enter();
        Host.RunFrames(10);
        Assert.Equal(Enumerable.Repeat<object>(0f, 10), bodies);
        Assert.True(Open(Loading) && !GameData.MainMenuStateData.loadingCompeleted);

        LoadAssetManager.Instance.enabled = true;
        Host.RunFrames(36);
        AssertBarSteps();
        Assert.True(GameData.MainMenuStateData.loadingCompeleted);
    }

    [Fact]
    public void HangarShowsTheProfileReplaysEffectsAndLeavesForStoreOrMenu()
    {
        Transform ui = OpenHangar();
        var buttons = ui.Find("Bottom/ScrollView/Viewport/Aircrafts").Cast<Transform>();
        Assert.Equal(new[] { "aircraft0", "aircraft1", "aircraft2" }, buttons.Select(t => t.name));
        Assert.Equal(new[] { "avatar_1", "avatar_2", "avatar_3" }, buttons.Select(t => SpriteOf(t, "avatar")));
        // Concatenates the names of each button's visible markers: the owned first aircraft shows
        // Fight and select, the others only Lock.
        Assert.Equal(new[] { "Fightselect", "Lock", "Lock" }, buttons.Select(t => string.Concat(new[] { "Fight", "select", "Lock" }.Where(c => Active(t, c)))));
        // Gold and diamond counts come from the constructor's profile. The girl sprite follows the
        // selected aircraft, which starts as the first.
        Assert.Equal(new[] { "100", "0", "girl_1" }, new[] { TextOf(ui, "Top/BG/Glod/Num"), TextOf(ui, "Top/BG/Diamond/Num"), SpriteOf(ui, "Bottom/Girl") });
        Assert.True(Active(ui, "Bottom/Fight") && !Active(ui, "Center/DesButton") && !Active(ui, "Center/FightButton"));

        Facade.Instance.SendMessageCommand("UnlockSuccess");
        Assert.True(Active(ui, "Effect/unlock_success") && Sound() == "buy");
        Facade.Instance.SendMessageCommand("UseSuccess");
        Assert.True(Active(ui, "Effect/use_success") && Sound() == "fight");

        Click(ui, "Top/BG/Glod/Button");
        // Opening the store destroys the hangar rather than hiding it, so Find gives null and the
        // hangar is opened again for the next click.
        Assert.True(Open(Path("Store", "UI_Store")) && UI("UI_Hangar") == null);
        Click(OpenHangar(), "Top/BG/Diamond/Button");
        // Each click adds one store page body. The gold button's comes first, so gold opens page 1
        // and diamond page 0.
        Assert.Equal(new object[] { 1, 0 }, bodies);

        Click(OpenHangar(), "Top/BG/BackButton");
        Assert.True(UI("UI_Hangar") == null && Open(MainMenu));
    }

    [Fact]
    public void HangarBuysWithEnoughMoneyRefusesWithoutAndEquipsOwned()
    {
        Transform ui = OpenHangar();
        Transform list = ui.Find("Bottom/ScrollView/Viewport/Aircrafts");

        // Button aircraft1 is the aircraft whose id is 2 in the buy request. Its price of 50 is
        // within the 100 gold, so the box asks for confirmation.
        Click(list, "aircraft1");
        Assert.Equal(new[] { "girl_2", "money_1", "50" }, new[] { SpriteOf(ui, "Bottom/Girl"), SpriteOf(ui, "Center/Money/icon"), TextOf(ui, "Center/Money/Num") });
        Assert.True(Active(list, "aircraft1/select") && !Active(list, "aircraft0/select") && Active(ui, "Center/DesButton") && !Active(ui, "Center/FightButton"));
        Click(ui, "Center/DesButton");
        Transform box = UI("UI_MessageBox");
        Assert.Equal("花费50金币解锁该战机？", TextOf(box, "Content"));
        Click(box, "ConfirmButton");
        Assert.Equal("c2s_aircraft_buy_aircraft {\"aircraft_id\":2}", ReadFrame());
        Assert.False(box.gameObject.activeSelf);

        Click(list, "aircraft2");
        // The third aircraft costs 100 in the second currency, of which the profile holds 0. So
        // the box only reports the failure and offers no cancel button.
        Assert.Equal(new[] { "money_2", "100" }, new[] { SpriteOf(ui, "Center/Money/icon"), TextOf(ui, "Center/Money/Num") });
        Click(ui, "Center/DesButton");
        Assert.Equal("解锁失败：货币不足", TextOf(box, "Content"));
        Assert.False(Active(box, "CancelButton"));
        Click(box, "ConfirmButton");
        Assert.False(box.gameObject.activeSelf);

        // A profile reply with the aircraft bought refreshes the hangar.
        Reply("s2c_player_profile", "{\"ProfilePlayer\":{\"cur_aircraft_id\":1},\"ProfileAircrafts\":[{\"id\":1},{\"id\":2}]}");
        Click(list, "aircraft1");
        Assert.False(Active(list, "aircraft1/Lock") || Active(ui, "Center/DesButton") || Active(ui, "Center/Money/icon"));
        Click(ui, "Center/FightButton");
        Assert.Equal("c2s_aircraft_use_aircraft {\"aircraft_id\":2}", ReadFrame());

        // With an empty profile every aircraft is for sale, the first one too.
        Reply("s2c_player_profile", "{\"ProfilePlayer\":{},\"ProfileAircrafts\":[]}");
        Click(list, "aircraft0");
        // The first aircraft costs 30 in the first currency, and the missing gold field shows as
        // 0.
        Assert.Equal(new[] { "money_1", "30", "0" }, new[] { SpriteOf(ui, "Center/Money/icon"), TextOf(ui, "Center/Money/Num"), TextOf(ui, "Top/BG/Glod/Num") });
        Assert.True(Active(list, "aircraft0/Lock") && Active(ui, "Center/DesButton"));
    }

    void ShowRanks(int rows, int myRank)
    {
        // Row i gets score 1000 - i, nickname "p" + i, max_score 2000 - i and max_rank i. Row 2
        // therefore reads 998, p2, 1998, 2.
        Reply("s2c_rank_svc_team_rank", JsonConvert.SerializeObject(new
        {
            RankInfo = Enumerable.Range(1, rows).Select(i => new { score = 1000 - i, nickname = "p" + i, max_score = 2000 - i, max_rank = i }),
            MyRankInfo = new { rank = myRank, score = 90, nickname = "me", max_score = 120, max_rank = 4 },
        }));
    }

    static string[] RowTexts(Transform row) => new[] { "score", "name", "max_score", "max_rank" }.Select(n => TextOf(row, n)).ToArray();

    static Transform OpenHangar()
    {
        UIManager.Instance.OpenUI(Hangar);
        Host.RunFrames(1);
        return UI("UI_Hangar");
    }

    static Transform OpenLeaderBoard()
    {
        UIManager.Instance.OpenUI(Path("LeaderBoard", "UI_LeaderBoard"));
        Host.RunFrames(1);
        return UI("UI_LeaderBoard");
    }

    [Fact]
    public void LeaderBoardRequestsRanksShowsThemAndClosesToTheMenu()
    {
        Transform ui = OpenLeaderBoard();
        Assert.Equal("c2s_rank_svc_team_rank {}", ReadFrame());
        Transform rows = ui.Find("Center/Scroll View/Viewport/Content");
        ShowRanks(2, 7);
        Assert.Equal(new[] { "998", "p2", "1998", "2" }, RowTexts(rows.Find("2")));
        Assert.Equal(new[] { true, true, false }, new[] { "1", "2", "3" }.Select(n => Active(rows, n)));
        Assert.Equal(new[] { "90", "me", "120", "4", "7" }, RowTexts(ui.Find("Bottom/my")).Append(TextOf(ui, "Bottom/my/rank_num")));
        // Rank 7 is outside the top three, so the plain number is shown and no medal.
        Assert.Equal(new[] { true, false, false, false }, Marks(ui));

        Click(ui, "Top/closeBtn");
        Assert.True(UI("UI_LeaderBoard") == null && Open(MainMenu));
    }

    [Fact]
    public void LeaderBoardShowsAMedalForTheTopThreeAndAtMostFiftyRows()
    {
        Transform ui = OpenLeaderBoard();
        Transform rows = ui.Find("Center/Scroll View/Viewport/Content");
        ShowRanks(51, 2);
        // 51 ranks are sent but only 50 rows are shown. The 50th holds p50, with score 1000 - 50 =
        // 950.
        Assert.Equal(50, rows.Cast<Transform>().Count(row => row.gameObject.activeSelf));
        Assert.Equal(new[] { "950", "p50", "1950", "50" }, RowTexts(rows.Find("50")));
        // Ranks 2 and then 1 replace the number with the matching medal.
        Assert.Equal(new[] { false, false, true, false }, Marks(ui));

        ShowRanks(1, 1);
        Assert.Equal(new[] { false, true, false, false }, Marks(ui));
    }
}
