/*
 * Runs behavior-tree tasks on aircraft and monsters created directly through CharacterManager,
 * outside any battle state. The constructor seeds the random source with 7 and sends
 * LOCKSTEP_GAME_START, so that host frames run lockstep turns. An observer collects each
 * CHARACTER_NOTIFY_BY_ID body: an array of character id, action name and action. Tree attaches a
 * tree built from a comma-separated task list plus variable pairs, and Turn runs frames and
 * returns the actions sent during them. Config distances such as Area's edges and CheckRadius
 * count in units of 1000 positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime;
using GameFramework;
using LANVAZA;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BehaviorTreeTests
{
    /// <summary>
    /// Edges are in thousands of position units, so top 5 is y 5000 and right 10 is x 10000, as
    /// CanFindWallPerEdge traces.
    /// </summary>
    static readonly battle_area Area = new battle_area { left = -10, right = 10, top = 5, bottom = -5 };
    readonly List<object[]> sent = new List<object[]>();
    readonly Observer observer = new Observer();

    public BehaviorTreeTests()
    {
        TestScene.Reset();
        Application.targetFrameRate = 1000;
        observer.AddMethod("CHARACTER_NOTIFY_BY_ID", m => sent.Add((object[])((IMessage)m).Body));
        observer.RegisterMessage();
        // The fixed seed makes random tasks, such as the escape roll and angle ranges, give the
        // same outcome on every run.
        CharacterManager.Instance.InitRandom(7);
        Facade.Instance.SendMessageCommand("LOCKSTEP_GAME_START");
    }

    // An aircraft (faction = id, Hp 1000) at a position (x1000); Area is its live area.
    static Aircraft Air(int id, int x, int y, int hp = 1000)
    {
        // Hp is always 1000 and hp sets only currHp, so hp 300 means 30% health; InitCompleted
        // runs last, after identity, area and position are set.
        Aircraft a = CharacterManager.Instance.CreateCharacter<Aircraft>(new GameObject());
        a.CharacterData.InitIdentity(id, id, "Aircraft");
        a.CharacterData.InitConfigData(Area, Area, 0, null, null);
        a.CharacterData.attribute.Hp = 1000;
        a.CharacterData.attribute.currHp = hp;
        a.CharacterData.position = new IntVector2(x, y);
        a.InitCompleted();
        return a;
    }

    static Monster Mon(int x, int y, int hp)
    {
        // Max hp comes from the lanvaza_monster config, and unlike Air there is no InitCompleted
        // call.
        Monster m = CharacterManager.Instance.CreateCharacter<Monster>(new GameObject());
        m.CharacterData.InitIdentity(100, 100, "Monster");
        m.CharacterData.InitConfigData(new battle_monster_respawn_area(), new lanvaza_monster { hp = hp });
        m.CharacterData.position = new IntVector2(x, y);
        return m;
    }

    // A tree of these comma-separated entries on c, with variables given as name, value pairs.
    static BehaviorTree Tree(Character c, string tasks, params object[] vars)
    {
        BehaviorTree tree = c.gameObject.AddComponent<BehaviorTree>();
        tree.ExternalBehavior = new ExternalBehaviorTree { tasks = tasks.Split(',') };
        // vars must hold name, value pairs; an odd count would read past the end.
        for (int i = 0; i < vars.Length; i += 2) tree.SetVariableValue((string)vars[i], vars[i + 1]);
        return tree;
    }

    // The actions sent during the next n lockstep turns.
    List<AIAircraftAction> Turn(int n = 1)
    {
        // Only bodies added during this run are returned; the as-cast yields null for a body whose
        // third item is not an AIAircraftAction.
        int from = sent.Count;
        Host.RunFrames(n);
        return sent.Skip(from).Select(s => s[2] as AIAircraftAction).ToList();
    }

    /// <summary>
    /// Single throws unless exactly one action was sent, so Dir also asserts that only one
    /// character acted.
    /// </summary>
    static (int, int) Dir(List<AIAircraftAction> actions) => (actions.Single().X, actions.Single().Y);

    [Fact]
    public void BotTreeSendsActionTowardPlayerEachTurnInRange()
    {
        lanvaza_aircraft_ai config = ConfigData.Instance.lanvaza_aircraft_ais[0];
        Aircraft player = Air(1, 3000, -4000);
        Aircraft bot = Air(2, 0, 0);
        bot.SetAircraftAI(new[] { new AircraftBehaviorConfig(config) });
        // One action per turn, including the first turn.
        Assert.Equal(2, Turn(2).Count);
        Assert.Equal(new object[] { 2, "AI_ACTION" }, sent[1].Take(2));
        AIAircraftAction action = (AIAircraftAction)sent[1][2];
        // The action's direction is the player's position itself, and the attack and skill flags
        // come straight from the config.
        Assert.Equal((3000, -4000, config.IsFire, config.IsCastSkill ? 1 : 0), (action.X, action.Y, action.Attack, action.Skill));
        BehaviorTree tree = bot.GetComponent<BehaviorTree>();
        // Every public field of the AI config is copied into a tree variable of the same name.
        foreach (FieldInfo f in typeof(lanvaza_aircraft_ai).GetFields()) Assert.Equal(f.GetValue(config), tree.GetVariable(f.Name).GetValue());
        // One unit past CheckRadius * 1000 puts the player out of range, and the bot sends
        // nothing.
        player.CharacterData.position = new IntVector2(config.CheckRadius * 1000 + 1, 0);
        Assert.Empty(Turn());
    }

    [Fact]
    public void BossTreeSendsMonsterActionEachTurn()
    {
        lanvaza_boss_ai config = ConfigData.Instance.lanvaza_boss_ais[0];
        Monster boss = Mon(0, 0, 100);
        boss.SetMonsterAI(new[] { new MonsterBehaviorConfig(config) });
        // Each action lists skill slots 1 to 3 with the config's cast flags; after two turns
        // curAttackCount is 2 if skill 1 is cast and 0 otherwise.
        Assert.Equal(2, Turn(2).Count);
        Assert.Equal(new object[] { 100, "AI_ACTION" }, sent[1].Take(2));
        BattleSkillSlot[] slots = ((AIMonsterAction)sent[1][2]).Skillinfo;
        Assert.Equal(new[] { 1, 2, 3 }, slots.Select(s => s.index));
        Assert.Equal(new[] { config.IsCastSkill1, config.IsCastSkill2, config.IsCastSkill3 }, slots.Select(s => s.isCast));
        Assert.Equal(config.IsCastSkill1 ? 2 : 0, boss.GetComponent<BehaviorTree>().GetVariable("curAttackCount").GetValue());
    }

    [Fact]
    public void CalEscapeDirRunsFromOneOrThroughWidestGap()
    {
        // With one enemy at (1000, 100), the escape direction is its exact opposite, (-1000,
        // -100).
        Tree(Air(2, 0, 0), "CalEscapeDir, WalkTo", "CheckRadius", 3);
        Aircraft e1 = Air(1, 1000, 100);
        Assert.Equal((-1000, -100), Dir(Turn()));
        // Two enemies close together in the east: the wide gap is the west, past 180 degrees.
        Aircraft e2 = Air(3, 1000, -100);
        Assert.Equal((-200, 0), Dir(Turn()));
        // North, west-north-west and south-south-east: the widest gap is the east, not flipped.
        e1.CharacterData.position = new IntVector2(0, 1000);
        e2.CharacterData.position = new IntVector2(1000, -2000);
        Aircraft e3 = Air(4, -2000, 1000);
        Assert.Equal((45, 11), Dir(Turn()));
        foreach (Aircraft e in new[] { e1, e2, e3 }) e.CharacterData.position = new IntVector2(3001, 0);
        // At x 3001 every enemy is just past radius 3 (3000), so there is no direction and no
        // action.
        Assert.Empty(Turn());
    }

    [Fact]
    public void SelectFightTargetAircraftFirstLowerHpEscapeRoll()
    {
        // EscapePercent 0 never escapes, so WalkTo heads to the chosen target; at equal distance
        // the aircraft is chosen over the monster.
        BehaviorTree tree = Tree(Air(2, 0, 0), "SelectFightTarget OutputTarget:Target, WalkTo MoveToTarget:Target", "CheckRadius", 3, "EscapePercent", 0);
        Aircraft a1 = Air(1, 0, 1000);
        Mon(1000, 0, 100);
        Assert.Equal((0, 1000), Dir(Turn()));
        // A dead aircraft (currHp 0) is skipped, so the monster becomes the target.
        a1.CharacterData.attribute.currHp = 0;
        Assert.Equal((1000, 0), Dir(Turn()));
        // Among live aircraft the lowest currHp wins: 300 beats 500.
        a1.CharacterData.attribute.currHp = 500;
        Air(3, 0, -1000, 300);
        Assert.Equal((0, -1000), Dir(Turn()));
        Aircraft a3 = Air(4, -1000, 0, 200);
        // With EscapePercent 100 the aircraft at 200 is still stored as Target, but no move action
        // is sent.
        tree.SetVariableValue("EscapePercent", 100);
        Assert.Empty(Turn());
        Assert.Same(a3, tree.GetVariable("Target").GetValue());
        // None in range: the old target is cleared and the task fails.
        tree.SetVariableValue("CheckRadius", 0);
        Assert.Empty(Turn());
        Assert.Null(tree.GetVariable("Target").GetValue());
    }

    [Fact]
    public void HpRules()
    {
        Aircraft bot = Air(2, 0, 0, 800), enemy = Air(1, 1000, 0, 500);
        // Bot 800 against enemy 500, both with Hp 1000: the pair passes at HpPercent 30 and fails
        // at 31.
        BehaviorTree tree = Tree(bot, "CanBeatEnemy, IsCharacterHpAdvantage, WalkTo MoveToTarget:Target", "Target", enemy, "HpPercent", 30);
        Assert.Single(Turn());
        tree.SetVariableValue("HpPercent", 31);
        Assert.Empty(Turn());
        tree.SetVariableValue("HpPercent", -100);
        enemy.CharacterData.attribute.currHp = 900;
        Assert.Empty(Turn());
        // A monster target passes both checks even at HpPercent 100.
        tree.SetVariableValue("Target", Mon(1000, 0, 800));
        tree.SetVariableValue("HpPercent", 100);
        Assert.Single(Turn());
        Object.Destroy(tree);
        // LowHealthyPercent 30: passes when IsInLowHealthyState is already true, or when the bot's
        // currHp drops to 300 of 1000.
        tree = Tree(bot, "CanEnterLowHealthyState LowHealthyPercent=30, WalkTo MoveToTarget:Target", "Target", enemy);
        Assert.Empty(Turn());
        tree.SetVariableValue("IsInLowHealthyState", true);
        Assert.Single(Turn());
        tree.SetVariableValue("IsInLowHealthyState", false);
        bot.CharacterData.attribute.currHp = 300;
        Assert.Single(Turn());
        // No target: neither rule throws, so the enemy's tree still runs this turn.
        Object.Destroy(tree);
        Tree(bot, "IsCharacterHpAdvantage, CanBeatEnemy");
        Tree(enemy, "WalkTo MoveToTarget:Target", "Target", bot);
        Assert.Single(Turn());
    }

    [Fact]
    public void IntervalAndCanExitEscapeStateOverTurns()
    {
        Aircraft target = Air(1, 1000, 0);
        Tree(Air(2, 0, 0), "Interval, WalkTo MoveToTarget:Target", "Target", target, "IntervalTime", 200);
        Tree(Air(3, 0, 0), "CanExitEscapeState, WalkTo MoveToTarget:Target", "Target", target, "MaxTime", 200);
        // Each entry records which bot acted and in which turn.
        List<string> passed = new List<string>();
        for (int turn = 1; turn <= 12; turn++) passed.AddRange(Turn().Select(a => a.PlayerID + "@" + turn));
        // 66 ms a turn: the first turn only takes the baseline, the sixth has 264 >= 200, then anew.
        Assert.Equal(new[] { "2@6", "3@6", "2@12", "3@12" }, passed);
    }

    [Fact]
    public void CanFindWallPerEdge()
    {
        // CheckRadius 2 is 2000 from an edge of Area (x ±10000, y ±5000): y 2999 is 2001 from the
        // top and finds no wall, y 3000 is exactly 2000 and counts, and so do x ±8000; the far
        // target only gives WalkTo a destination.
        Aircraft bot = Air(2, 0, 0);
        Tree(bot, "CanFindWall, WalkTo MoveToTarget:Target", "Target", Air(1, 50000, 50000), "CheckRadius", 2);
        foreach ((int x, int y, int count) in new[] { (0, 0, 0), (0, 2999, 0), (0, 3000, 1), (0, -3000, 1), (-8000, 0, 1), (8000, 0, 1) })
        {
            bot.CharacterData.position = new IntVector2(x, y);
            Assert.Equal(count, Turn().Count);
        }
    }

    [Fact]
    public void CalWalkDirByAngleRangePerType()
    {
        BehaviorTree tree = Tree(Air(2, 0, 0), "CalWalkDirByAngleRange OutputMoveDir:MoveDir, WalkTo");
        // Type 0 allows any direction; types 1 to 4 keep it to Y >= 0, Y <= 0, X <= 0 and X >= 0,
        // and over 20 turns more than 15 must send an action.
        Func<AIAircraftAction, bool>[] inRange = { a => true, a => a.Y >= 0, a => a.Y <= 0, a => a.X <= 0, a => a.X >= 0 };
        for (int type = 0; type <= 5; type++)
        {
            tree.SetVariableValue("InputDirType", type);
            List<AIAircraftAction> actions = Turn(20);
            // Out of range the direction stays zero (WalkTo cleared it): WalkTo fails, sends nothing.
            Assert.True(type == 5 ? actions.Count == 0 : actions.Count > 15 && actions.All(inRange[type]));
        }
    }

    [Fact]
    public void IsTargetAliveZeroChanceAndResetWhenDie()
    {
        // With no Target nothing is sent, a live aircraft or monster passes, and currHp 0 fails
        // either one.
        Aircraft bot = Air(2, 0, 0), enemy = Air(1, 1000, 0);
        Monster monster = Mon(0, 1000, 100);
        BehaviorTree tree = Tree(bot, "IsTargetAlive, WalkTo MoveToTarget:Target");
        Assert.Empty(Turn());
        tree.SetVariableValue("Target", enemy);
        Assert.Single(Turn());
        enemy.CharacterData.attribute.currHp = 0;
        Assert.Empty(Turn());
        tree.SetVariableValue("Target", monster);
        Assert.Single(Turn());
        monster.CharacterData.attribute.currHp = 0;
        Assert.Empty(Turn());
        Object.Destroy(tree);
        // successProbability 0: the random task fails on all 30 turns.
        tree = Tree(bot, "LANVAZARandomProbalility, WalkTo MoveToTarget:Target", "Target", enemy, "successProbability", 0);
        Assert.Empty(Turn(30));
        Object.Destroy(tree);
        string[] names = { "Target", "IsFire", "IsInLowHeathyState", "MoveDir", "TimeForSafeState", "AIState" };
        tree = Tree(bot, "ResetWhenDie", "Target", enemy, "IsFire", true, "IsInLowHeathyState", true, "MoveDir", Vector2.one, "TimeForSafeState", 5, "AIState", 2);
        // While the bot is alive the variables keep their values; at currHp 0 each returns to its
        // type's default: null, false, zero vector, 0.
        Turn();
        Assert.Equal(new object[] { enemy, true, true, Vector2.one, 5, 2 }, names.Select(n => tree.GetVariable(n).GetValue()));
        bot.CharacterData.attribute.currHp = 0;
        Turn();
        Assert.Equal(new object[] { null, false, false, Vector2.zero, 0, 0 }, names.Select(n => tree.GetVariable(n).GetValue()));
    }
}
