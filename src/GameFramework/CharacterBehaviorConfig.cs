using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// One behaviour tree for a character of type T, with the tree variables to set by name.
    /// </summary>
    public class CharacterBehaviorConfig<T>
    {
        protected ExternalBehaviorTree behaviorTreeConfig;
        protected string name;
        protected Dictionary<string, object> behaviorVariablesMap;

        /// <summary>
        /// Puts a BehaviorTree running this tree on the object, every entry of the map set as a tree
        /// variable.
        /// </summary>
        public void AddBehaviorTree(GameObject go)
        {
            BehaviorTree tree = go.AddComponent<BehaviorTree>();
            tree.ExternalBehavior = behaviorTreeConfig;
            foreach (KeyValuePair<string, object> pair in behaviorVariablesMap)
            {
                tree.SetVariableValue(pair.Key, pair.Value);
            }
        }
    }
}
