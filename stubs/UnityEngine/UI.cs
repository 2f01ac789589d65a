// Stand-in for part of the Unity engine: UI Image, the event system's EventTrigger and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public class EventTrigger : MonoBehaviour
    {
        public class Entry
        {
            public EventTriggerType eventID;
            public Events.UnityEvent<BaseEventData> callback = new Events.UnityEvent<BaseEventData>();
        }

        public List<Entry> triggers = new List<Entry>();

        /// <summary>Called by the event system when the pointer enters; runs the PointerEnter entries.</summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == EventTriggerType.PointerEnter) entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}
