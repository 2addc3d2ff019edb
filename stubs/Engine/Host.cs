// Stand-in for the Unity engine: the player loop (Host), Time, Application, QualitySettings, Screen, Debug, Random.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// The host's part (what the Unity player does): runs frames on the calling thread and resets the scene.
    public static class Host
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();

        internal class Routine
        {
            internal MonoBehaviour owner;
            internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            internal int frame;
        }

        /// Per frame: pending Starts, Update of every enabled MonoBehaviour on active objects,
        /// coroutines one step; then sleeps Time.deltaTime of real time.
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Time.frameCount++;
                Time.time += Time.deltaTime;
                var behaviours = new List<MonoBehaviour>();
                foreach (var g in scene.ToArray())
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour m) behaviours.Add(m);
                foreach (var m in behaviours)
                    if (m.Live && !m.started)
                    {
                        m.started = true;
                        m.Send("Start");
                    }
                foreach (var m in behaviours)
                    if (m.Live && m.started) m.Send("Update");
                foreach (var r in routines.ToArray())
                    if (r.frame != Time.frameCount && routines.Contains(r) && !Step(r)) routines.Remove(r);
                Thread.Sleep(TimeSpan.FromSeconds(Time.deltaTime));
            }
        }

        /// Runs the routine to its next yield; false when it has ended (or thrown, which is logged).
        internal static bool Step(Routine r)
        {
            r.frame = Time.frameCount;
            try
            {
                while (r.stack.Count > 0)
                {
                    var e = r.stack.Peek();
                    if (!e.MoveNext()) r.stack.Pop();
                    else if (e.Current is IEnumerator sub) r.stack.Push(sub);
                    else return true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return false;
        }

        /// Destroys every scene object (OnDisable/OnDestroy only) and resets Time and Application.targetFrameRate.
        public static void ResetScene()
        {
            foreach (var g in scene.ToArray())
                if (g && g.transform.parent == null) Object.Destroy(g);
            foreach (var g in scene) g.destroyed = true;
            scene.Clear();
            routines.Clear();
            Time.frameCount = 0;
            Time.time = 0;
            Application.targetFrameRate = -1;
        }
    }

    public static class Time
    {
        /// 1 / Application.targetFrameRate, 30 frames a second while it is unset.
        public static float deltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public class QualitySettings : Object
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    /// One line each to standard output (Console.Out as it is at each call); callable from any thread.
    public static class Debug
    {
        static readonly object gate = new object();

        public static void Log(object message) => Write(message);
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);

        static void Write(object message)
        {
            lock (gate) Console.Out.WriteLine(message);
        }
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : System.Random.Shared.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + System.Random.Shared.NextSingle() * (maxInclusive - minInclusive);
    }
}
