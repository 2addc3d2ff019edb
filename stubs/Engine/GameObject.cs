// Stand-in for the Unity engine: GameObject (components, activation, the scene's objects).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal readonly bool asset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components) : this(name, false, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var t in components) AddComponent(t);
        }

        /// An object of the scene, or (asset) one of a loaded prefab: not in the scene, no messages.
        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            this.asset = asset;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!asset) Host.scene.Add(this);
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !asset && !destroyed;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (InScene && was != activeInHierarchy) Activate(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// Awake, then OnEnable, at once when the object is active in the scene. A Transform type gives the object's transform.
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(transform) ? transform : null;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m && InScene && activeInHierarchy) m.Wake();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in components)
                if (c is T t) r.Add(t);
            return r.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var r = new List<T>();
            Collect(this, includeInactive, r);
            return r.ToArray();
        }

        static void Collect<T>(GameObject g, bool all, List<T> r)
        {
            if (!all && !g.activeInHierarchy) return;
            r.AddRange(g.GetComponents<T>());
            foreach (var t in g.transform.children) Collect(t.gameObject, all, r);
        }

        /// An active object of the scene with this name, or null.
        public static GameObject Find(string name) => Host.scene.Find(g => g.name == name && g.activeInHierarchy);

        /// OnEnable (Awake first if never awoken) or OnDisable down the hierarchy, parents first.
        internal static void Activate(GameObject g, bool on)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour m && !m.destroyed && g.activeInHierarchy == on)
                {
                    if (on) m.Wake();
                    else m.Finish(true, false);
                }
            foreach (var t in g.transform.children.ToArray())
                if (t.gameObject.active) Activate(t.gameObject, on);
        }

        /// Destroys g and its children (OnDisable/OnDestroy) and takes them out of the scene.
        internal static void Kill(GameObject g)
        {
            bool act = g.activeInHierarchy;
            foreach (var c in g.components.ToArray())
            {
                if (c is MonoBehaviour m && !m.destroyed) m.Finish(act);
                c.destroyed = true;
            }
            foreach (var t in g.transform.children.ToArray()) Kill(t.gameObject);
            g.destroyed = true;
            Host.scene.Remove(g);
        }
    }
}
