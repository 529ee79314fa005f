// Stand-in for the engine's event system (UnityEngine.EventSystems): EventTrigger entries and pointer event data.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6 }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        public static EventSystem current
        {
            // Reading current when none is set creates one in this stub, while Unity gives null
            // when no EventSystem is active.
            get { return fallback ?? (fallback = new EventSystem()); }
            set { fallback = value; }
        }

        /// <summary>What lies under the pointer: the object the host points at, then its parents.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // eventData.position is ignored. The results are the pointer target and its parents,
            // not a raycast at that position through the scene's raycasters as in Unity.
            raycastResults.Clear();
            for (var t = Pointer.Target == null ? null : Pointer.Target.transform; t != null; t = t.parent)
                raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get { return m_Delegates; } set { m_Delegates = value; } }
    }
}
