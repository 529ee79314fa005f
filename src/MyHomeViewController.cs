/*
 * Start points the coin prefab at the coin counter text. With no user id yet it opens the title
 * scene additively on top of this room; otherwise it fills the room straight away. LoginSuccess
 * fetches the owned pets and makes sure the collection has its two boxes. It then requests every
 * pet id of box 0 and box 1: each answer adds a storage entry, and active pets also get a 3D
 * instance in the room. Nothing is cleared first, so each call adds its entries next to any
 * already there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The home, the 3D room. Nobody signed in: the title screen opens over it, and tells it when a login succeeds.
/// Signed in: the active pets of the user's collection (box 0, three at most) come into the room, and every pet
/// into the storage lists.
/// </summary>
public class MyHomeViewController : ViewController
{
    /// <summary>
    /// Index into ThePetBox: box 0 holds the pets placed in the room, box 1 the pets kept only in
    /// storage.
    /// </summary>
    const int ActiveBox = 0;
    const int StoredBox = 1;

    public GameObject PetPrefab;
    public Transform PetHolder;
    public GameObject CoinPrefab;
    public Text UserCoins;
    public Transform ActivePetList;
    public Transform StoredPetList;
    public GameObject StoredPetPrefab;

    void Start()
    {
        // Set on the prefab asset itself before any pet AI receives it, so every coin spawned
        // later updates this same counter text.
        CoinPrefab.GetComponent<CoinAI>().UserCoins = UserCoins;
        if (string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
        {
            // Additive loading keeps this room scene loaded beneath the title scene.
            SceneManager.LoadScene("StartGame", LoadSceneMode.Additive);
        }
        else
        {
            LoginSuccess();
        }
    }

    public void LoginSuccess()
    {
        FindObjectOfType<TopMenuControl>().welcomeUser.text = "Welcome home, " + DBUserMgr.Instance.SelfUserProfile.Username + "!";
        UserCoins.text = DBUserMgr.Instance.Coins.ToString();
        DBPetMgr.Instance.GetOwnedPet(DBUserMgr.Instance.SelfUserId, petIds =>
        {
            UserPetCollection collection = DBPetMgr.Instance.SelfPetCollection;
            // A collection without boxes gets two empty ones, one for each index read below.
            if (collection.ThePetBox == null)
            {
                collection.ThePetBox = new List<PetBox> { new PetBox(), new PetBox() };
            }
            collection.VerifyPetBoxList();
            foreach (int petId in collection.ThePetBox[ActiveBox].PetIdList)
            {
                // Each pet arrives in its own callback, so list order may follow the order the
                // answers come back rather than the id order.
                DBPetMgr.Instance.GetOnePet(petId, pet =>
                {
                    AddToStorage(pet, ActivePetList);
                    AddToRoom(pet);
                }, false);
            }
            foreach (int petId in collection.ThePetBox[StoredBox].PetIdList)
            {
                DBPetMgr.Instance.GetOnePet(petId, pet => AddToStorage(pet, StoredPetList), false);
            }
        }, true);
    }

    void AddToRoom(PetInfo pet)
    {
        GameObject go = Instantiate(PetPrefab, PetHolder);
        // Random spot on the floor area: x from -4 to 4, z from 3 to 8, height fixed at 0.5.
        go.transform.localPosition = new Vector3(Random.Range(-4f, 4f), 0.5f, Random.Range(3f, 8f));
        go.GetComponent<PetImage3DView>().SetPet(pet.PetId);
        PetAI ai = go.GetComponent<PetAI>();
        ai.petInfo = pet;
        // The pet AI gets the coin prefab whose UserCoins was set in Start.
        ai.CoinPrefab = CoinPrefab;
    }

    void AddToStorage(PetInfo pet, Transform list)
    {
        GameObject entry = Instantiate(StoredPetPrefab, list);
        entry.name = pet.Name;
        // SetActive(true) makes the entry visible even when the prefab is stored inactive.
        entry.SetActive(true);
        // Find returns null when there is no child named PetPreview, so the entry prefab must keep
        // that child name.
        entry.transform.Find("PetPreview").GetComponent<Image>().sprite = pet.DefaultImage;
    }
}
