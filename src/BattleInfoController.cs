using System.Collections.Generic;
using GameFramework;
using LANVAZA;

/// <summary>
/// The battle's kill records.
/// </summary>
public class BattleInfoController : Singleton<BattleInfoController>
{
    // Each character's kills since its own last death, in order.
    readonly Dictionary<CharacterLANVAZA, List<KillInfo>> multiKillInfos = new Dictionary<CharacterLANVAZA, List<KillInfo>>();

    public KillInfo FirstBlood { get; private set; }

    /// <summary>
    /// Records that killer killed killed at the current lockstep time (what the combat code
    /// calls); the first kill of the battle is first blood, and the killed one's list starts over.
    /// </summary>
    public void RecordKill(Aircraft killer, Aircraft killed)
    {
        KillInfo info = new KillInfo { killer = killer, killed = killed, accumulateTime = Singleton<CharacterManager>.Instance.AccumulatedTime };
        if (FirstBlood == null)
        {
            FirstBlood = info;
        }
        GetMultiKillInfos(killer).Add(info);
        GetMultiKillInfos(killed).Clear();
    }

    public List<KillInfo> GetMultiKillInfos(CharacterLANVAZA character)
    {
        List<KillInfo> infos;
        if (!multiKillInfos.TryGetValue(character, out infos))
        {
            infos = new List<KillInfo>();
            multiKillInfos.Add(character, infos);
        }
        return infos;
    }
}

public class KillInfo
{
    public Aircraft killer;
    public Aircraft killed;
    public int accumulateTime;
}
