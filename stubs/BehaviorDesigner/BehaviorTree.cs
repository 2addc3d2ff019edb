// Stand-in for the Behavior Designer plug-in: the BehaviorTree component, running an ExternalBehaviorTree on its GameObject.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class BehaviorTree : MonoBehaviour
    {
        /// A variable set by name that no task field has typed.
        class SharedObject : SharedVariable<object>
        {
        }

        readonly Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();
        readonly List<Task> tasks = new List<Task>();
        ExternalBehaviorTree externalBehavior;

        /// <summary>
        /// Setting it makes the tree's tasks in order and binds their fields.
        /// </summary>
        public ExternalBehaviorTree ExternalBehavior
        {
            get { return externalBehavior; }
            set
            {
                externalBehavior = value;
                tasks.Clear();
                foreach (string entry in value.tasks)
                {
                    tasks.Add(CreateTask(entry));
                }
            }
        }

        Task CreateTask(string entry)
        {
            string[] parts = entry.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Type type = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type ??= assembly.GetType(parts[0]);
            }
            Task task = (Task)Activator.CreateInstance(type);
            Dictionary<string, string> binds = new Dictionary<string, string>();
            for (int i = 1; i < parts.Length; i++)
            {
                int at = parts[i].IndexOfAny(new[] { ':', '=' });
                string field = parts[i].Substring(0, at), value = parts[i].Substring(at + 1);
                if (parts[i][at] == ':')
                {
                    binds[field] = value;
                }
                else
                {
                    FieldInfo f = type.GetField(field);
                    f.SetValue(task, Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
                }
            }
            // Shared fields bind to the variable of their own name unless the entry names one.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                binds.TryGetValue(f.Name, out string name);
                Type element = f.FieldType.GetElementType();
                if (f.FieldType.IsArray && typeof(SharedVariable).IsAssignableFrom(element))
                {
                    string[] names = name == null ? new string[0] : name.Split('|');
                    Array array = Array.CreateInstance(element, names.Length);
                    for (int i = 0; i < names.Length; i++)
                    {
                        array.SetValue(Variable(names[i], element), i);
                    }
                    f.SetValue(task, array);
                }
                else if (typeof(SharedVariable).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(task, Variable(name ?? f.Name, f.FieldType));
                }
            }
            task.gameObject = gameObject;
            task.OnAwake();
            return task;
        }

        /// <summary>
        /// The tree variable of that name, made by its first field; a field of another type gets
        /// one of its own.
        /// </summary>
        SharedVariable Variable(string name, Type type)
        {
            if (variables.TryGetValue(name, out SharedVariable variable))
            {
                return variable.GetType() == type ? variable : (SharedVariable)Activator.CreateInstance(type);
            }
            return variables[name] = (SharedVariable)Activator.CreateInstance(type);
        }

        public SharedVariable GetVariable(string name)
        {
            variables.TryGetValue(name, out SharedVariable variable);
            return variable;
        }

        public void SetVariableValue(string name, object value)
        {
            if (!variables.ContainsKey(name))
            {
                variables[name] = new SharedObject();
            }
            variables[name].SetValue(value);
        }

        /// <summary>
        /// Runs the tasks once, in order, as a sequence: a Failure ends the tick.
        /// </summary>
        public void Tick()
        {
            foreach (Task task in tasks)
            {
                task.OnStart();
                if (task.OnUpdate() == TaskStatus.Failure)
                {
                    return;
                }
            }
        }
    }
}
