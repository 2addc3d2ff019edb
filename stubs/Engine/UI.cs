// Stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent), UnityEngine.UI widgets, UnityEngine.EventSystems.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// Listeners added at run time; Instantiate does not copy them.
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick { get; set; } = new Events.UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// These do nothing in this stub, whereas Unity's EventTrigger runs the entries listed for
        /// each event type.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}
