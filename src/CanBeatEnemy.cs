/*
 * Aircraft condition comparing its own current HP with the current HP of the shared target. It
 * succeeds whenever its own current HP is at least the target's, and fails when its HP is lower or
 * when no target is set.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class CanBeatEnemy : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    public SharedCharacterLANVAZA Target;
    public SharedInt AdvantageHpPercent;
    public SharedInt AvantageEscapePercent;
    public SharedInt DisadvantageEscapePercent;
    public override TaskStatus OnUpdate()
    {
        if (Target != null && Target.Value != null)
        {
            int targetHp = 0;
            // Only the Aircraft and Monster types supply an HP; any other type leaves targetHp at
            // 0, so the comparison is made against 0.
            switch (Target.Value.CharacterData.type)
            {
                case "Aircraft":
                    targetHp = ((Aircraft)Target.Value).CharacterData.attribute.currHp;
                    break;
                case "Monster":
                    targetHp = ((Monster)Target.Value).CharacterData.attribute.currHp;
                    break;
                default:break;
            }

            if (character.CharacterData.attribute.currHp >= targetHp)
            {
                // Compares the HP gap with AdvantageHpPercent of its own maximum HP, so a gap of
                // 200 on Hp 1000 meets 20; both branches of this test return Success.
                if ((character.CharacterData.attribute.currHp - targetHp) * 100 >=
                    character.CharacterData.attribute.Hp * AdvantageHpPercent.Value)
                {
                    return TaskStatus.Success;
                }
                else
                {
                    return TaskStatus.Success;
                }
            }
            else
            {
                return TaskStatus.Failure;
            }
        }

        return TaskStatus.Failure;
    }
}
