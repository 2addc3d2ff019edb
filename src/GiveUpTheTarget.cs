/*
 * Clears the shared target so that later target checks find none, and always succeeds.
 */
using UnityEngine;
using GameFramework;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("LANVAZA")]
public class GiveUpTheTarget : CharacterBehaviorAction<LANVAZA.Aircraft>
{
    public SharedCharacterLANVAZA Target;

    public override TaskStatus OnUpdate()
    {
        Target.Value = null;
        return TaskStatus.Success;
    }
}
