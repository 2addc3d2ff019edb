/*
 * Turns the boss's shared state into one AIMonsterAction and processes it on each tick. The action
 * carries the direction, one skill slot per IsCastSkill flag with the current target, and a
 * recover-HP percent when that value is nonzero. Casting slot 0 adds one to curAttackCount.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("LANVAZA")]
public class SendMonsterAction : CharacterBehaviorAction<LANVAZA.Monster>
{
    public SharedIntVector2 Dir;
    public SharedCharacterLANVAZA Target;
    public SharedBool[] IsCastSkill;
    public SharedInt curAttackCount;
    public SharedInt curRecoverHpPercent;

    public override void OnStart()
    {
    
    }

    public override TaskStatus OnUpdate()
    {
        SendAction();
        return TaskStatus.Success;
    }

    void SendAction()
    {
        AIMonsterAction action = new AIMonsterAction();
        // Skillinfo has three slots, so IsCastSkill must hold at most three flags; slots without a
        // flag stay null.
        action.Skillinfo = new BattleSkillSlot[3];
        action.PlayerID = character.CharacterData.id;
        action.X = Dir.Value.x;
        action.Y = Dir.Value.y;
        if (this.curRecoverHpPercent.Value != 0)
            action.RecoverHpPercent = this.curRecoverHpPercent.Value;
        for (int i = 0; i < IsCastSkill.Length; i++)
        {
            action.Skillinfo[i] = new BattleSkillSlot();
            action.Skillinfo[i].dir = Dir.Value;
            action.Skillinfo[i].index = i + 1;
            action.Skillinfo[i].isCast = IsCastSkill[i].Value;
            action.Skillinfo[i].target = Target.Value;
            if (i == 0 && IsCastSkill[i].Value)
            {
                curAttackCount.Value++;
            }
        }

        // Dir is cleared before processing, so the next tick sends a zero direction unless another
        // task writes a new one.
        Dir.Value = new GameFramework.IntVector2(Vector2.zero);
        action.ProcessAction();
    }
}
