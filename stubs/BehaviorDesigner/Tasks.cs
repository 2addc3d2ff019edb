// Stand-in for the Behavior Designer plug-in: tasks, TaskStatus and TaskCategory (BehaviorDesigner.Runtime.Tasks).
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category)
        {
        }
    }

    /// <summary>
    /// A task of a tree: the BehaviorTree sets its GameObject and calls OnAwake once; each tick that
    /// reaches it calls OnStart, then OnUpdate.
    /// </summary>
    public abstract class Task
    {
        public GameObject gameObject { get; internal set; }

        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }
    }

    public abstract class Action : Task
    {
    }

    public abstract class Conditional : Task
    {
    }
}
