/*
 * Runs the battle state from start to finish in the test host, with a loopback TCP listener
 * playing the game server. The client writes length-prefixed frames to that listener, and
 * FramesUntil reads them back. An observer registered in the constructor records the loading and
 * start messages in sent, and Starts filters that list down to the two match-start messages. Enter
 * fills BattleStateData with a two-seat match and enters GameStateBattle; RunUntil then pumps host
 * frames until loading completes, and each test checks the characters, pools and UIs that result.
 * Tests that read frames must call Connect before Enter, because FramesUntil reads from the
 * accepted peer.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GameFramework;
using LANVAZA;
using LANVAZA.GameState;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests : IDisposable
{
    const string UI = "Assets/LANVAZA/UI/";
    const string Loading = UI + "Loading/Resources/Loading/UI_Loading.prefab";

    /// <summary>
    /// Observer handlers append here in send order; TheMatchStartsWhenTheSecondGateOpens relies on
    /// it still being empty before the second gate opens.
    /// </summary>
    readonly List<IMessage> sent = new List<IMessage>();
    /// <summary>
    /// Port 0 lets the OS pick a free port; Connect reads the chosen port from LocalEndpoint after
    /// Start.
    /// </summary>
    TcpListener server = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// The accepted server side of the client connection, null until Connect runs.
    /// </summary>
    TcpClient peer;

    public BattleTests()
    {
        TestScene.Reset();
        var observer = new Observer();
        foreach (string name in new[] { "LOCKSTEP_GAME_START", "BattleInitCompleted", "UpdateLoadingProgress", "StartLoading" })
        {
            // The handler receives the whole message rather than only its body, so later checks
            // can read Name, Body and Type (the Team test reads all three).
            observer.AddMethod(name, (object m) => sent.Add((IMessage)m));
        }
        observer.RegisterMessage();
    }

    public void Dispose()
    {
        // The null-conditional close covers tests that never call Connect.
        peer?.Close();
        server.Stop();
    }

    // The game-server session as the login screen makes it (up to its handshake).
    void Connect()
    {
        // Start must come before LocalEndpoint is read, or the OS-assigned port is not yet known.
        server.Start();
        TcpSocketManager.Instance.Init(new ReceiveInvokeElement(new TcpReceiveMsgFactory()), new c2s_heartbeat(), 4000);
        TcpSocketManager.Instance.Connect("127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port, NetInvokeFunc.GetConnetctGameServiceInvokeElement());
        // AcceptTcpClient blocks until the client connects; the 5000 ms receive timeout makes a
        // later ReadExactly throw instead of hanging when the client stops writing.
        peer = server.AcceptTcpClient();
        peer.ReceiveTimeout = 5000;
        // The client writes only while host frames run, so frames are pumped until bytes arrive.
        // The handshake frame is then drained so that the next FramesUntil starts after it.
        RunUntil(() => peer.Available > 0);
        FramesUntil("c2s_login_handshake");
    }

    // The frames the server got, up to and with the first one named name.
    List<string> FramesUntil(string name)
    {
        var frames = new List<string>();
        // The loop stops once the last frame begins with name plus a newline. The newline keeps a
        // name that is only a prefix of a longer message name from matching.
        while (frames.Count == 0 || !frames[frames.Count - 1].StartsWith(name + "\n"))
        {
            // Each frame is a 4-byte big-endian length followed by that many UTF-8 bytes; for
            // example, the prefix 00 00 00 10 means a 16-byte payload.
            byte[] length = new byte[4];
            peer.GetStream().ReadExactly(length);
            byte[] frame = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
            peer.GetStream().ReadExactly(frame);
            frames.Add(Encoding.UTF8.GetString(frame));
        }
        return frames;
    }

    string[] Starts()
    {
        // Loading-progress and StartLoading messages are dropped, and the two start messages keep
        // the order in which they were sent.
        return sent.Select(m => m.Name).Where(n => n == "LOCKSTEP_GAME_START" || n == "BattleInitCompleted").ToArray();
    }

    // As the match reply sets it: seat 1 the player with two wing planes, seat 2 a bot.
    static GameStateBattle Enter(BattleMode mode, int seed = 7)
    {
        // Seat ids 1 and 2 index the config lists at id - 1; only seat 1 gets two wing planes at
        // the first level, and only seat 2 is AI, with tree 1.
        ConfigData c = ConfigData.Instance;
        BattleStateData data = GameData.BattleStateData;
        data.BattleMode = mode;
        data.BattleSeed = seed;
        data.SelfSeatId = 1;
        data.BattleSeats = new[] { 1, 2 }.Select(id => new PlayerFightInfo
        {
            seat_id = id, Faction = id, is_ai = id == 2, nickname = "p" + id, AircraftConfig = c.lanvaza_aircrafts[id - 1],
            AircraftSkinConfig = c.lanvaza_aircraft_skins[id - 1], AircraftBulletConfig = c.lanvaza_aircraft_bullets[id - 1],
            WingPlaneLevelConfig = id == 1 ? new[] { c.lanvaza_wingplane_levels[0], c.lanvaza_wingplane_levels[0] } : null,
            AircraftAiRobot = id == 2 ? new AircraftAiRobot { ai_tree_id = 1 } : null,
        }).ToArray();
        // The state is entered only after every BattleStateData field above has been set.
        var state = new GameStateBattle();
        state.Enter();
        return state;
    }

    static void RunUntil(Func<bool> done)
    {
        // Checks done before each frame and gives up silently after 150 frames, so callers assert
        // on the condition themselves afterwards.
        for (int i = 0; i < 150 && !done(); i++)
        {
            Host.RunFrames(1);
        }
    }

    static List<T> All<T>() where T : Character
    {
        return CharacterManager.Instance.FindCharacters<T>();
    }

    // The pools, without the prefix and the asset folder.
    static string[] Pools()
    {
        // Strips the pool-name prefix, asset folder and extension, so
        // POOL_BATTLE_SKINAssets/LANVAZA/Battle/Resources/Battle/Skin/Skin1.prefab becomes
        // SKINSkin/Skin1; the ordinal sort makes the result independent of creation order.
        return PoolManager.Instance.transform.Cast<Transform>().Select(p => p.name.Replace("POOL_BATTLE_", "").Replace("Assets/LANVAZA/Battle/Resources/Battle/", "").Replace(".prefab", ""))
            .OrderBy(n => n, StringComparer.Ordinal).ToArray();
    }

    [Fact]
    public void ChaosBattleLoadsBuildsEverythingAndStartsWhenTheFightBegins()
    {
        // Connect comes first so the end-loading request can be read once loading finishes.
        Connect();
        GameStateBattle state = Enter(BattleMode.Chaos);
        RunUntil(() => GameData.BattleStateData.LoadingCompeleted);

        Assert.Equal("100%", UIManager.Instance.transform.Find("UI_Loading/Bottom/ProgressBar/PercentBg/percent").GetComponent<Text>().text);
        GameObject root = GameData.BattleStateData.BattleRoot;
        Assert.Equal(2, root.transform.Find("BattleCanvas/BackgroudElement").childCount);
        Assert.Equal(new[] { 301, 302, 303 }, All<Weather>().Select(w => w.CharacterData.id).OrderBy(i => i));
        MonsterData boss = Assert.Single(All<Monster>()).CharacterData;
        Assert.Equal(new[] { 100, 600000, 300000, 5000 }, new[] { boss.id, boss.position.x, boss.position.y, boss.attribute.currHp });
        Assert.Equal(9, All<Medicine>().Count(m => m.CharacterData.id == 200));
        Assert.Equal(new[] { "1 -1600000 600000 1000 True", "2 1600000 -600000 1200 False" }, All<Aircraft>().Select(a =>
            string.Join(" ", a.CharacterData.id, a.CharacterData.position.x, a.CharacterData.position.y, a.CharacterData.attribute.Hp, a.IsSelfPlayer)));
        Assert.Equal(new[] { "AIRCRAFT_BOOM", "BULLETBullet/BossBullet", "BULLETBullet/Bullet1", "BULLETBullet/Bullet2", "BULLETBullet/SkillBullet",
            "BULLETBullet/WingPlaneBullet", "BULLET_BOOMBullet/BulletBoom", "MONSTER_BOOM", "SKINSkin/Skin1", "SKINSkin/Skin2", "SKINWingPlane/WingPlane1" }, Pools());
        Assert.True(UIManager.Instance.HasOpen(UI + "Battle/Resources/Battle/UI_Battle.prefab"));
        // If the chaos end-loading request never arrives, this read throws when the 5000 ms
        // receive timeout runs out.
        FramesUntil("c2s_chaos_room_end_loading");

        // With loading already complete, setting FightBegin is the second gate. It closes the
        // loading UI and sends both start messages at once, without running a frame.
        GameData.BattleStateData.FightBegin = true;
        Assert.False(UIManager.Instance.HasOpen(Loading));
        Assert.Equal(new[] { "LOCKSTEP_GAME_START", "BattleInitCompleted" }, Starts());
        Host.RunFrames(3);
        // After the start, each host frame advances the lockstep clock by exactly one turn length.
        Assert.Equal(3 * CharacterManager.LockstepTurnLength, CharacterManager.Instance.AccumulatedTime);

        // Chaos mode opens the melee report, and closing the report destroys the battle root; the
        // destroyed GameObject converts to false.
        state.Exit();
        var report = new GameStateReport();
        report.Enter();
        Host.RunFrames(3);
        Assert.True(UIManager.Instance.HasOpen(UI + "Report/Resources/Report/UI_ReportMeleeMode.prefab"));
        report.Exit();
        Assert.False(root);
    }

    [Theory]
    [InlineData(BattleMode.Team, "UI_ReportTeamMode")]
    [InlineData(BattleMode.Tfare, "UI_ReportTfareMode")]
    public void ReportOpensTheUIOfTheBattleMode(BattleMode mode, string ui)
    {
        // Exiting a fresh battle state is enough for the report to pick its UI from BattleMode.
        // The check requires the mode's UI to be the only active child of UIManager.
        GameData.BattleStateData.BattleMode = mode;
        new GameStateBattle().Exit();
        new GameStateReport().Enter();
        Host.RunFrames(3);
        Assert.Equal(new[] { ui }, UIManager.Instance.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheMatchStartsWhenTheSecondGateOpens(bool fightFirst)
    {
        // LoadingCompeleted and FightBegin are two gates: setting one alone sends nothing and
        // keeps the loading UI open. Whichever is set second, in either order, sends both start
        // messages and closes the UI.
        UIManager.Instance.OpenUI(Loading);
        BattleStateData data = GameData.BattleStateData;
        data.FightBegin = fightFirst;
        data.LoadingCompeleted = !fightFirst;
        Assert.Empty(sent);
        Assert.True(UIManager.Instance.HasOpen(Loading));
        if (fightFirst)
        {
            data.LoadingCompeleted = true;
        }
        else
        {
            data.FightBegin = true;
        }
        Assert.Equal(new[] { "LOCKSTEP_GAME_START", "BattleInitCompleted" }, Starts());
        Assert.False(UIManager.Instance.HasOpen(Loading));
    }

    [Fact]
    public void ReconnectStartsTheMatchLocallyWithoutTheEndLoadingRequest()
    {
        Connect();
        // With IsReconn set, finishing loading clears the flag, closes the loading UI and starts
        // the match without FightBegin being set.
        GameData.BattleStateData.IsReconn = true;
        Enter(BattleMode.Chaos);
        RunUntil(() => GameData.BattleStateData.LoadingCompeleted);
        Assert.False(GameData.BattleStateData.IsReconn);
        Assert.False(UIManager.Instance.HasOpen(Loading));
        Assert.Equal(new[] { "LOCKSTEP_GAME_START", "BattleInitCompleted" }, Starts());
        // The profile request serves as a marker: reading every frame up to it shows that no
        // end_loading frame came before it.
        TcpSendMsgFunc.SendPlayerProfile();
        Assert.DoesNotContain(FramesUntil("c2s_player_profile"), f => f.Contains("end_loading"));
    }

    [Fact]
    public void TeamModeSendsItsPercentPushesTheBotSeatsAndUsesTheTeamBornAreas()
    {
        Connect();
        Enter(BattleMode.Team);
        const string TeamLoading = UI + "TeamMatching/Resources/TeamMatching/UI_TeamMatching_Loading.prefab";
        RunUntil(() => GameData.BattleStateData.LoadingCompeleted);
        // The team loading screen shows one percent per seat; seat 2 is the bot seat from Enter.
        Assert.Equal("100%", UIManager.Instance.transform.Find("UI_TeamMatching_Loading/Seats/2/percent").GetComponent<Text>().text);

        // The percent is the text after the first colon, with the closing brace trimmed; for
        // example, a frame ending in ":57}" gives 57.
        int[] percents = FramesUntil("c2s_team_room_end_loading").Where(f => f.StartsWith("c2s_team_room_loading_progress"))
            .Select(f => int.Parse(f.Split(':')[1].TrimEnd('}'))).ToArray();
        // Each percent sent to the server is mirrored locally as an UpdateLoadingProgress message,
        // with the bot seat 2 as Body and the percent as Type, matched one for one.
        List<IMessage> bots = sent.Where(m => m.Name == "UpdateLoadingProgress").ToList();
        Assert.True(percents.Length > 30 && percents.Last() == 100);
        Assert.Equal(percents.OrderBy(p => p), percents);
        Assert.All(bots, m => Assert.Equal(2, m.Body));
        Assert.Equal(percents, bots.Select(m => (int)m.Type));
        Assert.Equal(-1700000, All<Aircraft>()[0].CharacterData.position.x);
        GameData.BattleStateData.FightBegin = true;
        // FightBegin closes both the team loading UI and the loading background.
        Assert.False(UIManager.Instance.HasOpen(TeamLoading) || UIManager.Instance.HasOpen(UI + "Loading/Resources/Loading/UI_Loading_Background.prefab"));
        Assert.Equal(new[] { "LOCKSTEP_GAME_START", "BattleInitCompleted" }, Starts());
    }

    [Fact]
    public void TheSameSeedGivesTheSamePlacements()
    {
        // Each call resets the scene and builds a Chaos battle with the given seed. BattleRoot
        // converts to bool, so RunUntil waits only until the root exists; background positions and
        // weather zOrders are then joined into one string.
        Func<int, string> placements = (int seed) =>
        {
            TestScene.Reset();
            Enter(BattleMode.Chaos, seed);
            RunUntil(() => GameData.BattleStateData.BattleRoot);
            return string.Join(" ", GameData.BattleStateData.BattleRoot.transform.Find("BattleCanvas/BackgroudElement").Cast<Transform>()
                .Select(t => t.localPosition.x + "," + t.localPosition.y).Concat(All<Weather>().Select(w => w.CharacterData.zOrder.ToString())));
        };
        string first = placements(7);
        Assert.Equal(first, placements(7));
        Assert.NotEqual(first, placements(8));
    }

    [Fact]
    public void AFailedAssetIsLoggedAndSkippedAndTheBattleStillBuilds()
    {
        // Three config entries point at missing assets, and the build logs each one and carries
        // on; the bullet error names the pool key, which is the prefix plus the asset path.
        ConfigData.Instance.lanvaza_skin_levels[1].battle_asset = "Assets/missing_skin.prefab";
        ConfigData.Instance.lanvaza_skill_bullets[1].asset = "Assets/missing_bullet.prefab";
        ConfigData.Instance.lanvaza_wingplane_levels[0].asset = "Assets/missing_wingplane.prefab";
        // Console output is redirected to capture the error lines and is restored before the
        // assertions.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        Enter(BattleMode.Chaos);
        RunUntil(() => GameData.BattleStateData.LoadingCompeleted);
        Console.SetOut(console);
        Assert.Contains("Error: can not load Asset Assets/missing_skin.prefab", log.ToString());
        Assert.Contains("Error: can not load Asset POOL_BATTLE_BULLETAssets/missing_bullet.prefab", log.ToString());
        Assert.Contains("Error: can not load Asset Assets/missing_wingplane.prefab", log.ToString());
        // Both boom pools remain, and the total is 8 pools instead of the 11 in the full Chaos
        // build.
        Assert.Equal(new[] { "AIRCRAFT_BOOM", "MONSTER_BOOM" }, Pools().Where(p => p.EndsWith("_BOOM")));
        Assert.Equal(8, Pools().Length);
        // Both aircraft and all nine medicines are still created despite the missing assets.
        Assert.Equal(new[] { 2, 9 }, new[] { All<Aircraft>().Count, All<Medicine>().Count });
    }
}
