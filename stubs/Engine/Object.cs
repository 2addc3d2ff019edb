// Stand-in for the Unity engine: UnityEngine.Object (Instantiate, Destroy, FindObjectOfType) and Component.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// Clones the whole GameObject of a GameObject or Component into the scene, under parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // An asset that is not a GameObject is copied with MemberwiseClone, so its
                // reference-typed fields stay shared with the original, whereas Unity copies the
                // serialized data into the new object.
                var copy = (T)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (parent) clone.transform.Link(parent);
            if (clone.activeInHierarchy) GameObject.Activate(clone, true);
            return (T)map[original];
        }

        static GameObject Clone(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name, false, s.transform is RectTransform) { layer = s.layer, active = s.active };
            map[s] = g;
            map[s.transform] = g.transform;
            g.transform.CopyValues(s.transform);
            foreach (var c in s.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g;
                if (n is MonoBehaviour m) m.isEnabled = ((MonoBehaviour)c).isEnabled;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in s.transform.children) Clone(child.gameObject, map).transform.Link(g.transform);
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Copied(f.FieldType))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        /// <summary>
        /// Only value types, strings, engine objects and arrays of these are copied, so a List or a
        /// serializable class field keeps the new instance's default, although Unity copies those
        /// too.
        /// </summary>
        static bool Copied(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsArray && Copied(t.GetElementType()));

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o && map.TryGetValue(o, out var n)) return n;
            if (v is Array a)
            {
                var c = (Array)a.Clone();
                for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
                return c;
            }
            return v;
        }

        /// A GameObject with its children, or one component: OnDisable/OnDestroy run, then it is gone.
        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, whereas Unity delays it until after the
            // current frame's Update.
            if (!obj) return;
            if (obj is GameObject g)
            {
                GameObject.Kill(g);
                g.transform.Link(null);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour m) m.Finish(m.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        public static T FindObjectOfType<T>()
        {
            foreach (var g in Host.scene)
                if (g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (c is T t) return t;
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
