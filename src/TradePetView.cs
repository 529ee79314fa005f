/*
 * A pet slot in a trade list that can also be empty. SetPet either clears every field for a null
 * pet or fills the image, name and gender icons, showing the remove button only in edit mode.
 * Image and remove clicks pass the cached pet and its current owner to every IClickTrade component
 * on the root object.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Running on TradingView
/// </summary>
public class TradePetView : PetView
{
    public Button ButtonRemove;
    public TradePetCollectionView listController;

    void Start() {
        ButtonRemove.onClick.AddListener(RemovePet);
        ButtonPetImage.onClick.AddListener(OnClickPetImage);
    }


    public void SetPet(PetInfo pet, string userId, bool isEditMode) {
        // An empty slot disables the image and hides both gender icons and the remove button.
        if (pet == null) {
            CachedPet = null;
            ImagePet.enabled = false;
            ImagePet.sprite = null;
            NamePet.text = name = string.Empty;
            IconMale.SetActive(false);
            IconFamale.SetActive(false);
            ButtonRemove.gameObject.SetActive(false);
        } else {
            CachedPet = pet;
            ImagePet.enabled = true;
            if (pet.Sprite2Render.ContainsKey("stillpreview")) {
                ImagePet.sprite = pet.DefaultImage;
            }
            NamePet.text = name = pet.Name;
            IconMale.SetActive(pet.GenderIsMale);
            IconFamale.SetActive(!pet.GenderIsMale);
            ButtonRemove.gameObject.SetActive(isEditMode);
        }
    }

    void RemovePet() {
        IClickTrade[] comps = transform.root.GetComponents<IClickTrade>();
        foreach (IClickTrade each in comps) {
            each.OnClickPetRemove(CachedPet, CachedPet.CurrentOwner);
        }
    }

    void OnClickPetImage() {
        IClickTrade[] comps = transform.root.GetComponents<IClickTrade>();
        foreach (IClickTrade each in comps) {
            each.OnClickPet(CachedPet, CachedPet.CurrentOwner);
        }
    }
}
