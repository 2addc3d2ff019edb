/*
 * Succeeds when the aircraft is within CheckRadius of any edge of its liveArea. Area edges and
 * radius are in whole units and positions are in thousandths, so both are scaled by 1000: top 10,
 * y 8500 and radius 2 give 2000 >= 1500, which succeeds.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class CanFindWall : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    public SharedInt CheckRadius;

    public override TaskStatus OnUpdate()
    {
        if (CheckRadius.Value * 1000L >= character.CharacterData.liveArea.top * 1000L - character.CharacterData.position.y)
            return TaskStatus.Success;
        if (CheckRadius.Value * 1000L >= character.CharacterData.position.y - character.CharacterData.liveArea.bottom * 1000L)
            return TaskStatus.Success;
        if (CheckRadius.Value * 1000L >= character.CharacterData.position.x - character.CharacterData.liveArea.left * 1000L)
            return TaskStatus.Success;
        if (CheckRadius.Value * 1000L >= character.CharacterData.liveArea.right * 1000L - character.CharacterData.position.x)
            return TaskStatus.Success;

        return TaskStatus.Failure;
    }
}
