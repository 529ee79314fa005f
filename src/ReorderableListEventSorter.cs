/*
 * Turns a short, still press on a pet preview into a "picked up" state for a reorderable list.
 * When the pointer is held longer than 0.06 seconds without moving more than 8 pixels, it raycasts
 * the UI once and enlarges the first "PetPreview" hit. It also disables that preview's button and
 * flags its list element as dragging a pet. Releasing the pointer shrinks the pet back, re-enables
 * the button and clears the per-press flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReorderableListEventSorter : MonoBehaviour
{
    private float timerStart;
    private float timeCurrent;
    private bool sentEvent;
    private bool didDrag;
    private Vector3 origPos;
    private GameObject petSelected;

    void Update()
    {
        // Time.fixedTime advances in physics steps, so the 0.06 second hold is measured at that
        // step.
        timeCurrent = Time.fixedTime;

        if (Input.GetMouseButtonDown(0))
        {
            timerStart = timeCurrent;
            origPos = Input.mousePosition;
        }

        if (Input.GetMouseButton(0))
        {
            // Once the pointer moves more than 8 pixels in screen space, didDrag stays set for the
            // rest of the press, and that press can no longer pick up a pet.
            if (Vector3.Distance(Input.mousePosition, origPos) > 8)
            {
                didDrag = true;
            }
        }

        if (Input.GetMouseButton(0) && timeCurrent - timerStart > 0.06f && !sentEvent && !didDrag)
        {
            // Setting sentEvent makes the raycast run at most once per press.
            sentEvent = true;

            UnityEngine.EventSystems.PointerEventData eventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            eventData.position = Input.mousePosition;
            var raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventData, raycastResults);
            if (raycastResults.Count > 0)
            {
                foreach (var result in raycastResults)
                {
                    // Only the first PetPreview is taken, because petSelected is no longer null
                    // after it.
                    if (result.gameObject.name == "PetPreview" && petSelected == null)
                    {
                        petSelected = result.gameObject;
                        iTween.ScaleTo(petSelected, new Vector3(1.2f, 1.2f, 1.2f), 0.15f);
                        petSelected.GetComponent<UnityEngine.UI.Button>().interactable = false;
                        UnityEngine.UI.Extensions.ReorderableListElement _listElement = result.gameObject.transform.parent.GetComponent<UnityEngine.UI.Extensions.ReorderableListElement>();
                        if (_listElement != null)
                        {
                            _listElement.draggingPet = true;
                        }
                    }
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (petSelected != null)
            {
                // The pet shrinks back more slowly (0.35s) than it grew (0.15s).
                iTween.ScaleTo(petSelected, new Vector3(1f, 1f, 1f), 0.35f);
                petSelected.GetComponent<UnityEngine.UI.Button>().interactable = true;
                petSelected = null;
            }
            sentEvent = false;
            didDrag = false;
        }
    }
}
