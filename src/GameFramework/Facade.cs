using System;
using System.Collections.Generic;
using GameFramework;

/// <summary>
/// The message hub. It is in the global namespace because JoystickController.cs imports only
/// UnityEngine and UnityEngine.EventSystems. A message goes out at once, on the sender's thread,
/// to every method that an Observer registered for its name.
/// </summary>
public class Facade
{
    private static Facade instance;

    private readonly Dictionary<string, List<Action<object>>> methods = new Dictionary<string, List<Action<object>>>();

    public static Facade Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Facade();
            }
            return instance;
        }
    }

    /// <summary>
    /// Walks a copy of the list, so that a handler may register or remove methods.
    /// </summary>
    public void SendMessageCommand(string messageName, object body = null, object type = null)
    {
        Action<object>[] targets;
        lock (methods)
        {
            List<Action<object>> list;
            if (!methods.TryGetValue(messageName, out list))
            {
                return;
            }
            targets = list.ToArray();
        }

        IMessage message = new Message(messageName, body, type);
        foreach (Action<object> method in targets)
        {
            method(message);
        }
    }

    internal void AddMethod(string messageName, Action<object> method)
    {
        lock (methods)
        {
            List<Action<object>> list;
            if (!methods.TryGetValue(messageName, out list))
            {
                list = new List<Action<object>>();
                methods.Add(messageName, list);
            }
            list.Add(method);
        }
    }

    internal void RemoveMethod(string messageName, Action<object> method)
    {
        lock (methods)
        {
            List<Action<object>> list;
            if (methods.TryGetValue(messageName, out list))
            {
                list.Remove(method);
            }
        }
    }
}
