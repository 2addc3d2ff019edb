/*
 * Tests the battle's trigger infos, which announce first blood, kill streaks, damage, walls and
 * spawns as OnTrigger_...TriggerInfo messages that an observer records. Once LOCKSTEP_GAME_START
 * is sent, the lockstep checks aircraft made with triggers each turn, and each frame run is one
 * turn. Aircraft made without triggers are checked by hand through Check, on infos fetched with
 * Info. Kills go through BattleInfoController after a given number of frames, so the test sets
 * their spacing in turns.
 */
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using LANVAZA;
using LANVAZA.UI;
using UnityEngine;
using Xunit;

public class TriggerTests : System.IDisposable
{
    /// <summary>
    /// Length of one lockstep turn in milliseconds, as the conversions seconds * 1000 / T below
    /// treat it.
    /// </summary>
    const int T = CharacterManager.LockstepTurnLength;
    /// <summary>
    /// Positions are set at 1000 times this scale: y = 900 * 1000 counts as close to top = 1000.
    /// </summary>
    static readonly battle_area Area = new battle_area { left = -2000, right = 2000, top = 1000, bottom = -1000 };
    readonly List<KeyValuePair<string, List<object>>> sent = new List<KeyValuePair<string, List<object>>>();
    readonly Observer observer = new Observer();

    public TriggerTests()
    {
        TestScene.Reset();
        Application.targetFrameRate = 1000;
        foreach (string name in new[] { "GameStart", "Kill", "MultiKill", "Behurt", "LowHp", "CloseToWall", "MonsterBorn", "BossBorn" })
        {
            string message = "OnTrigger_" + name + "TriggerInfo";
            // Each record keeps the message name and the body list: the text first, then names or
            // a wall direction.
            observer.AddMethod(message, m => sent.Add(new KeyValuePair<string, List<object>>(message, (List<object>)((IMessage)m).Body)));
        }
        observer.RegisterMessage();
    }

    public void Dispose()
    {
        observer.RemoveMessage();
    }

    // An aircraft made as the battle makes it; with triggers, the lockstep checks them.
    static Aircraft MakeAircraft(int seat, string name, bool triggers = true)
    {
        Aircraft a = CharacterManager.Instance.CreateCharacter<Aircraft>(new GameObject());
        a.CharacterData.InitIdentity(seat, seat, "Aircraft");
        a.CharacterData.PlayerName = name;
        a.CharacterData.InitConfigData(Area, Area, 0, null, null);
        a.CharacterData.InitAttributeData(null, null, new[] { new lanvaza_aircraft_level { hp = 1000 } }, null, null, null);
        if (triggers)
        {
            // Without this the lockstep checks nothing for the aircraft, and the test calls Check
            // itself.
            a.CharacterTrigger.SetTriggerInfos(TriggerInfoFactory.GetTriggerInfos(a));
        }
        a.InitCompleted();
        return a;
    }

    static Monster MakeMonster(int bossAiId)
    {
        Monster m = CharacterManager.Instance.CreateCharacter<Monster>(new GameObject());
        m.CharacterData.InitConfigData(new battle_monster_respawn_area(), new lanvaza_monster { hp = 100, boss_ai_id = bossAiId });
        m.InitCompleted();
        return m;
    }

    static I Info<I>(Aircraft a) where I : TriggerInfoLANVAZA
    {
        return (I)TriggerInfoFactory.GetTriggerInfos(a).First(i => i.GetType() == typeof(I));
    }

    static bool Check(TriggerInfoLANVAZA info, Aircraft a)
    {
        return info.OnCheck(a, T);
    }

    static void Kill(Aircraft killer, Aircraft killed, int frames = 1)
    {
        // Frames run before the kill is recorded, so frames = 0 records it in the same turn as
        // whatever came before.
        Host.RunFrames(frames);
        BattleInfoController.Instance.RecordKill(killer, killed);
    }

    // The texts of the messages of that name since the last call, in order.
    List<string> Said(string name)
    {
        return sent.Where(s => s.Key == "OnTrigger_" + name + "TriggerInfo").Select(s => (string)s.Value[0]).ToList();
    }

    [Fact]
    public void LockstepTurnsAnnounceStartKillsHurtAndWall()
    {
        Aircraft a1 = MakeAircraft(1, "Ace");
        Aircraft a2 = MakeAircraft(2, "Bob");
        Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START");
        Host.RunFrames(1);
        Assert.Equal(new[] { "The battle begins!", "The battle begins!" }, Said("GameStart"));
        Assert.True(UIManager.Instance.HasOpen("Assets/LANVAZA/UI/Battle/Resources/Battle/Tips/UI_Battle_GameStartTip.prefab"));

        sent.Clear();
        Kill(a1, a2, 0);
        Host.RunFrames(1);
        Assert.Equal(new object[] { "First Blood!", "Ace", "Bob" }, Assert.Single(sent).Value);
        Assert.Equal("first_blood", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        // First blood gives the killer exactly one buff, with id 4.
        Assert.Equal(4, Assert.Single(a1.CharacterBuff.Buffs).buff.id);

        sent.Clear();
        // Kills 2, 3 and 4 by a1 come at most one turn apart, giving one multi-kill message each.
        Kill(a1, a2, 0);
        Kill(a1, a2);
        Kill(a1, a2);
        Host.RunFrames(1);
        Assert.Equal(new[] { "Double Kill!", "Triple Kill!", "Ultra Kill!" }, Said("MultiKill"));
        Assert.Equal(new[] { "Killing Spree!", "Dominating!" }, Said("Kill"));

        sent.Clear();
        // HP falls from 1000 to 700 and then to 299. Each drop is a hurt message, but only one
        // low-hp message comes across both.
        a1.CharacterData.attribute.currHp = 700;
        Host.RunFrames(1);
        a1.CharacterData.attribute.currHp = 299;
        Host.RunFrames(1);
        Assert.Equal(2, Said("Behurt").Count);
        Assert.Single(Said("LowHp"));

        sent.Clear();
        a1.CharacterData.position = new IntVector2(0, 900 * 1000);
        Host.RunFrames(1);
        Assert.Equal(new object[] { "Close to the wall!", CloseToWallDir.Top_Tip }, sent.Single(s => s.Key == "OnTrigger_CloseToWallTriggerInfo").Value);
    }

    [Fact]
    public void KillRulesFirstBloodOnceSpreeExactHolyShitFromItsCount()
    {
        Aircraft a1 = MakeAircraft(1, "Ace", false);
        Aircraft a2 = MakeAircraft(2, "Bob", false);
        FirstBloodTriggerInfo blood1 = Info<FirstBloodTriggerInfo>(a1), blood2 = Info<FirstBloodTriggerInfo>(a2);
        KillingSpreeTriggerInfo spree = Info<KillingSpreeTriggerInfo>(a1);
        HolyShitTriggerInfo holy = Info<HolyShitTriggerInfo>(a1);
        Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START");

        Kill(a1, a2);
        Assert.True(Check(blood1, a1));
        Kill(a1, a2);
        // First blood fires once: not for a1's second kill, nor for a2's first kill after it.
        Assert.False(Check(blood1, a1));
        Kill(a2, a1);
        Assert.False(Check(blood2, a2));
        Assert.Single(BattleInfoController.Instance.GetMultiKillInfos(a2));
        // Dying cleared a1's kill list, while a2's holds its one kill.
        Assert.Empty(BattleInfoController.Instance.GetMultiKillInfos(a1));

        var spreeAt = new List<int>();
        var holyAt = new List<int>();
        // k counts a1's kills since its death. The spree fires only when k equals its first
        // condition, and the HolyShit info fires from the tenth kill on.
        for (int k = 1; k <= 12; k++)
        {
            Kill(a1, a2);
            if (Check(spree, a1)) spreeAt.Add(k);
            if (Check(holy, a1)) holyAt.Add(k);
        }
        Assert.Equal(new[] { spree.TriggerConfig.conditions[0] }, spreeAt);
        Assert.Equal(new[] { 10, 11, 12 }, holyAt);
        // With no new kill a further check is false, so each kill fires it at most once.
        Assert.False(Check(holy, a1));
    }

    [Fact]
    public void MultiKillCountsKillsWithinIntervalAndSkipsFirstBloodList()
    {
        Aircraft a1 = MakeAircraft(1, "Ace", false);
        Aircraft a2 = MakeAircraft(2, "Bob", false);
        OneKillTriggerInfo one = Info<OneKillTriggerInfo>(a1);
        DoubleKillsTriggerInfo two = Info<DoubleKillsTriggerInfo>(a1);
        // The second condition is the multi-kill window in milliseconds, and interval / T is that
        // window in turns.
        int interval = one.TriggerConfig.conditions[1];
        Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START");

        Kill(a1, a2);
        Assert.False(Check(one, a1));
        Kill(a1, a2);
        Assert.False(Check(one, a1));
        Assert.True(Check(two, a1));

        Kill(a2, a1);
        Kill(a1, a2);
        // After a1 has died, its next kill counts as a one-kill.
        Assert.True(Check(one, a1));
        // Waiting interval / T + 1 turns puts this kill just outside the window, so it is a new
        // single kill, not a double.
        Kill(a1, a2, interval / T + 1);
        one = Info<OneKillTriggerInfo>(a1);
        Assert.True(Check(one, a1));
        one.OnTrigger(a1);
        Assert.Equal(new object[] { "One Kill!", "Ace", "Bob" }, sent.Single().Value);
        Assert.False(Check(two, a1));
        // Exactly interval / T turns keeps the next kill inside the window, which makes a double.
        Kill(a1, a2, interval / T);
        Assert.False(Check(one, a1));
        Assert.True(Check(two, a1));
    }

    [Fact]
    public void BeHurtTakesNewBaselineAfterDeathAndWallEdgesGoTopBottomLeftRight()
    {
        Aircraft a1 = MakeAircraft(1, "Ace");
        BehurtTriggerInfo hurt = Info<BehurtTriggerInfo>(a1);
        CharacterAttribute hp = a1.CharacterData.attribute;
        Assert.False(Check(hurt, a1));
        hp.currHp = 900;
        Assert.True(Check(hurt, a1));
        hp.currHp = 0;
        // HP 0 is a death, not a hurt. The 500 after it becomes the new baseline, so only the fall
        // to 400 counts.
        Assert.False(Check(hurt, a1));
        hp.currHp = 500;
        Assert.False(Check(hurt, a1));
        hp.currHp = 400;
        Assert.True(Check(hurt, a1));

        Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START");
        var dirs = new List<object>();
        foreach (IntVector2 p in new[] { new IntVector2(-1900000, 900000), new IntVector2(-1900000, -900000), new IntVector2(-1900000, 0), new IntVector2(1900000, 0), new IntVector2(0, 0) })
        {
            sent.Clear();
            a1.CharacterData.position = p;
            Host.RunFrames(1);
            dirs.AddRange(sent.Where(s => s.Key == "OnTrigger_CloseToWallTriggerInfo").Select(s => s.Value[1]));
        }
        // Five positions give four directions. The top-left and bottom-left corners report top and
        // bottom, mid-left and mid-right report left and right, and the centre reports nothing.
        Assert.Equal(new object[] { CloseToWallDir.Top_Tip, CloseToWallDir.Bottom_Tip, CloseToWallDir.Left_Tip, CloseToWallDir.Right_Tip }, dirs);
    }

    [Fact]
    public void MonsterBornAtItsTimesInOrderBossBornSecondsAfterTheBossMessage()
    {
        MakeMonster(0);
        Aircraft a1 = MakeAircraft(1, "Ace");
        int[] born = Info<MonsterBornTriggerInfo>(a1).TriggerConfig.conditions;
        int bossSeconds = Info<BossBornTriggerInfo>(a1).TriggerConfig.conditions[0];
        var monsterAt = new List<int>();
        var bossAt = new List<int>();
        observer.AddMethod("OnTrigger_MonsterBornTriggerInfo", m => monsterAt.Add(CharacterManager.Instance.AccumulatedTime));
        observer.AddMethod("OnTrigger_BossBornTriggerInfo", m => bossAt.Add(CharacterManager.Instance.AccumulatedTime));
        Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START");
        // The boss monster is made after turn 20, and the run stops on the first turn past the
        // second spawn time.
        Host.RunFrames(20);
        MakeMonster(1);
        Host.RunFrames(born[1] * 1000 / T + 1 - 20);

        // Each fires on the first turn past its time. The boss sends on its first turn (21), after
        // the aircraft's check, so the count starts on turn 22.
        Assert.Equal(born.Select(s => (s * 1000 / T + 1) * T), monsterAt);
        Assert.Equal(new[] { (21 + bossSeconds * 1000 / T + 2) * T }, bossAt);
    }
}
