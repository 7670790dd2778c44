// Stand-in for Unity's UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        protected List<Delegate> Calls = new List<Delegate>();

        // For Instantiate, as Unity copies the persistent listeners.
        internal UnityEventBase Copy()
        {
            // Copies every listener, including those added by AddListener, unlike Unity, whose
            // Instantiate carries over only the persistent listeners set in the editor.
            var copy = (UnityEventBase)MemberwiseClone();
            copy.Calls = new List<Delegate>(Calls);
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(Action call) => Calls.Add(call);

        public void Invoke() => Calls.ForEach(call => ((Action)call)());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(Action<T0> call) => Calls.Add(call);

        public void Invoke(T0 arg) => Calls.ForEach(call => ((Action<T0>)call)(arg));
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        BeginDrag,
        Drag,
        EndDrag
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public GameObject pointerDrag;
    }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
        }

        public void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
        public void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            triggers.FindAll(entry => entry.eventID == id).ForEach(entry => entry.callback.Invoke(eventData));
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public bool preserveAspect;

        public Sprite overrideSprite => sprite;
    }
}
