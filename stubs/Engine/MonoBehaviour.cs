// Stand-in for the Unity engine: MonoBehaviour (messages found by reflection, enabled, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool isEnabled = true, awoken, started;

        /// OnEnable/OnDisable on change, while the object is active in the scene.
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && !destroyed && gameObject.InScene && gameObject.activeInHierarchy) Send(value ? "OnEnable" : "OnDisable");
            }
        }

        /// Runs the routine to its first yield now, then one step a frame; a yielded IEnumerator runs as a sub-routine.
        public void StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.InScene || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return;
            }
            var r = new Host.Routine { owner = this };
            r.stack.Push(routine);
            if (Host.Step(r)) Host.routines.Add(r);
        }

        public void StopAllCoroutines() => Host.routines.RemoveAll(r => r.owner == this);

        internal bool Live => awoken && isEnabled && !destroyed && gameObject.InScene && gameObject.activeInHierarchy;

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (isEnabled && !destroyed && gameObject.activeInHierarchy) Send("OnEnable");
        }

        internal void Finish(bool active, bool destroy = true)
        {
            if (awoken && isEnabled && active) Send("OnDisable");
            StopAllCoroutines();
            if (destroy && awoken) Send("OnDestroy");
        }

        /// Calls the parameterless method of that name declared on the class or a base class (any access).
        internal void Send(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (Type t = GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
