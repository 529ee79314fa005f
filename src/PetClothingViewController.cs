/*
 * Fills the popup with one button per sprite found in the clothing folder, and reports the
 * player's pick through a callback passed in when the scene opens. Both the close button and the
 * item buttons go through Choose, which calls back and then unloads the popup scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clothing popup: a button for each piece of the clothing type found in Resources; choosing one calls back
/// (type, piece), closing calls back "nochange".
/// </summary>
public class PetClothingViewController : ViewController
{
    const string ClothingType = "collarz";

    public GameObject ItemPrefab;
    public Transform ItemHolder;
    public Button ButtonClose;

    Action<string, string> onChosen;

    /// <summary>
    /// If several callbacks are passed, the last one is kept; if none is, a pick only closes the
    /// popup.
    /// </summary>
    protected override void PassDownObject(object[] receiveObjects)
    {
        foreach (object each in receiveObjects)
        {
            if (each is Action<string, string>)
            {
                onChosen = (Action<string, string>)each;
            }
        }
    }

    void Start()
    {
        // Closing reports "nochange" as the type with an empty piece, so the receiver can tell it
        // from a real pick.
        ButtonClose.onClick.AddListener(() => Choose("nochange", string.Empty));
        foreach (Sprite piece in Resources.LoadAll<Sprite>("Sprites/samplepetz/clothing/" + ClothingType))
        {
            GameObject item = Instantiate(ItemPrefab, ItemHolder);
            item.name = piece.name;
            item.SetActive(true);
            item.GetComponent<Image>().sprite = piece;
            string pieceName = piece.name;
            item.GetComponent<Button>().onClick.AddListener(() => Choose(ClothingType, pieceName));
        }
    }

    void Choose(string clothingType, string piece)
    {
        if (onChosen != null)
        {
            onChosen(clothingType, piece);
        }
        UnloadSelfScene();
    }
}
