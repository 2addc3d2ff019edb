/*
 * Fails until IntervalTime has passed since the last success, measured from changes in
 * CharacterManager.AccumulatedTime between ticks, then succeeds once and restarts the count. An
 * IntervalTime of 0 or less succeeds on every tick.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class Interval : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    public SharedInt IntervalTime;

    private float accumulaTime = 0;
    private int preaccumulaTime = 0;

    /// <summary>
    /// The empty OnStart leaves the counters as they were, so timing carries over when the task
    /// restarts.
    /// </summary>
    public override void OnStart()
    {
    }

    public override TaskStatus OnUpdate()
    {
        if (accumulaTime >= IntervalTime.Value)
        {
            accumulaTime = 0;
            preaccumulaTime = 0;
            return TaskStatus.Success;
        }
        else
        {
            if (preaccumulaTime > 0)
            {
                accumulaTime += CharacterManager.Instance.AccumulatedTime - preaccumulaTime;
                preaccumulaTime = CharacterManager.Instance.AccumulatedTime;
            }
            else
                preaccumulaTime = CharacterManager.Instance.AccumulatedTime;
        }
        return TaskStatus.Failure;
    }
}
