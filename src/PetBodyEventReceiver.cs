using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On a 2D pet's parent: hears which of the pet's body parts was clicked.
/// </summary>
public class PetBodyEventReceiver : MonoBehaviour
{
    public GameObject LastClickedPart;

    public void OnBodyPartClicked(PointerEventData data, GameObject bodyPart)
    {
        LastClickedPart = bodyPart;
        Debug.Log("clicked the pet's " + bodyPart.name);
    }
}
