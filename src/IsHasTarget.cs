/*
 * Succeeds when the shared target slot holds a character and fails when it is null; whether that
 * character is alive is not checked.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class IsHasTarget : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    public SharedCharacterLANVAZA Target;

    public override TaskStatus OnUpdate()
    {
        if (Target.Value != null)
            return TaskStatus.Success;
        return TaskStatus.Failure;
    }
}
