/*
 * Monster condition that succeeds once the shared target lies strictly farther than CheckRadius,
 * with the squared scaled distance compared against radius squared times 1,000,000; otherwise it
 * fails.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class BossIsGiveupTarget : CharacterBehaviorConditional<LANVAZA.Monster>
{
    public SharedCharacterLANVAZA InputTarget;
    public SharedInt CheckRadius;

    public override TaskStatus OnUpdate()
    {
        if (IntVector2.SqrScaleDistance(InputTarget.Value.CharacterData.position, character.CharacterData.position)
            > CheckRadius.Value * CheckRadius.Value * 1000L * 1000L)
            return TaskStatus.Success;

        return TaskStatus.Failure;
    }
}
