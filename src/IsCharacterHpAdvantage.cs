/*
 * Succeeds when the aircraft's HP fraction exceeds the target's by at least HpPercent points,
 * cross-multiplied to stay in integers: 800/1000 against 300/600 with HpPercent 20 gives
 * 18,000,000 >= 12,000,000. A monster target always succeeds. With no target both sides are 0, so
 * it also succeeds.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

public class IsCharacterHpAdvantage : CharacterBehaviorConditional<Aircraft>
{
    public SharedInt HpPercent;
    public SharedCharacterLANVAZA Target;

    public override TaskStatus OnUpdate()
    {
        int targetCurHp = 0, targetHp = 0;
        if (Target != null && Target.Value != null)
        {
            switch (Target.Value.CharacterData.type)
            {
                case "Aircraft":
                    targetCurHp = ((Aircraft)Target.Value).CharacterData.attribute.currHp;
                    targetHp = ((Aircraft)Target.Value).CharacterData.attribute.Hp;
                    break;
                case "Monster":
                    return TaskStatus.Success;
                default:break;
            }
        }

        if ((character.CharacterData.attribute.currHp * targetHp - targetCurHp * character.CharacterData.attribute.Hp) * 100 
            >= HpPercent.Value * targetHp * character.CharacterData.attribute.Hp)
        {
            return TaskStatus.Success;
        }
        return TaskStatus.Failure;
    }
}
