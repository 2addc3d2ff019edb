/*
 * Remembers its pairs even while unregistered, so a component can register on enable and remove on
 * disable any number of times. The registered flag keeps either call from acting twice in a row.
 */
using System;
using System.Collections.Generic;

namespace GameFramework
{
    /// <summary>
    /// Collects (message name, method) pairs and registers them all with Facade, or removes them
    /// all. Each method gets the IMessage as its argument.
    /// </summary>
    public class Observer
    {
        private readonly List<KeyValuePair<string, Action<object>>> methods = new List<KeyValuePair<string, Action<object>>>();
        private bool registered = false;

        public void AddMethod(string messageName, Action<object> method)
        {
            methods.Add(new KeyValuePair<string, Action<object>>(messageName, method));
            // A pair added after RegisterMessage goes to Facade at once, so it is not missed until
            // the next registration.
            if (registered)
            {
                Facade.Instance.AddMethod(messageName, method);
            }
        }

        public void RegisterMessage()
        {
            if (!registered)
            {
                registered = true;
                foreach (KeyValuePair<string, Action<object>> pair in methods)
                {
                    Facade.Instance.AddMethod(pair.Key, pair.Value);
                }
            }
        }

        public void RemoveMessage()
        {
            if (registered)
            {
                registered = false;
                foreach (KeyValuePair<string, Action<object>> pair in methods)
                {
                    // Removal passes the same delegate instances that were added, which is how
                    // Facade's list finds them.
                    Facade.Instance.RemoveMethod(pair.Key, pair.Value);
                }
            }
        }
    }
}
