/*
 * Succeeds with a chance set by successProbability as a percentage: a draw from
 * CharacterManager.GetNextRandom(0, 100) below that value succeeds, so a value of 30 passes draws
 * 0 to 29.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class LANVAZARandomProbalility : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    public SharedInt successProbability;
    public override TaskStatus OnUpdate()
    {
        int rand = CharacterManager.Instance.GetNextRandom(0, 100);
        if (rand < successProbability.Value)
            return TaskStatus.Success;
        return TaskStatus.Failure;
    }
}
