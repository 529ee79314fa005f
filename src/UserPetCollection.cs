/*
 * Holds a user's pet collection as read from JSON: a map from pet id string to box id, and the
 * list of pet boxes. ConvertData must run first. It builds the integer PetIdList map that
 * VerifyPetBoxList relies on. VerifyPetBoxList then drops pets from boxes they don't belong to and
 * places unplaced pets at the front of their box. Last, it caps the first box's list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
using Newtonsoft.Json;


public class UserPetCollection
{
    [JsonProperty(PropertyName = "petIdList")]
    // Json 으로 받는 데이터.
    public Dictionary<string, long> PetIdDict = new Dictionary<string, long>();


    // 원래 DB를 참조할 때 쓰이는 데이터.
    // PetID -> BoxId로 연결된다.
    public Dictionary<int, int> PetIdList = new Dictionary<int, int>();

    [JsonProperty(PropertyName = "petBox")]
    public List<PetBox> ThePetBox;

    /// <summary>
    /// Makes the conversion run once; later calls do not parse PetIdDict again.
    /// </summary>
    private bool isConverted = false;

    public List<int> ConvertData()
    {
        // If no additional conversion is required, return the cached list.
        if (this.isConverted)
        {
            // Later calls return the list DBPetMgr keeps for the user's own id, not one rebuilt
            // from this object.
            return DBPetMgr.Instance.PetList[DBUserMgr.Instance.SelfUserId];
        }

        this.isConverted = true;

        List<int> returnPetIdList = new List<int>(this.PetIdDict.Count);
        foreach (KeyValuePair<string, long> kvp in this.PetIdDict)
        {
            // Keys must be decimal integers; int.Parse throws on any other text. The long box id
            // is narrowed to int.
            int petId = int.Parse(kvp.Key);
            int boxId = (int)kvp.Value;

            returnPetIdList.Add(petId);
            // Add throws if the id is already in PetIdList.
            this.PetIdList.Add(petId, boxId);
        }

        return returnPetIdList;
    }

    /// <summary>
    /// Requires ConvertData to have filled PetIdList, and requires ThePetBox to hold at least two
    /// boxes, since boxes 0 and 1 are used at the end.
    /// </summary>
    public void VerifyPetBoxList()
    {
        for (int boxIdx = 0; boxIdx < ThePetBox.Count; ++boxIdx)
        {
            List<int> petIdList = ThePetBox[boxIdx].PetIdList;
            // Removes ids the user does not own or whose recorded box is not this box's index. Ids
            // that are kept are removed from PetIdDict, so the pets left in the dictionary are
            // those not yet in their correct box.
            petIdList.RemoveAll(
                delegate(int petId) 
                {
                    if (!PetIdList.ContainsKey(petId))
                        return true;

                    if (PetIdList[petId] != boxIdx)
                        return true;

                    PetIdDict.Remove(petId.ToString());
                    return false;
                }
                );
        }

        // Insert the remaining pets into their box; skip those whose petBoxId is not set (-1).
        foreach (KeyValuePair<string, long> unboxedPet in PetIdDict)
        {
            if ( unboxedPet.Value <= -1L)
                continue;

            int petId = int.Parse(unboxedPet.Key);
            // Each remaining pet goes to the front of the box indexed by its box id; an id past
            // the last box throws.
            ThePetBox[(int)unboxedPet.Value].PetIdList.Insert(0, petId);
        }

        // First page (label = 0) contains 3 or less boxes. Move all others to page 1.
        if (ThePetBox[0].PetIdList.Count > 3)
        {
            // Example: box 0 holds [a,b,c,d,e]; d and e go to the front of box 1, and box 0 keeps
            // [a,b,c].
            List<int> boxZero = ThePetBox[0].PetIdList;
            ThePetBox[1].PetIdList.InsertRange(0, boxZero.GetRange(3, boxZero.Count - 3));
            boxZero.RemoveRange(3, boxZero.Count - 3);
        }
    }

}
