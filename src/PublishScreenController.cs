/*
 * Fills a publish preview from the pet edit form by copying the name, gender, description and
 * image into the preview widgets and a localized "ready to show" line. The camera button asks
 * EditPetAllHelper for a new screenshot.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PublishScreenController : MonoBehaviour
{
    [Header("Get")]
    public InputField refName;

    public GameObject refFemale;
    public InputField petDesc;
    public Image refImg;

    [Header("Set")]
    public Text petNameText;

    public GameObject petGenderF, petGenderM;

    [Header("Preview")]
    public Image PetImage;

    public Text PetDesc;
    public Button CameraButton;
    public EditPetAllViewController EditPetAllHelper;
    public Text readyText;
    // Use this for initialization
    void Start()
    {
        updateInfo();
        CameraButton.onClick.AddListener(takeNewPic);
    }

    public void updateInfo()
    {
        // An empty name is replaced by the localized "Unnamed" text before the ready message is
        // formatted, so the message never shows a blank name.
        petNameText.text = refName.text;
        if (petNameText.text == string.Empty)
        {
            petNameText.text = LocalizationManager.GetTranslation("Unnamed");
        }
        readyText.text = string.Format(LocalizationManager.GetTranslation("Ready to show {0} to the world?"), petNameText.text);
        // The gender icon follows whether the form's female marker object is active, and an
        // inactive marker shows the male icon.
        if (refFemale.activeSelf)
        {
            petGenderF.SetActive(true);
            petGenderM.SetActive(false);
        }
        else
        {
            petGenderF.SetActive(false);
            petGenderM.SetActive(true);
        }
        PetDesc.text = petDesc.text;
        PetImage.sprite = refImg.sprite;
    }

    private void takeNewPic()
    {
        Debug.Log("takenew pic??");
        EditPetAllHelper.TakeNewPetScreenshot();
    }
}
