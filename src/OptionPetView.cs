/*
 * Holds scene references for a pet option panel's title, description and images.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionPetView : MonoBehaviour
{
    [Header("PetOption")]
    public Text Title;
    public Text Description;
    public Image PetImage32;
    public Image PetImage64;
}
