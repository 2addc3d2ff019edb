/*
 * Sends one aircraft move command per tick. When a target is set, the direction is aimed from the
 * aircraft to that target. A zero direction fails without sending anything. The command also
 * carries the fire flag and a skill value of 1 or 0.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("LANVAZA")]
public class WalkTo : CharacterBehaviorAction<LANVAZA.Aircraft>
{
    public SharedIntVector2 MoveDir;
    public SharedCharacterLANVAZA MoveToTarget;
    public SharedBool IsFire;
    public SharedBool IsCastSkill;

    public override void OnStart()
    {
    
    }

    public override TaskStatus OnUpdate()
    {
        if (MoveToTarget.Value != null)
        {
            MoveDir.Value = MoveToTarget.Value.CharacterData.position - character.CharacterData.position;
        }
        if (MoveDir.Value == new GameFramework.IntVector2(Vector2.zero))
            return TaskStatus.Failure;
        SetAircraftDir();
        return TaskStatus.Success;
    }

    void SetAircraftDir()
    {
        AIAircraftAction action = new AIAircraftAction();
        action.PlayerID = character.CharacterData.id;
        action.X = MoveDir.Value.x;
        action.Y = MoveDir.Value.y;
        action.Attack = IsFire.Value;
        action.Skill = IsCastSkill.Value ? 1 : 0;
        // MoveDir is cleared once it is copied, so without a target a fresh direction must be
        // written before the next tick, or that tick fails.
        MoveDir.Value = new GameFramework.IntVector2(Vector2.zero);

        action.ProcessAction();
    }

   
}
