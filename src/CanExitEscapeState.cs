/*
 * Adds elapsed time to the shared Time variable and succeeds once Time reaches MaxTime, then
 * resets Time and its own baseline. Each failing tick adds the change in AccumulatedTime since the
 * previous tick.
 */
using UnityEngine;
using LANVAZA;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using GameFramework;

[TaskCategory("LANVAZA")]
public class CanExitEscapeState : CharacterBehaviorConditional<LANVAZA.Aircraft>
{
    public SharedInt Time;
    public SharedInt MaxTime;
    
    private int preaccumulaTime = 0;

    public override TaskStatus OnUpdate()
    {
        if (Time.Value >= MaxTime.Value)
        {
            Time.Value = 0;
            preaccumulaTime = 0;
            return TaskStatus.Success;
        }
        else
        {
            // A zero baseline marks the first tick after a reset, which only records the clock and
            // adds no time.
            if (preaccumulaTime != 0)
            {
                Time.Value += CharacterManager.Instance.AccumulatedTime - preaccumulaTime;
                preaccumulaTime = CharacterManager.Instance.AccumulatedTime;
            }
            else
                preaccumulaTime = CharacterManager.Instance.AccumulatedTime;
        }
        return TaskStatus.Failure;
    }
}
