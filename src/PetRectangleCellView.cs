/*
 * A pet card view that shows a pet's image, name and like count and keeps extra interface objects
 * attached to it. SetPet stores the pet in PetInfoCache, activates the card and fills the fields.
 * FrameImage, FrameOutline and CoinsAnimation look up a component on MainGO or ClickCoinsPanel on
 * first access and reuse the result afterwards. AddAdditionalInterfaceGO keeps a lazily created
 * list in which each object appears at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PetRectangleCellView : MonoBehaviour {

    public PetInfo PetInfoCache {
        get; private set;
    }

    public UserDraftDict petDraftCache {
        get; private set;
    }

    [Header("Image & Outline")]
    public GameObject MainGO;
    public Image PetImage32;
    public Image PetImage64;
    public Image FrameBar;
    private Image _frameImage;
    private Outline _frameOutline;
    /// <summary>
    /// Looks up the Image on MainGO only while the cached field is null, so after the first
    /// successful read the same component is returned.
    /// </summary>
    public Image FrameImage {
        get {
            if(_frameImage == null) {
                _frameImage = MainGO.GetComponent<Image>();
            }
            return _frameImage;
        }
    }
    public Outline FrameOutline {
        get {
            if(_frameOutline == null) {
                _frameOutline = MainGO.GetComponent<Outline>();
            }
            return _frameOutline;
        }
    }

    [Header("Info")]
    public Text PetName;

    [Header("Price")]
    public GameObject PricePanel;
    public Text BaseCountOrPrice;

    [Header("Level & Rarity")]
    public GameObject InfoHolder;
    public Text Level;
    public RarityCollectionView RarityStar;

    [Header("Like & Comment")]
    public Text CommentCount;
    public Text LikeCount;
    public Image LikeImage;
    public Sprite LikedIcon;
    public Sprite LikableIcon;

    [Header("Coins")]
    public GameObject ClickCoinsPanel;
    public Image CoinsImage;
    public Image GemsImage;
    private Animation _coinsAnimation;
    private Animation CoinsAnimation {
        get {
            if (_coinsAnimation == null) {
                _coinsAnimation = ClickCoinsPanel.GetComponent<Animation>();
            }
            return _coinsAnimation;
        }
    }
    
    [Header("Other")]
    public List<GameObject> Coinslist = new List<GameObject>();
    public Button ButtonPet;
    public ColorScriptableObj AllColor;
    public Sprite AddSlot;

    /// <summary>
    /// Colours are given as 0–255 channel values divided by 255f; for example, 216/255f is about
    /// 0.847.
    /// </summary>
    private Color SelectedFill = new Color(216/255f, 239/255f, 234/255f);
    private Color SelectableAndSelectedOutline = new Color(125/255f, 201/255f, 185/255f);
    private Color CannotBuyFillColor = new Color(222 / 255f, 222 / 255f, 222 / 255f);
    private Color CannotBuyOutline = new Color(163 / 255f, 173 / 255f, 171 / 255f);
    private Color FillColor = new Color(242 / 255f, 242 / 255f, 242 / 255f);
    private Color ColorRarity1 = new Color(163/255f, 173/255f, 171/255f);
    private Color ColorRarity2 = new Color(103/255f, 222/255f, 45/255f);
    private Color ColorRarity3 = new Color(209/255f, 244/255f, 86/255f);
    private Color ColorRarity4 = new Color(254/255f, 233/255f, 0/255f);
    /// <summary>
    /// A channel of 1 is full intensity, the same as 255/255f.
    /// </summary>
    private Color ColorRarity5 = new Color(1, 174/255f, 0/255f);

    bool isCoinEnable;
    List<PetInfo_old> petList;
    bool Clickable;
    Color lastColorFill = Color.black;
    Color lastColorOutline = Color.black;

    List<GameObject> interfaceGOs;

    /// <summary>Shows a pet on the card: its picture, name and likes.</summary>
    public void SetPet(PetInfo pet)
    {
        PetInfoCache = pet;
        gameObject.SetActive(true);
        PetImage64.sprite = pet.DefaultImage;
        PetName.text = pet.Name;
        // Shows the raw number only, with no wording around it.
        LikeCount.text = pet.TotalLikeCount.ToString();
    }
    /// <summary>
    /// Adds go2Add to interfaceGOs unless that same object instance is already there; the list is
    /// created on the first call.
    /// </summary>
    public void AddAdditionalInterfaceGO(GameObject go2Add) {
        if(interfaceGOs == null) {
            interfaceGOs = new List<GameObject>();
        }

        // ReferenceEquals compares identity, so two distinct objects with equal names are both
        // kept, while adding one object twice leaves a single entry.
        int theIndex = interfaceGOs.FindIndex((GameObject go) => {
            return object.ReferenceEquals(go, go2Add);
        });
        if(theIndex < 0) {
            interfaceGOs.Add(go2Add);
        }
    }
}
