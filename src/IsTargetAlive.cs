/*
 * Checks that the shared target still counts as present, testing aircraft by IsShow and monsters
 * by IsAlive. A null target or any other type fails. Because it is typed on CharacterLANVAZA, it
 * can run in trees of either character kind.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class IsTargetAlive : CharacterBehaviorConditional<LANVAZA.CharacterLANVAZA>
{
    public SharedCharacterLANVAZA Target;

    public override TaskStatus OnUpdate()
    {
        if (Target.Value != null)
        {
            switch (Target.Value.CharacterData.type)
            {
                case "Aircraft":
                    if (((Aircraft)Target.Value).IsShow)
                        return TaskStatus.Success;
                    break;
                case "Monster":
                    if (((Monster)Target.Value).IsAlive)
                        return TaskStatus.Success;
                    break;
                default:break;
            }
        }

        return TaskStatus.Failure;
    }
}
