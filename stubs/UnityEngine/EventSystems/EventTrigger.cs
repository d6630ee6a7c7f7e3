// Stand-in for UnityEngine.EventSystems' EventTrigger (Unity engine, not rebuilt): the component that calls the callbacks
// set in the Inspector for its object's events, here select, deselect (sent by the EventSystem when the selection
// changes) and submit (sent by the input module).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only three of Unity's event types, keeping Unity's numbers; other events fire nothing here.
    /// </summary>
    public enum EventTriggerType { Select = 9, Deselect = 10, Submit = 15 }

    public class EventTrigger : MonoBehaviour, ISelectHandler, IDeselectHandler, ISubmitHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> entries;
        public List<Entry> triggers { get { return entries ?? (entries = new List<Entry>()); } set { entries = value; } }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers)
                if (entry.eventID == id && entry.callback != null) entry.callback.Invoke(eventData);
        }

        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { Execute(EventTriggerType.Submit, eventData); }
    }
}
