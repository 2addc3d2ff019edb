/*
 * When the aircraft is dead, clears its shared tree state: the target, the fire and low-health
 * flags, the move direction, the safe-state timer and the AI state all return to empty or zero. It
 * succeeds whether the aircraft is alive or not, so it never blocks the tree.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class ResetWhenDie : CharacterBehaviorAction<LANVAZA.Aircraft>
{
    public SharedCharacterLANVAZA Target;
    public SharedBool IsFire;
    public SharedBool IsInLowHeathyState;
    public SharedVector2 MoveDir;
    public SharedInt TimeForSafeState;
    public SharedInt AIState;

    public override TaskStatus OnUpdate()
    {
        if (!character.IsAlive)
        {
            if (Target.Value != null)
                Target.Value = null;
            IsFire.Value = false;
            MoveDir.Value = Vector2.zero;
            TimeForSafeState.Value = 0;
            AIState.Value = 0;
            IsInLowHeathyState.Value = false;
        }
        return TaskStatus.Success;
    }
}
