/*
 * A pet tile that shows a pet's image, name and gender icon and reports taps on the image. SetPet
 * stores the pet in CachedPet, which the click handler later passes to every IClickPetInfo
 * component on the root object.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PetView : MonoBehaviour
{
    public Image ImagePet;

    public Text NamePet;

    public GameObject IconMale;

    public GameObject IconFamale;

    public PetInfo CachedPet;

    public Button ButtonPetImage;

    public void SetPet(PetInfo pet)
    {
        CachedPet = pet;
        ImagePet.enabled = true;
        ImagePet.sprite = pet.DefaultImage;
        // The chained assignment also renames this GameObject to the pet's name.
        NamePet.text = name = pet.Name;
        (pet.GenderIsMale ? IconMale : IconFamale).SetActive(true);
    }


    // Start is called before the first frame update
    void Start()
    {
        if (ButtonPetImage != null) {
            ButtonPetImage.onClick.AddListener(OnClickPetButton);
        }
    }

    void OnClickPetButton() {
        if (CachedPet == null) { return; }
        ButtonPetImage.interactable = false;
        IClickPetInfo[] comps = transform.root.GetComponents<IClickPetInfo>();
        foreach (IClickPetInfo each in comps) {
            each.OnClickPet(CachedPet);
        }
    }
}
