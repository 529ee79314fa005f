/*
 * Opens the clothing pop-up and puts the chosen item on the pet's clothing slots. The pop-up
 * callback receives a clothing type and an item name, and "nochange" as the type leaves the pet as
 * it is. Otherwise dressPet loads the sprites under that type's Resources folder and sets the one
 * named after the item on each cached Clothing-tagged object whose name equals the type.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ClothesClosetViewController : ViewController
{
    GameObject[] allClothingAreas;

    /***********************Satisfying Unity UI Window Lifecycle ********************/
    void Start()
    {
        // Caches only the objects that are active and tagged "Clothing" when Start runs.
        allClothingAreas = GameObject.FindGameObjectsWithTag("Clothing");
    }

    public void openClothesCloset()
    {
        Action<string, string> callback = (clothingType, clothingItem) =>
        {
            if (clothingType == "nochange")
            {
                return;
            }
            this.dressPet(clothingType, clothingItem);
        };
        LoadPopUpScene(eScene.PetClothing_Popup, callback);

    }
    void dressPet(string clothingType, string clothingItem)
    {
        Debug.Log("initial dress pet");
        List<Image> sameAreas = new List<Image>();
        string spritePath = "Sprites/samplepetz/clothing/" + clothingType;
        Sprite[] petSprite = Resources.LoadAll<Sprite>(spritePath);

        for (int i = 0; i < allClothingAreas.Length; i++)
        {
            if (allClothingAreas[i].name == clothingType)
            {
                sameAreas.Add(allClothingAreas[i].GetComponent<Image>());
            }
        }
        string spriteName = clothingItem;
        // Single throws unless exactly one loaded sprite has the item's name.
        Sprite spr = petSprite.Single(s => s.name == spriteName);
        Debug.Log("spritePath is " + spritePath + ", spriteName is " + spriteName);
        for (int i = 0; i < sameAreas.Count; i++)
        {
            sameAreas[i].sprite = spr;
            // White removes any tint so the sprite shows in its own colours.
            sameAreas[i].color = Color.white;
        }
    }





    //// Update is called once per frame
    void Update()
    {

    }

}
