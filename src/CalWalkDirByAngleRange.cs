/*
 * Writes a random move direction for an aircraft, with InputDirType choosing the part of the plane
 * it comes from. Both components are drawn from CharacterManager's generator in ranges within -100
 * to 100. Values outside 0 to 4 leave OutputMoveDir unchanged, yet the task always succeeds.
 */
using UnityEngine;
using GameFramework;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("LANVAZA")]
public class CalWalkDirByAngleRange : CharacterBehaviorAction<LANVAZA.Aircraft>
{
    public SharedIntVector2 OutputMoveDir;
    public SharedInt InputDirType;

    public override TaskStatus OnUpdate()
    {
        if (InputDirType.Value <= 4 && InputDirType.Value >= 0)
        {
            IntVector2 dir = new IntVector2(Vector2.zero);
            switch(InputDirType.Value)
            {
                // Types 1 and 2 fix the sign of y (upper, lower), types 3 and 4 fix the sign of x
                // (left, right), and type 0 leaves both free.
                case 1:
                    dir.x = CharacterManager.Instance.GetNextRandom(-100, 100);
                    dir.y = CharacterManager.Instance.GetNextRandom(0, 100);
                    break;
                case 2:
                    dir.x = CharacterManager.Instance.GetNextRandom(-100, 100);
                    dir.y = CharacterManager.Instance.GetNextRandom(-100, 0);
                    break;
                case 3:
                    dir.x = CharacterManager.Instance.GetNextRandom(-100, 0);
                    dir.y = CharacterManager.Instance.GetNextRandom(-100, 100);
                    break;
                case 4:
                    dir.x = CharacterManager.Instance.GetNextRandom(0, 100);
                    dir.y = CharacterManager.Instance.GetNextRandom(-100, 100);
                    break;
                case 0:
                    dir.x = CharacterManager.Instance.GetNextRandom(-100, 100);
                    dir.y = CharacterManager.Instance.GetNextRandom(-100, 100);
                    break;
                default:break;
            }

            this.OutputMoveDir.Value = dir;
        }

        return TaskStatus.Success;
    }
}
