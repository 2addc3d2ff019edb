// Stand-in for the Unity engine: Transform (hierarchy, Find("a/b"), positions) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        /// The parent's position plus localPosition.
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// Keeps the local values; OnEnable/OnDisable run when this changes whether the object is active.
        public void SetParent(Transform p)
        {
            bool was = gameObject.activeInHierarchy;
            Link(p);
            if (gameObject.InScene && was != gameObject.activeInHierarchy) GameObject.Activate(gameObject, !was);
        }

        internal void Link(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        /// A child by name, or a path "a/b/c" of children (inactive ones too), or null.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal virtual void CopyValues(Transform s)
        {
            localPosition = s.localPosition;
            eulerAngles = s.eulerAngles;
            localScale = s.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        /// The x and y of localPosition (anchors at the parent's centre).
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        internal override void CopyValues(Transform s)
        {
            base.CopyValues(s);
            sizeDelta = ((RectTransform)s).sizeDelta;
        }
    }
}
