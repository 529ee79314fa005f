/*
 * A PetView variant used in pet pickers, either to pick one pet or to toggle several. SetMode
 * attaches the matching click handler: single mode reports the pet to IClickPetInfo components on
 * the root, and multiple mode flips IsSelected. A static counter shared by all instances tracks
 * how many are selected. SetPet adds one for each pet shown as selected and each toggle adds or
 * removes one, so resetTotalSelected must run before a new list is filled.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class SelectPetView : PetView
{
    public enum SelectMode : int {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    public GameObject SelectedImage;
    [HideInInspector] public bool IsSelected;

    /// <summary>
    /// Static, so one count spans every SelectPetView at once.
    /// </summary>
    static int totalSelected;

    public GameObject Warning;

    public void resetTotalSelected() {
        totalSelected = 0;
    }

    public Button ButtonSelectPet;

    public void SetMode(SelectMode mode) {
        if (mode == SelectMode.Single) {
            ButtonSelectPet.onClick.AddListener(SelectOnePet);
        } else if (mode == SelectMode.Multiple) {
            ButtonSelectPet.onClick.AddListener(ToggleSelectedPet);
        }
    }

    public void SelectOnePet() {
        ButtonSelectPet.interactable = false;
        IClickPetInfo[] comps = transform.root.GetComponents<IClickPetInfo>();
        foreach (IClickPetInfo each in comps) {
            each.OnClickPet(CachedPet);
        }
    }

    public void SetNormalPet(PetInfo _pet) {
        SetPet(_pet, false);
    }

    public void SetPet(PetInfo _pet, bool _isSelected) {
        if (_pet == null) { 
            return;
        }
        CachedPet = _pet;
        IsSelected = _isSelected;
        ImagePet.enabled = true;
        // The sprite is replaced only when the pet has a "stillpreview" entry; otherwise the image
        // keeps its current sprite.
        if (CachedPet.Sprite2Render.ContainsKey("stillpreview")) {
            ImagePet.sprite = CachedPet.DefaultImage;
        }
        NamePet.text = name = CachedPet.Name;
        (CachedPet.GenderIsMale ? IconMale : IconFamale).SetActive(true);
        SelectedImage.SetActive(IsSelected);

        if (IsSelected) {
            totalSelected++;
            ImagePet.color = selectedColor;
        } else {
            ImagePet.color = deselectedColor;
        }
        Debug.Log("SETPET totalselected is " + totalSelected);
    }

    Color selectedColor = new Color(1f,1f,1f,0.6078432f);
    Color deselectedColor = new Color(1f, 1f, 1f, 1f);

    private void ToggleSelectedPet() {
        IsSelected = !IsSelected;
        SelectedImage.SetActive(IsSelected);
        if (IsSelected) {
            totalSelected++;
            ImagePet.color = selectedColor;
        } else {
            totalSelected--;
            ImagePet.color = deselectedColor;
        }
        Debug.Log("TOGGLEPET totalselected is " + totalSelected);
        // Example: toggling a seventh pet on raises the count to 7 and shows Warning; turning one
        // off brings it back to 6 and hides it.
        if(totalSelected > 6) {
            Warning.SetActive(true);
        } else {
            Warning.SetActive(false);
        }
    }
}
