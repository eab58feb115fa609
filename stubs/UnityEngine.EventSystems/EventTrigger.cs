// Stand-in for the engine's event trigger (UnityEngine.EventSystems): calls the entries whose
// event type matches the pointer event that reaches its object.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only five pointer types exist here; the engine's enum also has drag, drop, scroll, select,
    /// submit and other UI event types.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> entries = new List<Entry>();

        public List<Entry> triggers { get { return entries; } }

        private void Fire(EventTriggerType type, BaseEventData data)
        {
            foreach (Entry e in entries.ToArray()) if (e.eventID == type) e.callback.Invoke(data);
        }

        public void OnPointerEnter(PointerEventData eventData) { Fire(EventTriggerType.PointerEnter, eventData); }

        public void OnPointerExit(PointerEventData eventData) { Fire(EventTriggerType.PointerExit, eventData); }

        public void OnPointerDown(PointerEventData eventData) { Fire(EventTriggerType.PointerDown, eventData); }

        public void OnPointerUp(PointerEventData eventData) { Fire(EventTriggerType.PointerUp, eventData); }

        public void OnPointerClick(PointerEventData eventData) { Fire(EventTriggerType.PointerClick, eventData); }
    }
}
