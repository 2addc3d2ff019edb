/*
 * Defines trigger conditions built from a lanvaza_trigger config. OnCheck tests a condition for a
 * character on a lockstep turn, and OnTrigger plays its effect: it opens the UI asset if needed,
 * sends uiMethodName with uiContent placed before uiMethodArgs, plays the sound and pushes buffs
 * onto the character. Subclasses set uiMethodName and size uiMethodArgs in their constructors,
 * then fill the args inside OnCheck, so OnTrigger sends whatever the last OnCheck stored. Kill
 * triggers read the character's kill list from BattleInfoController and keep the newest kill's
 * accumulateTime as a watermark, so each kill is examined once. Other triggers watch HP, distance
 * to the live area's edges, accumulated battle time or a TRIGGER_BOSS_BORN message.
 */
using System.Collections.Generic;
using GameFramework;
using LANVAZA;

/// <summary>
/// 触发信息。
/// </summary>
public class TriggerInfoLANVAZA
{
    // UI的资产名称。
    protected string uiAssetName;
    // UI显示文字内容。
    protected string uiContent;
    // 触发后要执行的UI显示脚本。
    protected string uiMethodName;
    // 触发方法参数
    protected object[] uiMethodArgs;
    // 触发声音的资产名称。
    protected string soundAssetName;
    // 触发添加的buffs.
    protected BuffInfoLANVAZA[] buffInfo;
    // UI触发器配置数据。
    protected lanvaza_trigger triggerConfig;

    /// <summary>
    /// 构造函数。
    /// </summary>
    public TriggerInfoLANVAZA( lanvaza_trigger triggerConfig)
    {
        this.triggerConfig = triggerConfig;
        this.uiAssetName = triggerConfig.ui_asset;
        // 获取UI显示的文字。
        this.uiContent = triggerConfig.ui_content;
        // 打击声音的资产名称。
        this.soundAssetName = triggerConfig.sound_asset;
        // buffInfo stays null when the config lists no buff ids; otherwise it holds one entry per
        // id, in config order.
        if (triggerConfig.buff_ids != null)
        {
            buffInfo = new BuffInfoLANVAZA[triggerConfig.buff_ids.Length];
            for (int i = 0; i < triggerConfig.buff_ids.Length; i++ )
            {
                buffInfo[i] = BuffInfoFactory.CreateBuffInfo(triggerConfig.buff_ids[i]);
            }
        }
    }

    /// <summary>
    /// 触发的buff效果。
    /// </summary>
    public BuffInfoLANVAZA[] BuffInfo
    {
        get
        {
            return buffInfo;
        }
    }
    /// <summary>
    /// 触发器数据。
    /// </summary>
    public lanvaza_trigger TriggerConfig
    {
        get
        {
            return triggerConfig;
        }
    }

    /// <summary>
    /// 测试是否触发了。
    /// </summary>
    /// <returns>触发后返回 true，否则返回 false。</returns>
    public virtual bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        // The base condition never fires; each subclass overrides it.
        return false;
    }

    /// <summary>
    /// 触发效果
    /// </summary>
    public virtual void OnTrigger(CharacterLANVAZA character)
    {
        // 当触发器有UI时，UI还没被显示就先打开。
        if (!string.IsNullOrEmpty(uiAssetName) && !string.IsNullOrEmpty(uiMethodName))
        {
            if (!Singleton<UIManager>.Instance.HasOpen(uiAssetName))
            {
                Singleton<UIManager>.Instance.OpenUI(uiAssetName, false);
            }
            // The args are copied so that inserting uiContent does not change uiMethodArgs itself.
            // For example, [killer, killed] is sent as [content, killer, killed].
            List<object> args = new List<object>(uiMethodArgs);
            args.Insert(0, uiContent);
            Facade.Instance.SendMessageCommand(uiMethodName, args);
        }
        // 如果触发器有声音就播放。
        if (!string.IsNullOrEmpty(soundAssetName))
        {
            Singleton<AudioManager>.Instance.PlayAudio(soundAssetName);
        }

        // Buffs are pushed only when the character has a CharacterBuff, one after another in
        // config order.
        if (buffInfo != null && character.CharacterBuff != null)
        {
            for (int i = 0; i < buffInfo.Length; i++)
            {
                character.CharacterBuff.PushBuff(buffInfo[i]);
            } 
        }
    }
}

/// <summary>
/// 第一滴血触发信息。
/// </summary>
public class FirstBloodTriggerInfo : TriggerInfoLANVAZA
{
    /// <summary>
    /// Once set, first blood never fires again for this instance.
    /// </summary>
    private bool hasTrigger;

    public FirstBloodTriggerInfo( lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        this.uiMethodName = "OnTrigger_KillTriggerInfo";
        this.uiMethodArgs = new object[2];
    }

    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        if (hasTrigger)
        {
            return false;
        }
        var infos = Singleton<BattleInfoController>.Instance.GetMultiKillInfos(character);
        // Fires when the first entry in the character's kill list is the battle's FirstBlood
        // record; the names come from the newest entry.
        if (infos.Count > 0 && infos[0].Equals(Singleton<BattleInfoController>.Instance.FirstBlood))
        {
            uiMethodArgs[0] = infos[infos.Count - 1].killer.CharacterData.PlayerName;
            uiMethodArgs[1] = infos[infos.Count - 1].killed.CharacterData.PlayerName;
            hasTrigger = true;
            return true;
        }
        return false;
    }
}

/// <summary>
/// 连续击杀触发信息。
/// </summary>
public class KillingSpreeTriggerInfo : TriggerInfoLANVAZA
{
    /// <summary>
    /// Taken from conditions[0]; the kill list must have exactly this many entries.
    /// </summary>
    private int killCount;
    /// <summary>
    /// accumulateTime of the newest kill already examined.
    /// </summary>
    private int lastTriggerTime;

    public KillingSpreeTriggerInfo( lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        killCount = triggerConfig.conditions[0];
        uiMethodArgs = new object[2];
        this.uiMethodName = "OnTrigger_KillTriggerInfo";
    }
    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        var infos = Singleton<BattleInfoController>.Instance.GetMultiKillInfos(character);
        // An empty list, or a newest kill no later than the watermark, means nothing new to
        // examine.
        if (infos.Count == 0 || infos[infos.Count - 1].accumulateTime <= lastTriggerTime)
        {
            return false;
        }
        lastTriggerTime = infos[infos.Count - 1].accumulateTime;
        // Exact match, so with killCount 3 it fires on the third kill but not the fourth.
        if (infos.Count == killCount)
        {
            uiMethodArgs[0] = infos[infos.Count - 1].killer.CharacterData.PlayerName;
            uiMethodArgs[1] = infos[infos.Count - 1].killed.CharacterData.PlayerName;
            return true;
        }
        return false;
    }
}

/// <summary>
/// This class and the ones after it add nothing to KillingSpreeTriggerInfo; they differ only in the
/// conditions[0] their configs supply.
/// </summary>
public class DominatingTriggerInfo : KillingSpreeTriggerInfo
{
    public DominatingTriggerInfo( lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
    }
}

public class MegakillTriggerInfo : KillingSpreeTriggerInfo
{
    public MegakillTriggerInfo( lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
    }
}

public class UnstoppableTriggerInfo : KillingSpreeTriggerInfo
{
    public UnstoppableTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
    }
}

public class WickedsickTriggerInfo : KillingSpreeTriggerInfo
{
    public WickedsickTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
    }
}

public class MonsterKillTriggerInfo : KillingSpreeTriggerInfo
{
    public MonsterKillTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
    }
}

public class GodLikeTriggerInfo : KillingSpreeTriggerInfo
{
    public GodLikeTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
    }
}

/// <summary>
/// 刷屏触发器信息。
/// </summary>
public class HolyShitTriggerInfo : KillingSpreeTriggerInfo
{
    /// <summary>
    /// These fields are separate from the base class's private fields of the same names, and the
    /// constructor fills them again from the config.
    /// </summary>
    int killCount;
    int lastTriggerTime;
    public HolyShitTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        killCount = triggerConfig.conditions[0];
        uiMethodArgs = new object[2];
        this.uiMethodName = "OnTrigger_KillTriggerInfo";
    }

    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
{
        var infos = Singleton<BattleInfoController>.Instance.GetMultiKillInfos(character);
        if (infos.Count == 0 || infos[infos.Count - 1].accumulateTime <= lastTriggerTime)
        {
            return false;
        }
        lastTriggerTime = infos[infos.Count - 1].accumulateTime;
        // Greater than or equal, so with killCount 8 it fires on the 8th kill and on every later
        // new kill.
        if (infos.Count >= killCount)
        {
            uiMethodArgs[0] = infos[infos.Count - 1].killer.CharacterData.PlayerName;
            uiMethodArgs[1] = infos[infos.Count - 1].killed.CharacterData.PlayerName;
            return true;
        }
        return false;
    }
}

/// <summary>
/// 多杀触发器信息。
/// </summary>
public class OneKillTriggerInfo : TriggerInfoLANVAZA
{
    /// <summary>
    /// conditions[0] is the required run length and conditions[1] the largest allowed gap between
    /// consecutive kills; both are protected so DoubleKillsTriggerInfo reads them.
    /// </summary>
    protected int killCount;
    protected int killInterval;
    int lastTriggerTime;

    public OneKillTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        killCount = triggerConfig.conditions[0];
        killInterval = triggerConfig.conditions[1];
        uiMethodArgs = new object[2];
        this.uiMethodName = "OnTrigger_MultiKillTriggerInfo";
    }
    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        var infos = Singleton<BattleInfoController>.Instance.GetMultiKillInfos(character);
        // A kill list that begins with the FirstBlood record never fires this trigger.
        if (infos.Count == 0 || infos[infos.Count - 1].accumulateTime <= lastTriggerTime || infos[0].Equals(Singleton<BattleInfoController>.Instance.FirstBlood))
        {
            return false;
        }
        lastTriggerTime = infos[infos.Count - 1].accumulateTime;
        // If the whole list has exactly killCount entries, it fires whatever the gaps between
        // kills.
        if (infos.Count == killCount && killCount > 0)
        {
            uiMethodArgs[0] = infos[infos.Count - 1].killer.CharacterData.PlayerName;
            uiMethodArgs[1] = infos[infos.Count - 1].killed.CharacterData.PlayerName;
            lastTriggerTime = infos[infos.Count - 1].accumulateTime;
            return true;
        }
        uiMethodArgs[0] = infos[infos.Count - 1].killer.CharacterData.PlayerName;
        uiMethodArgs[1] = infos[infos.Count - 1].killed.CharacterData.PlayerName;
        // Counts back from the newest kill while each gap is at most killInterval. Example: times
        // [1000, 5000, 6000, 6500] with interval 2000 give gaps 500 and 1000, then 4000 breaks the
        // run at 3; this fires when killCount is 3.
        int matchedCount = 1;
        for (int i = infos.Count - 1; i > 0; i--)
        {
            if (infos[i].accumulateTime - infos[i - 1].accumulateTime > killInterval)
            {
                break;
            }
            matchedCount++;
        }
        lastTriggerTime = infos[infos.Count - 1].accumulateTime;
        // Exact equality, so a run longer than killCount does not fire.
        return matchedCount == killCount;
    }
}

public class DoubleKillsTriggerInfo : OneKillTriggerInfo
{
    /// <summary>
    /// A watermark of its own, separate from the base class's private one.
    /// </summary>
    int lastTriggerTime;
    public DoubleKillsTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
    }
    /// <summary>
    /// Uses the same backward run count as the base class, but has no first-blood exclusion and no
    /// whole-list shortcut.
    /// </summary>
    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        var infos = Singleton<BattleInfoController>.Instance.GetMultiKillInfos(character);
        if (infos.Count == 0 || infos[infos.Count - 1].accumulateTime <= lastTriggerTime)
        {
            return false;
        }

        lastTriggerTime = infos[infos.Count - 1].accumulateTime;
        uiMethodArgs[0] = infos[infos.Count - 1].killer.CharacterData.PlayerName;
        uiMethodArgs[1] = infos[infos.Count - 1].killed.CharacterData.PlayerName;
        int matchedCount = 1;
        for (int i = infos.Count - 1; i > 0; i--)
        {
            if (infos[i].accumulateTime - infos[i - 1].accumulateTime > killInterval)
            {
                break;
            }
            matchedCount++;
        }
        return matchedCount == killCount;
    }

}

/// <summary>
/// Triple, ultra and rampage differ from double kills only in the conditions their configs supply.
/// </summary>
public class TripleKillsTriggerInfo : DoubleKillsTriggerInfo
{
    public TripleKillsTriggerInfo(lanvaza_trigger triggerConfig) : base(triggerConfig) { }
}

public class UltrakillTriggerInfo : DoubleKillsTriggerInfo
{
    public UltrakillTriggerInfo(lanvaza_trigger triggerConfig) : base(triggerConfig) { }
}

public class RampageTriggerInfo : DoubleKillsTriggerInfo
{
    public RampageTriggerInfo(lanvaza_trigger triggerConfig) : base(triggerConfig) { }
}

/// <summary>
/// 受伤触发器信息。
/// </summary>
public class BehurtTriggerInfo : TriggerInfoLANVAZA
{
    int previousHp;
    bool isFirstTimeCheck = true;

    public BehurtTriggerInfo( lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        uiMethodArgs = new object[1];
        this.uiMethodName = "OnTrigger_BehurtTriggerInfo";
    }

    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        var aircraft = character as Aircraft;
        // On death both fields are reset, so after respawn the first check records a fresh
        // baseline instead of comparing with HP from before death.
        if (!aircraft.IsAlive)
        {
            this.previousHp = 0;
            this.isFirstTimeCheck = true;
            return false;
        }
        // The first check only records HP and returns false. Later checks fire when HP fell since
        // the previous check: 100 then 80 fires, and 80 then 80 does not.
        if (isFirstTimeCheck)
        {
            this.previousHp = aircraft.CharacterData.attribute.currHp;
            isFirstTimeCheck = false;
        }
        else
        {
            bool isChecked = aircraft.CharacterData.attribute.currHp < this.previousHp;
            this.previousHp = aircraft.CharacterData.attribute.currHp;
            return isChecked;
        }
        return false;
    }
}

public class LowHpTriggerInfo : TriggerInfoLANVAZA
{
    private int bloodPercent;

    public LowHpTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        bloodPercent = triggerConfig.conditions[0];
        uiMethodArgs = new object[1];
        this.uiMethodName = "OnTrigger_LowHpTriggerInfo";
    }

    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        var aircraft = character as Aircraft;
        if (!aircraft.IsAlive)//死亡了，不需要判断。
        {
            return false;
        }
        // Integer form of currHp / Hp < bloodPercent / 100. With Hp 500 and bloodPercent 20,
        // currHp 99 gives 9900 < 10000 and fires, while currHp 100 does not.
        return aircraft.CharacterData.attribute.currHp*100 < aircraft.CharacterData.attribute.Hp * bloodPercent;
    }
}


public class CloseToWallTriggerInfo : TriggerInfoLANVAZA
{
    private int checkRadius;

    public CloseToWallTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        checkRadius = triggerConfig.conditions[0];
        uiMethodArgs = new object[1];
        this.uiMethodName = "OnTrigger_CloseToWallTriggerInfo";
    }

    public object Top_Tip { get; private set; }

    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        var aircraft = character as Aircraft;
        if (!aircraft.IsAlive)//死亡了，不需要判断。
        {
            return false;
        }
        // The radius and liveArea bounds are multiplied by 1000 in long arithmetic to match the
        // scale of position. Edges are tested top, bottom, left, right, and the first match sets
        // the direction. Example: top 10, position.y 8500, radius 2 gives 2000 >= 1500, so Top_Tip
        // is chosen.
        if (checkRadius * 1000L >= aircraft.CharacterData.liveArea.top * 1000L - aircraft.CharacterData.position.y)
        {
            uiMethodArgs[0] = LANVAZA.UI.CloseToWallDir.Top_Tip;
            return true;
        }
        if (checkRadius * 1000L >= aircraft.CharacterData.position.y - aircraft.CharacterData.liveArea.bottom * 1000L)
        {
            uiMethodArgs[0] = LANVAZA.UI.CloseToWallDir.Bottom_Tip;
            return true;
        }
        if (checkRadius * 1000L >= aircraft.CharacterData.position.x - aircraft.CharacterData.liveArea.left * 1000L)
        {
            uiMethodArgs[0] = LANVAZA.UI.CloseToWallDir.Left_Tip;
            return true;
        }
        if (checkRadius * 1000L >= aircraft.CharacterData.liveArea.right * 1000L - aircraft.CharacterData.position.x)
        {
            uiMethodArgs[0] = LANVAZA.UI.CloseToWallDir.Right_Tip;
            return true;
        }
        return false;
    }
}

public class MonsterBornTriggerInfo : TriggerInfoLANVAZA
{
    /// <summary>
    /// bornSecond holds the config's times in seconds, and curIndex is the next time not yet
    /// reached.
    /// </summary>
    private int[] bornSecond;
    private int curIndex;

    public MonsterBornTriggerInfo( lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        bornSecond = triggerConfig.conditions;
        uiMethodArgs = new object[1];
        this.uiMethodName = "OnTrigger_MonsterBornTriggerInfo";
    }

    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        // Each call fires at most once and moves one entry forward. With [30, 60] it fires once
        // AccumulatedTime passes 30000 and again after 60000; a jump past both still takes two
        // calls.
        if (curIndex < bornSecond.Length )
        {
            if ( Singleton<CharacterManager>.Instance.AccumulatedTime > bornSecond[curIndex] * 1000)
            {
                curIndex++;
                return true;
            }
        }
        return false;
    }
}


public class GameStartTriggerInfo : TriggerInfoLANVAZA
{
    public GameStartTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        uiMethodArgs = new object[1];
        this.uiMethodName = "OnTrigger_GameStartTriggerInfo";
    }

    bool isTrigger;

    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        // Fires once, on the first check after accumulated time becomes positive.
        if ( !isTrigger && Singleton<CharacterManager>.Instance.AccumulatedTime > 0)
        {
            isTrigger = true;
            return true;
        }
        return false;
    }
}


public class BossBornTriggerInfo : TriggerInfoLANVAZA
{
    private int bornSecond;
    private int time;
    private bool bossWillBorn;


    private Observer customObserver;
    public BossBornTriggerInfo(lanvaza_trigger triggerConfig)
        : base(triggerConfig)
    {
        bornSecond = triggerConfig.conditions[0];
        uiMethodArgs = new object[1];
        this.uiMethodName = "OnTrigger_BossBornTriggerInfo";
        //监听boss出生。
        this.customObserver = new Observer();
        this.customObserver.AddMethod("TRIGGER_BOSS_BORN",this.BossWillBorn);
        this.customObserver.RemoveMessage();
        this.customObserver.RegisterMessage();
    }
    //test是否触发boss出现提示。
    public override bool OnCheck(CharacterLANVAZA character, int lockstepTurnLength)
    {
        // Each waiting check first compares time, then adds the turn length. With bornSecond 5 and
        // turns of 100, time is 5100 after 51 checks, so the 52nd check fires and resets.
        if (bossWillBorn)
        {
            if (time> bornSecond *1000)
            {
                time = 0;
                bossWillBorn = false;
                return true;
            }
            time += lockstepTurnLength;
        }
        return false;
    }

    /// <summary>
    /// A repeated message while already waiting leaves the elapsed time unchanged.
    /// </summary>
    public void BossWillBorn(object arg)
    {
        bossWillBorn = true;
    }
}
