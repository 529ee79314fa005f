/*
 * Fills a list with preview cards of published offline pets, oldest first. Each card is a clone of
 * a template object placed under the same parent, and its name, gender icon, still preview sprite,
 * ID, creation date and owner label are filled in.
 */
using UnityEngine.UI;
using System.Linq;
using UnityEngine;
using System;
public class NewPetzViewer : MonoBehaviour {

    public GameObject PreviewPrefab;

    // Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    private void SpawnPreviewPetz(int spawnCount)
    {
        var AllNewPetz = OfflineSaveMgr.Instance.AllOfflinePet.Where(x => x.isPublished == true).ToList();

        AllNewPetz.Sort((x, y) => x.CreationDate.CompareTo(y.CreationDate));

        // spawnCount must not exceed the number of published pets, since AllNewPetz is indexed
        // directly.
        for (int i = 0; i < spawnCount; i++)
        {
            var newobj = Instantiate(PreviewPrefab, PreviewPrefab.transform.parent);
            // Activated explicitly so the clone is visible whatever the template's active state.
            newobj.SetActive(true);

            var curatedPet = AllNewPetz[i];

            newobj.name = curatedPet.Name;

            var nameText = newobj.transform.Find("PetHolder/NameGenderHolder/NameText").GetComponent<Text>();
            nameText.text = newobj.name;

            var maleIcon = newobj.transform.Find("PetHolder/NameGenderHolder/GenderIco/GenderMale").gameObject;
            var femaleIcon = newobj.transform.Find("PetHolder/NameGenderHolder/GenderIco/GenderFemale").gameObject;

            // Exactly one gender icon is left visible.
            if (curatedPet.GenderIsMale)
            {
                maleIcon.SetActive(true);
                femaleIcon.SetActive(false);
            }
            else
            {
                maleIcon.SetActive(false);
                femaleIcon.SetActive(true);
            }

            var thumbnailImage = newobj.transform.Find("PetHolder/Image/PetPreview").GetComponent<Image>();
            // Each pet's sprite dictionary needs a "stillpreview" entry.
            thumbnailImage.sprite = curatedPet.AllSprite2Render["stillpreview"];

            var idText = newobj.transform.Find("PetHolder/PetzID").GetComponent<Text>();
            // IDs follow sorted order from 500: the oldest pet gets 500, the next 501.
            idText.text = "Petz ID#" + (500 + i);

            var pixedTime = newobj.transform.Find("InfoArea/PixedText").GetComponent<Text>();
            pixedTime.text = "Pixed on " + curatedPet.CreationDate.ToShortDateString();

            var ownerText = newobj.transform.Find("InfoArea/OwnerText").GetComponent<Text>();
            ownerText.text = "pixelfan";
        }
    }

}
