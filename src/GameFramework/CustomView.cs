using System;
using System.Reflection;
using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// The MonoBehaviour at the root of a UI prefab. It makes one object of the view-script class
    /// that <see cref="script"/> names, calls the script's Awake/OnEnable/Start(CustomView) when
    /// Unity calls its own, and while enabled lets each public Method(CustomView, IMessage) of the
    /// script handle the Facade message of the same name.
    /// </summary>
    public class CustomView : MonoBehaviour
    {
        /// <summary>Full class name of the view script, set in the prefab.</summary>
        public string script;

        private object viewScript;
        private readonly Observer observer = new Observer();

        private void Awake()
        {
            Type type = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = string.IsNullOrEmpty(script) ? null : assembly.GetType(script);
                if (type != null)
                {
                    break;
                }
            }
            if (type == null)
            {
                Debug.LogError("CustomView: no view script " + script);
                return;
            }

            viewScript = Activator.CreateInstance(type);
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.ReturnType == typeof(void) && parameters.Length == 2
                    && parameters[0].ParameterType == typeof(CustomView) && parameters[1].ParameterType == typeof(IMessage))
                {
                    var handler = (Action<CustomView, IMessage>)method.CreateDelegate(typeof(Action<CustomView, IMessage>), viewScript);
                    observer.AddMethod(method.Name, (object message) => handler(this, (IMessage)message));
                }
            }
            CallScript("Awake");
        }

        private void OnEnable()
        {
            observer.RegisterMessage();
            CallScript("OnEnable");
        }

        private void Start()
        {
            CallScript("Start");
        }

        private void OnDisable()
        {
            observer.RemoveMessage();
        }

        private void CallScript(string methodName)
        {
            MethodInfo method = viewScript == null ? null : viewScript.GetType().GetMethod(methodName,
                BindingFlags.Public | BindingFlags.Instance, null, new[] { typeof(CustomView) }, null);
            if (method != null)
            {
                ((Action<CustomView>)method.CreateDelegate(typeof(Action<CustomView>), viewScript))(this);
            }
        }
    }
}
