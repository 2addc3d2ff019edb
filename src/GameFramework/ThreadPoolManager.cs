/*
 * Runs callbacks on Unity's main thread for code on other threads. QueueOnU3DThread adds a state
 * and callback pair under a lock on the queue. Each Update takes everything queued so far and
 * invokes the callbacks in queue order, each with its own state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// Hands work from other threads to the main thread: each queued callback runs in the next
    /// Update.
    /// </summary>
    public class ThreadPoolManager : Singleton<ThreadPoolManager>
    {
        private readonly Queue<KeyValuePair<object, Action<object>>> queue = new Queue<KeyValuePair<object, Action<object>>>();

        public void QueueOnU3DThread(object state, Action<object> callback)
        {
            lock (queue)
            {
                queue.Enqueue(new KeyValuePair<object, Action<object>>(state, callback));
            }
        }

        private void Update()
        {
            KeyValuePair<object, Action<object>>[] items;
            // The queue is copied and emptied while locked, and the callbacks run after the lock
            // is released. A callback that queues more work therefore lands in the emptied queue
            // and runs in the next Update, not this one.
            lock (queue)
            {
                items = queue.ToArray();
                queue.Clear();
            }
            foreach (KeyValuePair<object, Action<object>> item in items)
            {
                // If a callback throws, the exception is logged and the rest of the batch still
                // runs.
                try
                {
                    item.Value(item.Key);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }
}
