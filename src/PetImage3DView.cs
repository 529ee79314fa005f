/*
 * Renders one pet's saved look on a UI hierarchy. SetPet(int) fetches the pet through DBPetMgr,
 * rebuilds its sprites and passes it to SetPet(PetInfo). That method applies saved rect transforms
 * to each holder, swaps in sprites by object name, dresses the pet from its clothing string, and
 * only then activates the object. Clothing slots are looked up at call time instead of being
 * cached.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PetImage3DView : MonoBehaviour{

    // This class loads pet data (PetInfo)
    // It then populates the Transforms and Sprites in the image (depending on the Layer structure)
    
    [Header("Holder")]
    public RectTransform EyeballRHolder;
    public RectTransform EyeballLHolder;
    public RectTransform eyeL;
    public RectTransform eyeR;
    public RectTransform EarRHolder;
    public RectTransform EarLHolder;
    public RectTransform HeadHolder;
    public RectTransform FaceHolder;
    public RectTransform MouthHolder;
    public RectTransform BodyHolder;
    public RectTransform LegRHolder;
    public RectTransform LegLHolder;
    public RectTransform ArmRHolder;
    public RectTransform ArmLHolder;
    public RectTransform TailHolder;

    public Text Displayname;


    public void SetPet(int petId)
    {
        // The pet arrives in a callback, so the view is filled when DBPetMgr answers, not when
        // this method returns.
        DBPetMgr.Instance.GetOnePet(petId, (pet) =>
        {
            pet.RebuildAndCreateAllSprite2Render();
            SetPet(pet);

        },false);
    }
    public void SetPet(PetInfo petInfo)
    {
        Displayname.text = petInfo.Name;
        // Each holder is looked up by its field name; a missing key makes the dictionary indexer
        // throw before later holders or sprites are set.
        RectTransformCache.SetRectTransform(EyeballRHolder, petInfo.BodyPart2Save["EyeballRHolder"]);
        RectTransformCache.SetRectTransform(EyeballLHolder, petInfo.BodyPart2Save["EyeballLHolder"]);
        RectTransformCache.SetRectTransform(EarRHolder, petInfo.BodyPart2Save["EarRHolder"]);
        RectTransformCache.SetRectTransform(EarLHolder, petInfo.BodyPart2Save["EarLHolder"]);
        RectTransformCache.SetRectTransform(HeadHolder, petInfo.BodyPart2Save["HeadHolder"]);
        RectTransformCache.SetRectTransform(FaceHolder, petInfo.BodyPart2Save["FaceHolder"]);
        RectTransformCache.SetRectTransform(MouthHolder, petInfo.BodyPart2Save["MouthHolder"]);
        RectTransformCache.SetRectTransform(BodyHolder, petInfo.BodyPart2Save["BodyHolder"]);
        RectTransformCache.SetRectTransform(LegRHolder, petInfo.BodyPart2Save["LegRHolder"]);
        RectTransformCache.SetRectTransform(LegLHolder, petInfo.BodyPart2Save["LegLHolder"]);
        RectTransformCache.SetRectTransform(ArmRHolder, petInfo.BodyPart2Save["ArmRHolder"]);
        RectTransformCache.SetRectTransform(ArmLHolder, petInfo.BodyPart2Save["ArmLHolder"]);
        RectTransformCache.SetRectTransform(TailHolder, petInfo.BodyPart2Save["TailHolder"]);
        

        // The GameObject is renamed to the pet's name, the same text as the label.
        this.name = petInfo.Name;
        
        // iterate through all image that can be displayed and setting each of them based upon the data we had
        Image[] images = this.gameObject.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++)
        {
            var name = images[i].gameObject.name;
            if (petInfo.Sprite2Render.ContainsKey (name))
            {
                images[i].sprite = petInfo.Sprite2Render[name];
            }
        }

        // Clothing code STARTS here
        if (petInfo.WearingClothesAsString != null && petInfo.WearingClothesAsString != string.Empty)
        {
            loadClothing(petInfo.WearingClothesAsString, this.gameObject);
        }
        // Clothing code ENDS here
       
        this.gameObject.SetActive(true);

    }


    /// <summary>
    /// The string holds six dash-separated slots in the order hat, glasses, wing, collar, armor,
    /// weapon, and only the collar slot is applied. Example: "hat1---collar2--" splits into hat1,
    /// two empties, collar2 and two empties, so dressPet gets "collarz" and "collar2". Fewer than
    /// five dashes makes a later index read throw.
    /// </summary>
    private void loadClothing(string wearingClothes, GameObject pet2dress)
    {
        if (wearingClothes == null || wearingClothes == string.Empty)
        {
            wearingClothes = "-----";
            return;
        }
        

        string[] clothes = wearingClothes.Split(new char[] { '-' });

        string hat = clothes[0];
        string glasses = clothes[1];
        string wing = clothes[2];
        string collarz = clothes[3];
        string armor = clothes[4];
        string weapon = clothes[5];
        if (collarz != null && collarz != string.Empty)
        {
            Debug.Log("collarz saved " + collarz);
            dressPet("collarz", collarz, pet2dress);
        }
    }

    private void dressPet(string clothingType, string clothingItem, GameObject pet2dress)
    {
        // Collects the pet's descendants from GetChildsRecursively and keeps only those tagged
        // Clothing.
        List<Transform> allAreas = pet2dress.transform.GetChildsRecursively().ToList();
        allAreas.RemoveAll(each => !each.CompareTag("Clothing"));
        
        List<Image> sameAreas = new List<Image>();
        string spritePath = "Sprites/samplepetz/clothing/" + clothingType;
        Sprite[] petSprite = Resources.LoadAll<Sprite>(spritePath);

        for (int i = 0; i < allAreas.Count; i++)
        {
            if (allAreas[i].gameObject.name == clothingType)
            {
                sameAreas.Add(allAreas[i].gameObject.GetComponent<Image>());
            }
        }
        string spriteName = clothingItem;
        Sprite spr = null;
        // An empty load means the type's folder has no sprites, and the pet is left as it is.
        // Otherwise Single throws unless exactly one sprite has the item's name.
        if (petSprite.Length > 0) {
            spr = petSprite.Single(s => s.name == spriteName);
        }
        else {
            //failed to load from resource
            return;
        }
            Debug.Log("spritePath is " + spritePath + ", spriteName is " + spriteName);
        for (int i = 0; i < sameAreas.Count; i++)
        {
            if (spr != null)
            {
                sameAreas[i].sprite = spr;
                sameAreas[i].color = Color.white;
            }
        }
    }

}
