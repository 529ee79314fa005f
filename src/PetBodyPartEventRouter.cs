/*
 * Turns short taps on one pet body part into calls on the pet's PetBodyEventReceiver. Awake adds
 * PointerDown and PointerUp entries to this object's EventTrigger, so an EventTrigger here and the
 * receiver on PetParent must exist when Awake runs.
 */
using UnityEngine;
using UnityEngine.EventSystems; 

public class PetBodyPartEventRouter : MonoBehaviour {

    public GameObject PetParent;
    PetBodyEventReceiver eventReceiver;

    EventTrigger eventTrigger;
    float lastClickTime = 0F;
    void Awake()
    {
        eventTrigger = gameObject.GetComponent<EventTrigger>();
        eventReceiver = PetParent.GetComponent<PetBodyEventReceiver>();

        EventTrigger.Entry entry0 = new EventTrigger.Entry();
        entry0.eventID = EventTriggerType.PointerDown;
        entry0.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
        eventTrigger.triggers.Add(entry0);

        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        entry1.eventID = EventTriggerType.PointerUp;
        entry1.callback.AddListener((data) => { OnPointerUp((PointerEventData)data); });
        eventTrigger.triggers.Add(entry1);
    }

    public void OnPointerDown(PointerEventData data)
    {
        lastClickTime = Time.time;
    }

    public void OnPointerUp(PointerEventData data)
    {
        // short click?
        if (Time.time - lastClickTime < 0.2F)
        {
            eventReceiver.OnBodyPartClicked(data, this.gameObject);
        }
    }
}
