/*
 * Succeeds when current HP has fallen to LowHealthyPercent of maximum or below, or when the
 * low-health flag is already set: with Hp 1000 and percent 30 it succeeds at 300 and fails at 301.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class CanEnterLowHealthyState : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    public int LowHealthyPercent;
    public SharedBool IsInLowHealthyState;

    public override TaskStatus OnUpdate()
    {
        if (character.CharacterData.attribute.Hp * LowHealthyPercent < character.CharacterData.attribute.currHp * 100
             &&  !this.IsInLowHealthyState.Value)
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }
}
