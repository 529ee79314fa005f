/*
 * Runs a Unity UI pet-editor panel with six areas: ears, head, body, tail, eyes and mouth. Each
 * area shows a grid of part buttons and shares size, width and height sliders that rescale or
 * re-anchor that area's RectTransform holders. Start runs SetUpUI, which marks owned parts from
 * DBUserMgr, wires every button and slider, and opens the ears area; toolHelper, copied from
 * masterToolHelper, renders the chosen part sprites. Clicking a locked part starts a
 * preview-and-buy flow that prices it from SettingMgr, debits coins or gems through DBUserMgr and
 * unlocks the button in the server callback. The tab switch, slider handlers and purchase flow are
 * tied together by the shared areaLayer, last* indexes, isPreview and isChangingArea fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;


/// <summary>
/// A MonoBehaviour whose public fields are wired in the Inspector. Each allXParts list is indexed
/// by part number, so index i of allEarParts is ear i both in part ids and in toolHelper calls.
/// </summary>
public class EditPetBaseViewController : MonoBehaviour 
{
    public GameObject GOEditorContext;
    /// <summary>
    /// Source of toolHelper, which Start copies from here.
    /// </summary>
    public EditPetViewController masterToolHelper;
    public Image petRenderer;
    public Sprite bodyPartRenderer;
    public Animator anim;
    /// <summary>
    /// Looked up from GOEditorContext in SetUpUI.
    /// </summary>
    EditorContext editorContext;
  
	/// <summary>
	/// The selected area: 0 ears, 1 head, 2 body, 3 tail, 4 eyes, 5 mouth. Callers set it to -1
	/// before calling ChangeAreaLayer when they want a redraw of the same area, because that method
	/// does nothing when the number equals areaLayer. While it is -1 the slider handlers match no
	/// branch.
	/// </summary>
	int areaLayer;
	/// <summary>
	/// ChangeAreaLayer sets this just before copying the new area's values into the sliders.
	/// Whichever slider handler runs next clears it and skips its own work, so one programmatic
	/// slider write is not applied back onto the holders.
	/// </summary>
	bool isChangingArea;
    /// <summary>
    /// Area tab buttons; the list index is the number passed to ChangeAreaLayer.
    /// </summary>
    public List<GameObject> allAreaButtons;
	/// <summary>
	/// Part buttons per type. A tag of Locked marks a button locked, its child Text shows the owned
	/// count, and ChangeAreaLayer expects an Image and a child named Lock on each one.
	/// </summary>
	public List<GameObject> allEarParts;
    public List<GameObject> allHeadParts;
    public List<GameObject> allBodyParts;
    public List<GameObject> allTailParts;
    public List<GameObject> allEyesParts;
    public List<GameObject> allMouthParts;
    /// <summary>
    /// Assigned in Start from masterToolHelper; renders a part from a type name and an index.
    /// </summary>
    public ToolHelper toolHelper;
    /// <summary>
    /// Filled in Awake with every holder, keyed by its field name.
    /// </summary>
    public Dictionary<string, RectTransform> BodyScalingRectTransform = new Dictionary<string, RectTransform>();
    [Header("Button")]
    public Slider SizeSlider;
    public Slider WidthSlider;
    public Slider HeightSlider;
    public Button ResetButton;
    public Button RandomButton;
    public Button MiniRandomButton;
    [Header("Holder")]
    public RectTransform EyeballRHolder;
    public RectTransform EyeballLHolder;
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
    public Button UnlockButt;
    public Button ButtLess;
    public Button ButtMore;
    public GameObject UnlockButtPriceArea;
    /// <summary>
    /// Keys are part ids such as 001004012 and values are owned counts; only a count above 0
    /// unlocks a button in SetUpEasyEdit.
    /// </summary>
    public Dictionary<string, int> userOwnedParts = new Dictionary<string, int>();
    /// <summary>
    /// A value above 1000000 is a gem price offset by 1000000; smaller values are coin prices. Read
    /// in setBuyButtonUI.
    /// </summary>
    public Dictionary<string, int> partsPrices = new Dictionary<string, int>();
    /// <summary>
    /// True when the part in the buy button is priced in gems; set by setBuyButtonUI and read by
    /// doBuyPart.
    /// </summary>
    private bool isGem = false;
    /// <summary>
    /// Purchase quantity, kept between 1 and 5 by changeBuyNum and reset to 1 by activateBuyButton.
    /// After a purchase it is written as the owned count and shown on the button.
    /// </summary>
    private int buyNum;

    /// <summary>
    /// Part-type label shown in the buy button text.
    /// </summary>
    string buyPart;
    /// <summary>
    /// Total price for buyNum copies; setBuyButtonUI computes it and doBuyPart charges it.
    /// </summary>
    int partCost;

    public Text CoinText;
    public Text GemText;
    public GameObject WalletHolder;
    /// <summary>
    /// Indexes of unlocked parts per type, drawn from by RandomAll; filled in initiateBodyParts and
    /// extended after each purchase.
    /// </summary>
    List<int> availableEarParts= new List<int>();
    List<int> availableHeadParts= new List<int>();
    List<int> availableBodyParts= new List<int>();
    List<int> availableTailParts= new List<int>();
    List<int> availableEyesParts= new List<int>();
    List<int> availableMouthParts= new List<int>();
    /// <summary>
    /// True while a locked part is previewed and the buy controls are shown.
    /// </summary>
    bool isPreview = false;

    /// <summary>
    /// Chosen owned part index per type. It sets which button is highlighted and which parts are
    /// restored when a preview is left.
    /// </summary>
    public int lastEarNum;
    public int lastHeadNum;
    public int lastBodyNum;
    public int lastTailNum;
    public int lastEyesNum;
    public int lastMouthNum;
    /// <summary>
    /// Button tints for locked and unlocked parts; ChangeAreaLayer also uses a fully transparent
    /// copy of the unlocked tint to hide the buttons of other areas.
    /// </summary>
    Color lockedColor = new Color(111f/255,116f/255,115f/255);
    Color unlockedColor = new Color(163f/255,173f/255,171f/255);
    /// <summary>
    /// Tag value that marks a part button as locked.
    /// </summary>
    string lockWord = "Locked";
    /// <summary>
    /// Notified after slider, reset and random changes.
    /// </summary>
    public EditPetAllViewController Main;

    #region audio
    /// <summary>
    /// Type of the previewed part in part-id numbering: 1 ears, 2 eyes, 3 mouth, 4 head, 5 body, 6
    /// tail. This differs from the area numbering used by areaLayer.
    /// </summary>
    int previewBodyPart;
    /// <summary>
    /// Index of the previewed part within its type.
    /// </summary>
    int previewBodyNum;
    /// <summary>
    /// Stays false until startSFX has loaded the clips; every sound call checks it.
    /// </summary>
    bool canPlaySFX;
    AudioClip sfxNoCoin;
    AudioClip sfxSpendCoin;
    AudioClip sfxSpendGem;
    #endregion

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each holder name is added once. Awake runs
    /// before Start, so the map is ready before any setup.
    /// </summary>
    void Awake()
    {
        BodyScalingRectTransform.Add("EyeballRHolder", EyeballRHolder);
        BodyScalingRectTransform.Add("EyeballLHolder", EyeballLHolder);
        BodyScalingRectTransform.Add("EarRHolder", EarRHolder);
        BodyScalingRectTransform.Add("EarLHolder", EarLHolder);
        BodyScalingRectTransform.Add("HeadHolder", HeadHolder);
        BodyScalingRectTransform.Add("FaceHolder", FaceHolder);
        BodyScalingRectTransform.Add("MouthHolder", MouthHolder);
        BodyScalingRectTransform.Add("BodyHolder", BodyHolder);
        BodyScalingRectTransform.Add("LegRHolder", LegRHolder);
        BodyScalingRectTransform.Add("LegLHolder", LegLHolder);
        BodyScalingRectTransform.Add("ArmRHolder", ArmRHolder);
        BodyScalingRectTransform.Add("ArmLHolder", ArmLHolder);
        BodyScalingRectTransform.Add("TailHolder", TailHolder);
    }
    /// <summary>
    /// Waits time2wait seconds, then loads the three clips from Resources only if the AudioManager
    /// singleton has an AudioSource. Otherwise canPlaySFX stays false and purchases make no sound.
    /// </summary>
    IEnumerator startSFX(float time2wait)
    {
        yield return new WaitForSeconds(time2wait);
        
        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            sfxNoCoin = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandcoin");
            sfxSpendCoin = Resources.Load<AudioClip>("Sound/toysfx/sfxspawncoin");
            sfxSpendGem = Resources.Load<AudioClip>("Sound/toysfx/sfxspendgem");
            canPlaySFX = true;
        }
    }
    /// <summary>
    /// SetUpUI runs before toolHelper is assigned. This works because the setup path reaches
    /// toolHelper only through preview code, and isPreview is still false here.
    /// </summary>
    void Start()
    {
        SetUpUI();
        toolHelper = masterToolHelper.toolHelper;
        toolHelper.bodyPartRenderer = bodyPartRenderer;
        StartCoroutine(startSFX(0.5f));
    }
    /// <summary>
    /// Points toolHelper back at this panel's bodyPartRenderer before delegating, so the check uses
    /// this sprite even if the helper's field changed after Start.
    /// </summary>
    public void checkBody(int petId)
    {
        Debug.Log("checking bodypart");
        toolHelper.bodyPartRenderer = bodyPartRenderer;
        toolHelper.checkBodyPart(petId);
    }

    /// <summary>
    /// Caches EditorContext, then runs the wiring in SetUpEasyEdit.
    /// </summary>
    void SetUpUI()
    {
        editorContext = GOEditorContext.GetComponent<EditorContext>();
        SetUpEasyEdit();
    }

    /// <summary>
    /// Adds listeners without removing earlier ones, so each further call would attach another copy
    /// of every handler.
    /// </summary>
    void SetUpEasyEdit()
    {
        availableEarParts= new List<int>();
        availableHeadParts= new List<int>();
        availableBodyParts= new List<int>();
        availableTailParts= new List<int>();
        availableEyesParts= new List<int>();
        availableMouthParts= new List<int>();
        // -1 makes the ChangeAreaLayer(0) at the end of initiateBodyParts do a full redraw, since
        // that method skips a number equal to areaLayer.
        areaLayer = -1;
        isGem = false;
        ResetButton.onClick.AddListener(ResetAll);
        RandomButton.onClick.AddListener(RandomAll);
        MiniRandomButton.onClick.AddListener(miniRandom);
        UnlockButt.onClick.AddListener(doBuyPart);
        ButtLess.onClick.AddListener(()=>{changeBuyNum(-1);});
        ButtMore.onClick.AddListener(()=>{changeBuyNum(1);});
        // Each slider move applies to the current area and then notifies Main. Main must be
        // assigned before Start, because initiateBodyParts ends with ChangeAreaLayer(0), which
        // writes slider values.
        SizeSlider.onValueChanged.AddListener((float a) => { SlideBodySize(); Main.PetIsUpdated();});
        WidthSlider.onValueChanged.AddListener((float a) => { SlideBodyWidth(); Main.PetIsUpdated();});
        HeightSlider.onValueChanged.AddListener((float a) => { SlideBodyHeight(); Main.PetIsUpdated();});

        // The price lookup in setBuyButtonUI uses the same id format as the keys of this table.
        partsPrices = SettingMgr.Instance.PartsPrices;
        Debug.Log("parts prices found " + partsPrices.Count);

        // Ownership is loaded only for a signed-in user; otherwise every button keeps the tag set
        // in the scene.
        if (!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
        {
            userOwnedParts = DBUserMgr.Instance.UserOwnedParts;
            foreach (string item in userOwnedParts.Keys)
            {
                if (userOwnedParts[item] > 0)
                {
                    // Id decoding: for 001004012, int.Parse gives 1004012, %1000000 gives 4012,
                    // and /1000 gives type 4 (head), while %1000 gives index 12. A non-numeric key
                    // makes int.Parse throw, and an index past the end of the list throws as well.
                    int partType = int.Parse(item)%1000000/1000;
                    int bodyPartIndex = int.Parse(item)%1000;
                    // Type numbers are 1 ears, 2 eyes, 3 mouth, 4 head, 5 body, 6 tail; any other
                    // type is skipped.
                    if (partType == 1)
                    {
                        // Retagging has to happen before initiateBodyParts, which reads the tags
                        // to choose between the buy handler and the change handler.
                        allEarParts[bodyPartIndex].tag = "Untagged";
                        allEarParts[bodyPartIndex].GetComponentInChildren<Text>().text = "x"+userOwnedParts[item];
                    }
                    else if (partType == 2)
                    {
                        allEyesParts[bodyPartIndex].tag = "Untagged";
                        allEyesParts[bodyPartIndex].GetComponentInChildren<Text>().text = "x"+userOwnedParts[item];
                    }
                    else if (partType == 3)
                    {
                        allMouthParts[bodyPartIndex].tag = "Untagged";
                        allMouthParts[bodyPartIndex].GetComponentInChildren<Text>().text = "x"+userOwnedParts[item];
                    }
                    else if (partType == 4)
                    {
                        allHeadParts[bodyPartIndex].tag = "Untagged";
                        allHeadParts[bodyPartIndex].GetComponentInChildren<Text>().text = "x"+userOwnedParts[item];
                    }
                    else if (partType == 5)
                    {
                        allBodyParts[bodyPartIndex].tag = "Untagged";
                        allBodyParts[bodyPartIndex].GetComponentInChildren<Text>().text = "x"+userOwnedParts[item];
                    }
                    else if (partType == 6)
                    {
                        allTailParts[bodyPartIndex].tag = "Untagged";
                        allTailParts[bodyPartIndex].GetComponentInChildren<Text>().text = "x"+userOwnedParts[item];
                    }
                }
            }
           
        }
        initiateBodyParts();
    }

    /// <summary>
    /// Steps the buy quantity by value within 1 to 5. Pressing one side re-enables the other, then
    /// setBuyButtonUI sets the final interactable state and the price.
    /// </summary>
    void changeBuyNum(int value)
    {
        if(value>0)
        {
            ButtLess.interactable = true;
            if (buyNum < 5)
            {
                buyNum+=value;
            }
        }
        else
        {
            ButtMore.interactable = true;
            if (buyNum > 1)
            {
                buyNum+=value;
            }
        }
        setBuyButtonUI();
    }
    /// <summary>
    /// Rebuilds the buy button's label, plus/minus state and price. The part id joins 001, the
    /// three-digit type and the three-digit index: type 5, index 7 gives 001005007, the form
    /// SetUpEasyEdit decodes.
    /// </summary>
    void setBuyButtonUI()
    {
        string buyText = string.Format("Buy x{0} {1}",buyNum,buyPart);
        UnlockButt.gameObject.transform.Find("Desc").GetComponent<Text>().text= buyText;

        if (buyNum == 5)
        {
            ButtMore.interactable = false;
            ButtLess.interactable = true;
        }
        else if (buyNum == 1)
        {
            ButtLess.interactable = false;
            ButtMore.interactable = true;
        }
        else
        {
            ButtLess.interactable = true;
            ButtMore.interactable = true;
        }
        string partId = "001"+previewBodyPart.ToString("000")+string.Empty+previewBodyNum.ToString("000");
        if(partsPrices.ContainsKey(partId))
        {
            // Gem prices are stored with 1000000 added: 1000015 at buyNum 3 costs (1000015 -
            // 1000000) * 3 = 45 gems. A price of exactly 1000000 takes the coin branch.
            if(partsPrices[partId] > 1000000)
            {
                isGem =true;
                partCost = (partsPrices[partId]-1000000)*buyNum;
                UnlockButtPriceArea.transform.Find("Coin").gameObject.SetActive(false);
                UnlockButtPriceArea.transform.Find("Gem").gameObject.SetActive(true);
                // The button is enabled only when the balance covers the whole quantity, so
                // raising buyNum can disable it.
                if (DBUserMgr.Instance.IsGemsEnough(partCost))
                {
                    UnlockButt.interactable = true;
                }
                else
                {
                    UnlockButt.interactable = false;
                }
            }
            else
            {
                isGem = false;
                partCost = partsPrices[partId]*buyNum;
                UnlockButtPriceArea.transform.Find("Coin").gameObject.SetActive(true);
                UnlockButtPriceArea.transform.Find("Gem").gameObject.SetActive(false);
                if (DBUserMgr.Instance.IsCoinsEnough(partCost))
                {
                    UnlockButt.interactable = true;
                }
                else
                {
                    UnlockButt.interactable = false;
                }
            }
        }
        else
        {
            // A part with no price entry shows 999 coins and cannot be bought.
            partCost = 999;
            UnlockButtPriceArea.transform.Find("Coin").gameObject.SetActive(true);
            UnlockButtPriceArea.transform.Find("Gem").gameObject.SetActive(false);
            UnlockButt.interactable = false;
        }
        // The first Text found under the price area receives the total.
        UnlockButtPriceArea.GetComponentInChildren<Text>().text = partCost.ToString();
    }

    /// <summary>
    /// Shows the DBUserMgr balances when a user id is set, else zeros. The server callback calls
    /// this and overwrites the label edits doBuyPart made.
    /// </summary>
    void refreshWallet()
    {
        if (DBUserMgr.Instance.SelfUserId != null)
        {
            CoinText.text = DBUserMgr.Instance.Coins.ToString();
			GemText.text = DBUserMgr.Instance.Gems.ToString();
	    }
	    else
	    {
            CoinText.text = "0";
            GemText.text = "0";
        }

    }

    /// <summary>
    /// Wires the area tabs and one handler per part button, chosen by the button's tag at this
    /// moment. Locked parts open the buy preview; all others switch the part and join the RandomAll
    /// pool. idx is copied each iteration because the lambdas would otherwise capture the shared
    /// loop variable and all see its final value.
    /// </summary>
    void initiateBodyParts()
    {
        for (int i = 0; i < allAreaButtons.Count;i++)
        {
            int idx = i;
            allAreaButtons[i].GetComponent<Button>().onClick.AddListener(()=>{ChangeAreaLayer(idx);});
        }
        for (int i = 0; i < allEarParts.Count; i++)
        {
            int idx = i;
            if(allEarParts[i].tag == lockWord)//if locked
            {
                allEarParts[i].GetComponent<Button>().onClick.AddListener(()=>{BuyPart("Ears", idx);});
            }
            else
            {
                allEarParts[i].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Ears", idx);});
                availableEarParts.Add(idx);
            }
        }
        for (int i = 0; i < allHeadParts.Count; i++)
        {
            int idx = i;
            if(allHeadParts[i].tag == lockWord)//if locked
            {
                allHeadParts[i].GetComponent<Button>().onClick.AddListener(()=>{BuyPart("Head", idx);});
            }
            else
            {
                allHeadParts[i].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Head", idx);});
                availableHeadParts.Add(idx);
            }
        }
        for (int i = 0; i < allBodyParts.Count; i++)
        {
            int idx = i;
            if(allBodyParts[i].tag == lockWord)//if locked
            {
                allBodyParts[i].GetComponent<Button>().onClick.AddListener(()=>{BuyPart("Body", idx);});
            }
            else
            {
                allBodyParts[i].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Body", idx);});
                availableBodyParts.Add(idx);
            }
        }
        for (int i = 0; i < allTailParts.Count; i++)
        {
            int idx = i;
            if(allTailParts[i].tag == lockWord)//if locked
            {
                allTailParts[i].GetComponent<Button>().onClick.AddListener(()=>{BuyPart("Tail", idx);});
            }
            else
            {
                allTailParts[i].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Tail", idx);});
                availableTailParts.Add(idx);
            }
        }
        for (int i = 0; i < allEyesParts.Count; i++)
        {
            int idx = i;
            if(allEyesParts[i].tag == lockWord)//if locked
            {
                allEyesParts[i].GetComponent<Button>().onClick.AddListener(()=>{BuyPart("Eyes", idx);});
            }
            else
            {
                allEyesParts[i].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Eyes", idx);});
                availableEyesParts.Add(idx);
            }
        }
        for (int i = 0; i < allMouthParts.Count; i++)
        {
            int idx = i;
            if(allMouthParts[i].tag == lockWord)//if locked
            {
                allMouthParts[i].GetComponent<Button>().onClick.AddListener(()=>{BuyPart("Mouth", idx);});
            }
            else
            {
                allMouthParts[i].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Mouth", idx);});
                availableMouthParts.Add(idx);
            }
        }
        // Opens the ears area with a full redraw (areaLayer is -1), shows balances and hides the
        // buy controls.
        ChangeAreaLayer(0);
        refreshWallet();
        deactivateBuyButton();
    }

    /// <summary>
    /// Full reset: sliders to 1, every holder back to scale 1 with a centred anchor, and every part
    /// to index 0, with Legs following Body.
    /// </summary>
    public void ResetAllParts()
    {
        // Writing 1 into a slider fires its handler for the current area. The sliders must be set
        // before resetScale, which reads SizeSlider.value and then overwrites every holder.
        SizeSlider.value = 1f;
        SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
        WidthSlider.value = 1f;
        WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
        HeightSlider.value = 1f;
        HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");
        resetScale();
        resetAnchor();
        resetParts();
        Main.PetIsUpdated();
    }
    /// <summary>
    /// Same as ResetAllParts but keeps the chosen parts; bound to ResetButton.
    /// </summary>
    void ResetAll()
    {
        SizeSlider.value = 1f;
        SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
        WidthSlider.value = 1f;
        WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
        HeightSlider.value = 1f;
        HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");
        resetScale();
        resetAnchor();
        Main.PetIsUpdated();
    }

    /// <summary>
    /// Picks a random unlocked part per type and random slider values for every area. Random.Range
    /// with ints excludes the upper bound, so picked indexes are valid, but an empty available list
    /// makes index 0 out of range and throws. Body and Legs use the same index.
    /// </summary>
    public void RandomAll()
    {
        //get random parts id
        int headid = availableHeadParts[UnityEngine.Random.Range(0,availableHeadParts.Count)];
        int earid = availableEarParts[UnityEngine.Random.Range(0,availableEarParts.Count)];
        int eyesid = availableEyesParts[UnityEngine.Random.Range(0,availableEyesParts.Count)];
        int bodyid = availableBodyParts[UnityEngine.Random.Range(0,availableBodyParts.Count)];
        int tailid = availableTailParts[UnityEngine.Random.Range(0,availableTailParts.Count)];
        int mouthid = availableMouthParts[UnityEngine.Random.Range(0,availableMouthParts.Count)];       
        //change body parts
        toolHelper.changeBodyPart("Head", headid);
        toolHelper.changeBodyPart("Ears", earid);
        toolHelper.changeBodyPart("Eyes", eyesid);
        toolHelper.changeBodyPart("Body", bodyid);
        toolHelper.changeBodyPart("Legs", bodyid);
        toolHelper.changeBodyPart("Tail", tailid);
        toolHelper.changeBodyPart("Mouth", mouthid);
        //change last part num
        lastHeadNum = headid;
        lastEarNum = earid;
        lastEyesNum = eyesid;
        lastBodyNum = bodyid;
        lastTailNum = tailid;
        lastMouthNum = mouthid;
        //change random size and anchor
        ChangeAreaLayer(0);
        // Random.Range with floats includes both ends, so each factor lies between 0.85 and 1.15.
        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(5);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(1);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(2);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(3);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(4);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(0);
        Main.PetIsUpdated();
    }
    /// <summary>
    /// Randomizes only the slider values of all six areas, in RandomAll's order, and leaves the
    /// chosen parts alone.
    /// </summary>
    void miniRandom()
    {
        ChangeAreaLayer(0);
        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(5);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(1);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(2);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(3);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(4);

        SizeSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        WidthSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        HeightSlider.value = UnityEngine.Random.Range(0.85f,1.15f);
        ChangeAreaLayer(0);
        Main.PetIsUpdated();
    }
    /// <summary>
    /// Renders index 0 for every type and records 0 as each chosen index.
    /// </summary>
    void resetParts()
    {
        toolHelper.changeBodyPart("Head", 0);
        toolHelper.changeBodyPart("Ears", 0);
        toolHelper.changeBodyPart("Eyes", 0);
        toolHelper.changeBodyPart("Body", 0);
        toolHelper.changeBodyPart("Tail", 0);
        toolHelper.changeBodyPart("Mouth", 0);
        toolHelper.changeBodyPart("Legs", 0);
        lastHeadNum = lastEarNum = lastEyesNum = lastBodyNum = lastTailNum = lastMouthNum = 0;
    }
    /// <summary>
    /// Sets anchorMin of every holder except FaceHolder to (0.5, 0.5), the value the width and
    /// height mappings give for a slider value of 1.
    /// </summary>
    void resetAnchor()
    {
        Vector2 anchorMid = EarLHolder.anchorMin;
        anchorMid.x = 0.5f;
        anchorMid.y = 0.5f;
        EarLHolder.anchorMin = anchorMid;
        EarRHolder.anchorMin = anchorMid;
        BodyHolder.anchorMin = anchorMid;
        LegRHolder.anchorMin = anchorMid;
        LegLHolder.anchorMin = anchorMid;
        ArmRHolder.anchorMin = anchorMid;
        ArmLHolder.anchorMin = anchorMid;
        HeadHolder.anchorMin = anchorMid;
        TailHolder.anchorMin = anchorMid;
        EyeballLHolder.anchorMin = anchorMid;
        EyeballRHolder.anchorMin = anchorMid;
        MouthHolder.anchorMin = anchorMid;
    }
    /// <summary>
    /// Applies SizeSlider.value to x and y of every holder, keeping z from EarRHolder. It also
    /// stores the value in tailSize so the tail area can split width and height back out.
    /// </summary>
    void resetScale()
    {
        Vector3 swapScale = EarRHolder.localScale;
        swapScale.x = SizeSlider.value;
        swapScale.y = SizeSlider.value;
        EarRHolder.localScale = swapScale;
        EarLHolder.localScale = swapScale;
        HeadHolder.localScale = swapScale;
        FaceHolder.localScale = swapScale;
        BodyHolder.localScale = swapScale;
        LegRHolder.localScale = swapScale;
        LegLHolder.localScale = swapScale;
        ArmRHolder.localScale = swapScale;
        ArmLHolder.localScale = swapScale;
        TailHolder.localScale = swapScale;
        tailSize = SizeSlider.value;
        EyeballLHolder.localScale = swapScale;
        EyeballRHolder.localScale = swapScale;
        MouthHolder.localScale = swapScale;
    }

    /// <summary>
    /// Applies the size slider to the current area. Ears, head, eyes and mouth scale uniformly. The
    /// body area sets only the body's y scale and the limbs' x scale, because the width slider owns
    /// the body's x and the height slider owns the limbs' y. The tail combines size with width and
    /// height.
    /// </summary>
    private void SlideBodySize()
    {
        if (isChangingArea)
        {
            isChangingArea = false;
        }
        else
        {
            SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
            if(areaLayer == 0)
            {
                Vector3 setScale = EarRHolder.localScale;
                setScale.x = SizeSlider.value;
                setScale.y = SizeSlider.value;
                EarRHolder.localScale = setScale;
                EarLHolder.localScale = setScale;
            }
            else if(areaLayer == 1)
            {
                Vector3 setScale = HeadHolder.localScale;
                setScale.x = SizeSlider.value;
                setScale.y = SizeSlider.value;
                HeadHolder.localScale = setScale;
            }
            else if(areaLayer == 2)
            {
                Vector3 bodyScale = BodyHolder.localScale;
                Vector3 limbScale = LegRHolder.localScale;

                bodyScale.y = SizeSlider.value;
                limbScale.x = SizeSlider.value;

                BodyHolder.localScale = bodyScale;
                LegRHolder.localScale = limbScale;
                LegLHolder.localScale = limbScale;
                ArmRHolder.localScale = limbScale;
                ArmLHolder.localScale = limbScale;
            }
            else if(areaLayer == 3)
            {
                // Tail scale is width*size by height*size. Size 1.1 with width 0.9 gives x 0.99,
                // and ChangeAreaLayer divides 0.99 by tailSize 1.1 to show width 0.9 again.
                Vector3 setScale = TailHolder.localScale;
                setScale.x = WidthSlider.value*SizeSlider.value;
				setScale.y = HeightSlider.value*SizeSlider.value;
                TailHolder.localScale = setScale;
                tailSize = SizeSlider.value;
            }
            else if(areaLayer == 4)
            {
                Vector3 setScale = EyeballLHolder.localScale;
                setScale.x = SizeSlider.value;
                setScale.y = SizeSlider.value;
                EyeballLHolder.localScale = setScale;
                EyeballRHolder.localScale = setScale;
            }
            else if(areaLayer == 5)
            {
                Vector3 setScale = MouthHolder.localScale;
                setScale.x = SizeSlider.value;
                setScale.y = SizeSlider.value;
                MouthHolder.localScale = setScale;
            }
        }
    }

    /// <summary>
    /// Applies the width slider to the current area, mostly by moving anchorMin x. Each mapping is
    /// the inverse of what ChangeAreaLayer reads back into the slider for that area.
    /// </summary>
    private void SlideBodyWidth()
    {

        if (isChangingArea)
        {
            isChangingArea = false;
        }
        else
        {
            WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
            if(areaLayer == 0)
            {
                // In every branch anchorValue comes to 2 - width, so left x = 1.5 - width and
                // right x = width - 0.5. Width 1.2 puts the right ear at 0.7 and the left at 0.3,
                // mirrored about 0.5; ChangeAreaLayer reads width back as right x + 0.5.
                Vector2 swapAnchor = EarLHolder.anchorMin;
                float anchorValue = 1;
                if(WidthSlider.value>1)
                {
                    anchorValue = 1-(WidthSlider.value-1);
                }
                else if(WidthSlider.value<1)
                {
                    anchorValue = 2-WidthSlider.value;
                }
                swapAnchor.x = anchorValue-0.5f;
                Vector2 swapAnchorR = EarRHolder.anchorMin;
                swapAnchorR.x = WidthSlider.value-0.5f;
                EarLHolder.anchorMin= swapAnchor;
                EarRHolder.anchorMin= swapAnchorR;
            }
            else if(areaLayer == 1)
            {
                // Head width stretches only FaceHolder, and is read back from
                // FaceHolder.localScale.x.
                Vector3 swapScale = FaceHolder.localScale;
                swapScale.x = WidthSlider.value;
                FaceHolder.localScale = swapScale;
            }
            else if(areaLayer == 2)
            {
                // Body width scales the body horizontally and spreads its attachments. Width 1.2
                // moves both legs and the tail to x 0.6 and both arms and the head to x 0.4; width
                // 0.8 swaps the sides. Left and right limbs share one anchor.
                Vector3 swapScale = BodyHolder.localScale;
                swapScale.x = WidthSlider.value;

                Vector2 swapAnchorLegLower = LegLHolder.anchorMin;
                swapAnchorLegLower.x = 0.5f+(WidthSlider.value-1)/2;
                Vector2 swapAnchorArm = ArmLHolder.anchorMin;
                swapAnchorArm.x = 0.5f+(1-WidthSlider.value)/2;

                BodyHolder.localScale = swapScale;
                LegRHolder.anchorMin= swapAnchorLegLower;
                LegLHolder.anchorMin= swapAnchorLegLower;
                ArmRHolder.anchorMin= swapAnchorArm;
                ArmLHolder.anchorMin= swapAnchorArm;     
                Vector2 swapAnchorHead = HeadHolder.anchorMin;
                swapAnchorHead.x = 0.5f+(1-WidthSlider.value)/2;
                HeadHolder.anchorMin= swapAnchorHead; 
               
                Vector2 swapAnchorTail = TailHolder.anchorMin;
                swapAnchorTail.x = 0.5f+(WidthSlider.value-1)/2;
                TailHolder.anchorMin= swapAnchorTail; 
            }
            else if(areaLayer == 3)
            {
                // Only x changes here; y keeps height*size from the other handlers.
                Vector3 swapScaleTail = TailHolder.localScale;
				swapScaleTail.x = WidthSlider.value*SizeSlider.value;
                TailHolder.localScale = swapScaleTail;
                tailSize = SizeSlider.value;
            }
            else if(areaLayer == 4)
            {
                // Eyes use the same mirrored mapping as the ears.
                float anchorValue = 1;
                if(WidthSlider.value>1)
                {
                    anchorValue = 1-(WidthSlider.value-1);
                }
                else if(WidthSlider.value<1)
                {
                    anchorValue = 2-WidthSlider.value;
                }
                Vector2 swapAnchor = EyeballLHolder.anchorMin;
                swapAnchor.x = anchorValue-0.5f;
                Vector2 swapAnchorR = EyeballRHolder.anchorMin;
                swapAnchorR.x = WidthSlider.value-0.5f;
                EyeballLHolder.anchorMin= swapAnchor;
                EyeballRHolder.anchorMin= swapAnchorR;
            }
            else if(areaLayer == 5)
            {
                // Mouth x = 0.5 + (1 - width) / 2, so width 1.2 gives 0.4; ChangeAreaLayer inverts
                // it as 2 - 2x.
                Vector2 swapAnchor = MouthHolder.anchorMin;
                swapAnchor.x = 0.5f+(1-WidthSlider.value)/2;
                MouthHolder.anchorMin = swapAnchor;
            }
        }
    }

    /// <summary>
    /// Applies the height slider to the current area, mostly by moving anchorMin y. ChangeAreaLayer
    /// inverts each mapping when the area is shown again.
    /// </summary>
    private void SlideBodyHeight()
    {
        if (isChangingArea)
        {
            isChangingArea = false;
        }
        else
        {
            HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");
            if(areaLayer == 0)
            {
                // Ears: both sides get y = height - 0.5, read back as left y + 0.5.
                Vector2 swapAnchor = EarLHolder.anchorMin;
                swapAnchor.y= HeightSlider.value-0.5f;
                Vector2 swapAnchorR = EarRHolder.anchorMin;
                swapAnchorR.y = HeightSlider.value-0.5f;
                EarLHolder.anchorMin= swapAnchor;
                EarRHolder.anchorMin= swapAnchorR;
            }
            else if(areaLayer == 1)
            {
                // Head y = height - 0.5, read back as y + 0.5. The body height below also moves
                // this anchor, so the head slider reflects both.
                Vector2 swapAnchor = HeadHolder.anchorMin;
                swapAnchor.y = 0.5f+(HeightSlider.value-1);
                HeadHolder.anchorMin= swapAnchor;
            }
            else if(areaLayer == 2)
            {
                // Body height raises the body anchor by half the change and stretches all four
                // limbs vertically. Height 1.2 gives body y 0.6 and limb y scale 1.2, which
                // ChangeAreaLayer reads back from LegLHolder.
                Vector2 swapAnchor = BodyHolder.anchorMin;
                Vector3 swapScale = LegRHolder.localScale;
                swapAnchor.y = 0.5f+(HeightSlider.value-1)/2;
                swapScale.y = HeightSlider.value;
                BodyHolder.anchorMin= swapAnchor;
                LegRHolder.localScale = swapScale;
                LegLHolder.localScale = swapScale;
                ArmRHolder.localScale = swapScale;
                ArmLHolder.localScale = swapScale; 
                Vector2 swapAnchorHead = HeadHolder.anchorMin;
                float headAnchor = HeadHolder.anchorMin.y;
                Debug.Log("headholder anchor min y "+ HeadHolder.anchorMin.y);
                // The head's new y averages 0.5 + (height - 1) with its current y. From 0.5 at
                // height 1.2 it becomes (0.5 + 0.5 + 0.2) / 2 = 0.6, and a second event at 1.2
                // gives 0.65, so the result depends on earlier moves as well as on the slider
                // value.
                swapAnchorHead.y = (0.5f+headAnchor+(HeightSlider.value-1))/2;
                HeadHolder.anchorMin= swapAnchorHead;
                // The tail anchor follows the body anchor.
                Vector2 swapAnchorTail = TailHolder.anchorMin;
                swapAnchorTail.y = 0.5f+(HeightSlider.value-1)/2;
                TailHolder.anchorMin= swapAnchorTail; 
            }
            else if(areaLayer == 3)
            {
                // Only y changes here; x keeps width*size.
                Vector3 swapScaleTail = TailHolder.localScale;
                swapScaleTail.y = HeightSlider.value*SizeSlider.value;
                TailHolder.localScale = swapScaleTail;
                tailSize = SizeSlider.value;
            }
            else if(areaLayer == 4)
            {
                // Eyes: both sides get y = height - 0.5, read back from the left eye.
                Vector2 swapAnchor = EyeballLHolder.anchorMin;
                swapAnchor.y = HeightSlider.value-0.5f;
                Vector2 swapAnchorR = EyeballRHolder.anchorMin;
                swapAnchorR.y = HeightSlider.value-0.5f;
                EyeballLHolder.anchorMin= swapAnchor;
                EyeballRHolder.anchorMin= swapAnchorR;
            }
            else if(areaLayer == 5)
            {
                // Mouth y = height / 2 (1.2 gives 0.6), read back as y*2.
                Vector2 swapAnchor = MouthHolder.anchorMin;
                swapAnchor.y = 0.5f+(HeightSlider.value-1)/2;
                MouthHolder.anchorMin = swapAnchor;
            }
        }
    }

    /// <summary>
    /// Takes a ';'-separated list of at least six part ids in the order ears, eyes, mouth, head,
    /// body, tail, and keeps each id %1000 as an index. For each type it records an owned part as
    /// chosen, or else renders index 0. Owned here means the tag is exactly Untagged, while other
    /// methods treat any tag but Locked as unlocked. Non-numeric entries, fewer than six entries or
    /// an index past a list end throw. It ends with a forced redraw of the ears area.
    /// </summary>
    public void checkIfOwned(string allPartIds)
    {
        string[] partIDarray = allPartIds.Split(';');
        int earId = int.Parse(partIDarray[0])%1000;
        int eyesId = int.Parse(partIDarray[1])%1000;
        int mouthId = int.Parse(partIDarray[2])%1000;
        int headId = int.Parse(partIDarray[3])%1000;
        int bodyId = int.Parse(partIDarray[4])%1000;
        int tailId = int.Parse(partIDarray[5])%1000;
        Debug.Log("checkifowned for allpartids::"+allPartIds);

        if(allEarParts[earId].tag=="Untagged")//if owned
        {
            lastEarNum = earId;
        }
        else
        {
            toolHelper.changeBodyPart("Ears", 0);
        }

        if(allEyesParts[eyesId].tag=="Untagged")//if owned
        {
            lastEyesNum = eyesId;      
        }
        else
        {
            toolHelper.changeBodyPart("Eyes", 0);
        }
        if(allMouthParts[mouthId].tag=="Untagged")//if owned
        {
            lastMouthNum = mouthId;            
        }
        else
        {
            toolHelper.changeBodyPart("Mouth", 0);
        }
        Debug.Log("head id "+headId+", the tag is "+allHeadParts[headId].tag);
        if(allHeadParts[headId].tag=="Untagged")//if owned
        {
            lastHeadNum = headId;
        }
        else
        {
            toolHelper.changeBodyPart("Head", 0);
        }
        if(allBodyParts[bodyId].tag=="Untagged")//if owned
        {
            lastBodyNum = bodyId;
        }
        else
        {
            // Legs follow Body, as elsewhere in this class.
            toolHelper.changeBodyPart("Body", 0);
            toolHelper.changeBodyPart("Legs", 0);
        }
        if(allTailParts[tailId].tag=="Untagged")//if owned
        {
            lastTailNum = tailId;
        }
        else
        {
            toolHelper.changeBodyPart("Tail", 0);
        }
        
        areaLayer = -1;
        ChangeAreaLayer(0);
    }

    /// <summary>
    /// Previews a locked part: records its type and index, renders it through toolHelper, opens the
    /// buy controls and plays that part's animation. The last* indexes are left unchanged so that
    /// leaving the preview through ChangeAreaLayer can restore them. previewBodyPart must be set
    /// before activateBuyButton, which prices the id built from it. An unknown bodyPart only
    /// updates previewBodyNum.
    /// </summary>
    void BuyPart(string bodyPart, int idx)
    {
        Debug.Log("do you want to buy "+bodyPart +" #"+(idx)+"?");
        previewBodyNum=idx;
        if(bodyPart=="Ears")
        {
            previewBodyPart=1;
            toolHelper.changeBodyPart("Ears", idx);
            activateBuyButton("Ears");                    
            anim.Play("changeEars");
        }
        else if(bodyPart=="Eyes")
        {
            previewBodyPart=2;
            toolHelper.changeBodyPart("Eyes", idx);
            activateBuyButton("Eyes");                    
            anim.Play("changeEyes");
        }
        else if(bodyPart=="Mouth")
        {
            previewBodyPart=3;
            toolHelper.changeBodyPart("Mouth", idx);
            activateBuyButton("Mouth");                    
            anim.Play("changeMouth");
        }
        else if(bodyPart=="Head")
        {
            previewBodyPart = 4;
            toolHelper.changeBodyPart("Head", idx);
            activateBuyButton("Head");                    
            anim.CrossFade("drawHead", 0.25f);
        }
        else if(bodyPart=="Body")
        {
            previewBodyPart=5;
            toolHelper.changeBodyPart("Body", idx);
            toolHelper.changeBodyPart("Legs", idx);
            activateBuyButton("Body");                    
            anim.Play("changeBody");
        }
        else if(bodyPart=="Tail")
        {
            previewBodyPart=6;
            toolHelper.changeBodyPart("Tail", idx);
            activateBuyButton("Tail");                    
            anim.Play("changeTail");
        }
    }
    /// <summary>
    /// During a preview of a real part, charges partCost (already multiplied by buyNum) in gems or
    /// coins according to isGem; outside a preview it only hides the buy controls. The server call
    /// takes the coin change first and the gem change second. The wallet label is lowered at once
    /// by parsing its text, and the callback later refreshes it. With no user id or too small a
    /// balance it shows a localized message and the no-coin sound.
    /// </summary>
    void doBuyPart()
    {
        if(isPreview && previewBodyPart>0)
        {
            int spendCoin = partCost;
            if(isGem)
            {
                if(!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId) && DBUserMgr.Instance.IsGemsEnough(spendCoin))
                {
                    DBUserMgr.Instance.MutateServerBankBalance(0, -spendCoin, OnFinishDeduceBankBalance);
                    Debug.Log("user has enough gem");
                    GemText.text=(int.Parse(GemText.text)-spendCoin).ToString();
                    if (canPlaySFX == true)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxSpendGem, 0.42f);
                    }

                }
                else
                {
                    Debug.Log("not enough gems!");                    
                    UnlockButt.gameObject.transform.Find("Desc").GetComponent<Text>().text= LocalizationManager.GetTranslation("Not Enough Gemz");
                    if (canPlaySFX == true)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxNoCoin, 0.3f);
                    }
                }
            }
            else
            {
                if(!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId) && DBUserMgr.Instance.IsCoinsEnough(spendCoin))
                {
                    DBUserMgr.Instance.MutateServerBankBalance(-spendCoin, 0, OnFinishDeduceBankBalance);
                    Debug.Log("user has enough coin");
                    CoinText.text=(int.Parse(CoinText.text)-spendCoin).ToString();
                    if (canPlaySFX == true)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxSpendCoin, 0.42f);
                    }

                }
                else
                {
                    Debug.Log("not enough coins!");
                    UnlockButt.gameObject.transform.Find("Desc").GetComponent<Text>().text= LocalizationManager.GetTranslation("Not Enough Coinz");
                    if (canPlaySFX == true)
                    {
                        AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxNoCoin, 0.3f);
                    }
                }
            }
        }
        else
        {
            deactivateBuyButton();
        }
    }
    /// <summary>
    /// Server callback of MutateServerBankBalance; it refreshes the wallet on every call. If
    /// isEnough is false it shows a message and unlocks nothing. Otherwise it records buyNum copies
    /// of the previewed part, ends the preview and turns that button into an owned one.
    /// </summary>
    void OnFinishDeduceBankBalance(int coins, int gems, bool isEnough)
    {
        refreshWallet();

        if (!isEnough)
        {
            Debug.Log("not enough gems!");
            UnlockButt.gameObject.transform.Find("Desc").GetComponent<Text>().text= LocalizationManager.GetTranslation("Not Enough ...");
            if (canPlaySFX == true)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxNoCoin, 0.3f);
            }
            return;
        }


        // Same id format as setBuyButtonUI, built from the preview fields as they stand when the
        // callback runs.
        string partId = "001"+previewBodyPart.ToString("000")+string.Empty+previewBodyNum.ToString("000");
        DBUserMgr.Instance.UpdateUserUnlocked(partId, buyNum);
        Debug.Log("purchased partID"+partId+", previewbodypart"+previewBodyPart+", previewbodynum "+previewBodyNum+", ispreview:"+isPreview);
        // Clearing isPreview first keeps the ChangeAreaLayer call below from re-rendering the old
        // chosen parts, so the previewed part stays on the pet.
        deactivateBuyButton();
        Debug.Log("ispreview now "+isPreview);
        if(previewBodyPart==1)
        {
            int idx = previewBodyNum;
            lastEarNum = previewBodyNum;
            allEarParts[idx].tag = "Untagged";
            // RemoveAllListeners drops the runtime buy handler before the change handler is added.
            // The button then joins the RandomAll pool and shows the bought count.
            allEarParts[idx].GetComponent<Button>().onClick.RemoveAllListeners();
            allEarParts[idx].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Ears", idx);});
            availableEarParts.Add(previewBodyNum);
            allEarParts[idx].GetComponentInChildren<Text>().text = "x"+buyNum;
            // Forces a redraw of the matching area (ears here), since ChangeAreaLayer skips its
            // current number. The other branches map type 2 to area 4, 3 to 5, 4 to 1, 5 to 2 and
            // 6 to 3.
            areaLayer = -1;
            ChangeAreaLayer(0);
        }
        else if(previewBodyPart==2)
        {
            int idx = previewBodyNum;
            lastEyesNum = previewBodyNum;
            allEyesParts[idx].tag = "Untagged";
            allEyesParts[idx].GetComponent<Button>().onClick.RemoveAllListeners();
            allEyesParts[idx].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Eyes", idx);});
            availableEyesParts.Add(previewBodyNum);
            allEyesParts[idx].GetComponentInChildren<Text>().text = "x"+buyNum;
            areaLayer = -1;
            ChangeAreaLayer(4);
        }
        else if(previewBodyPart==3)
        {
            int idx = previewBodyNum;
            lastMouthNum = previewBodyNum;
            allMouthParts[idx].tag = "Untagged";
            allMouthParts[idx].GetComponent<Button>().onClick.RemoveAllListeners();
            allMouthParts[idx].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Mouth", idx);});
            availableMouthParts.Add(previewBodyNum);
            allMouthParts[idx].GetComponentInChildren<Text>().text = "x"+buyNum;
            areaLayer = -1;
            ChangeAreaLayer(5);
        }
        else if(previewBodyPart==4)
        {
            int idx = previewBodyNum;
            lastHeadNum = previewBodyNum;
            allHeadParts[idx].tag = "Untagged";
            allHeadParts[idx].GetComponent<Button>().onClick.RemoveAllListeners();
            allHeadParts[idx].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Head", idx);});
            availableHeadParts.Add(previewBodyNum);
            allHeadParts[idx].GetComponentInChildren<Text>().text = "x"+buyNum;
            areaLayer = -1;
            ChangeAreaLayer(1);
        }
        else if(previewBodyPart==5)
        {
            int idx = previewBodyNum;
            lastBodyNum = previewBodyNum;
            allBodyParts[idx].tag = "Untagged";
            allBodyParts[idx].GetComponent<Button>().onClick.RemoveAllListeners();
            allBodyParts[idx].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Body", idx);});
            availableBodyParts.Add(previewBodyNum);
            allBodyParts[idx].GetComponentInChildren<Text>().text = "x"+buyNum;
            areaLayer = -1;
            ChangeAreaLayer(2);
        }
        else if(previewBodyPart==6)
        {
            int idx = previewBodyNum;
            lastTailNum = previewBodyNum;
            allTailParts[idx].tag = "Untagged";
            allTailParts[idx].GetComponent<Button>().onClick.RemoveAllListeners();
            allTailParts[idx].GetComponent<Button>().onClick.AddListener(()=>{ChangePart("Tail", idx);});
            availableTailParts.Add(previewBodyNum);
            allTailParts[idx].GetComponentInChildren<Text>().text = "x"+buyNum;
            areaLayer = -1;
            ChangeAreaLayer(3);
        }
    }

    /// <summary>
    /// Enters preview mode with quantity 1, prices it, and shows the wallet with fresh balances.
    /// </summary>
    void activateBuyButton(string buttonText)
    {
        isPreview=true;
        buyPart = buttonText;
        buyNum=1;
        setBuyButtonUI();
        WalletHolder.SetActive(true);
        refreshWallet();
    }
    /// <summary>
    /// Leaves preview mode and hides the wallet. It does not restore the chosen parts;
    /// ChangeAreaLayer does that when the area changes.
    /// </summary>
    void deactivateBuyButton()
    {
        isPreview=false;
        WalletHolder.SetActive(false);
    }

    /// <summary>
    /// Switches a type to an owned part. It ends any preview, and if that type's area is open it
    /// moves the highlight from the old button to the new one (areas: 1 head, 4 eyes, 0 ears, 3
    /// tail, 5 mouth, 2 body). It then records the index as chosen, plays the animation and renders
    /// the part. Body also swaps Legs, and any bodyPart string reaches toolHelper at the end, even
    /// one that matches no branch.
    /// </summary>
    public void ChangePart(string bodyPart, int idx)
    {
        Debug.Log("changePart "+bodyPart+", #"+idx);
        // Same selected tint as ChangeAreaLayer uses.
        Color selectedColor = new Color(125/255f,201f/255,185f/255);
        
        if(isPreview)
        {
            deactivateBuyButton();
        }
        if(bodyPart == "Head")
        {
            if(areaLayer == 1)
            {
                allHeadParts[lastHeadNum].GetComponent<Image>().color = unlockedColor;
                lastHeadNum = idx;
                allHeadParts[idx].GetComponent<Image>().color = selectedColor;
            }
            else
            {
                lastHeadNum = idx;
            }
            anim.CrossFade("drawHead", 0.25f);
        }
        else if(bodyPart == "Eyes")
        {
            if(areaLayer == 4)
            {
                allEyesParts[lastEyesNum].GetComponent<Image>().color = unlockedColor;
                lastEyesNum = idx;
                allEyesParts[idx].GetComponent<Image>().color = selectedColor;
            }
            else
            {
                lastEyesNum = idx;
            }
            anim.Play("changeEyes");
         }
        else if(bodyPart == "Ears")
        {
              if(areaLayer == 0)
            {
                allEarParts[lastEarNum].GetComponent<Image>().color = unlockedColor;
                lastEarNum = idx;
                allEarParts[idx].GetComponent<Image>().color = selectedColor;
            }
            else
            {
                lastEarNum = idx;
            }
            anim.Play("changeEars");
         }
        else if(bodyPart == "Tail")
        {
              if(areaLayer == 3)
            {
                allTailParts[lastTailNum].GetComponent<Image>().color = unlockedColor;
                lastTailNum = idx;
                allTailParts[idx].GetComponent<Image>().color = selectedColor;
            }
            else
            {
                lastTailNum = idx;
            }
            anim.Play("changeTail");
        }
        else if(bodyPart == "Mouth")
        {
              if(areaLayer == 5)
            {
                allMouthParts[lastMouthNum].GetComponent<Image>().color = unlockedColor;
                lastMouthNum = idx;
                allMouthParts[idx].GetComponent<Image>().color = selectedColor;
            }
            else
            {
                lastMouthNum = idx;
            }
            anim.Play("changeMouth");
         }
        else if(bodyPart == "Body")
        {
              if(areaLayer == 2)
            {
                allBodyParts[lastBodyNum].GetComponent<Image>().color = unlockedColor;
                lastBodyNum = idx;
                allBodyParts[idx].GetComponent<Image>().color = selectedColor;
            }
            else
            {
                lastBodyNum = idx;
            }
            anim.Play("changeBody");
            toolHelper.changeBodyPart("Legs", idx);
        }
        toolHelper.changeBodyPart(bodyPart, idx);
    }

    /// <summary>
    /// Last size factor applied to the tail; ChangeAreaLayer divides the tail's scale by it to
    /// recover width and height. Starts at 1.
    /// </summary>
    float tailSize = 1f;
    /// <summary>
    /// Switches the editor to area buttonNumber and does nothing if it is the current one. A live
    /// preview is cancelled first by re-rendering every type from its last* index. Every part
    /// button of all types is then hidden and made unclickable, and the sliders are loaded from the
    /// new area's holders. Only that area's buttons are then shown again, tinted locked, unlocked
    /// or selected. A number outside 0 to 5 leaves all part buttons hidden and the sliders
    /// untouched.
    /// </summary>
    public void ChangeAreaLayer(int buttonNumber)
    {
        Debug.Log("changearealayer #"+buttonNumber);
        Color hiddenColor = new Color(163f/255,173f/255,171f/255,0f);
        Color selectedColor = new Color(125/255f,201f/255,185f/255);
        if(buttonNumber != areaLayer)
        {
            areaLayer = buttonNumber;
            // Reached only on an actual area change, so a preview survives clicks on the current
            // area's tab.
            if(isPreview)
            {
                toolHelper.changeBodyPart("Head", lastHeadNum);
                toolHelper.changeBodyPart("Ears", lastEarNum);
                toolHelper.changeBodyPart("Eyes", lastEyesNum);
                toolHelper.changeBodyPart("Body", lastBodyNum);
                toolHelper.changeBodyPart("Tail", lastTailNum);
                toolHelper.changeBodyPart("Mouth", lastMouthNum);
                toolHelper.changeBodyPart("Legs", lastBodyNum);
                deactivateBuyButton();
            }
            // Marks the chosen tab with its Outline and a dark fill; the others get a light fill.
            for(int a = 0;a<allAreaButtons.Count;a++)
            {
                if(a == buttonNumber)
                {
                    allAreaButtons[a].GetComponent<Outline>().enabled = true;
                    allAreaButtons[a].GetComponent<Image>().color = new Color(35f/255,45f/255,43f/255);
                }
                else
                {
                    allAreaButtons[a].GetComponent<Outline>().enabled = false;
                    allAreaButtons[a].GetComponent<Image>().color = new Color(242f/255,242f/255,242f/255);
                }
            }
            // A transparent colour and raycastTarget false hide the buttons of other areas and
            // stop them taking clicks.
            for (int i = 0; i < allEarParts.Count; i++)
            {
                allEarParts[i].transform.Find("Lock").gameObject.SetActive(false);
                allEarParts[i].GetComponent<Image>().color = hiddenColor;
                allEarParts[i].GetComponent<Image>().raycastTarget = false;
            }
            for (int i = 0; i < allHeadParts.Count; i++)
            {
                allHeadParts[i].transform.Find("Lock").gameObject.SetActive(false);
                allHeadParts[i].GetComponent<Image>().color = hiddenColor;
                allHeadParts[i].GetComponent<Image>().raycastTarget = false;
            }
            for (int i = 0; i < allBodyParts.Count; i++)
            {
                allBodyParts[i].transform.Find("Lock").gameObject.SetActive(false);
                allBodyParts[i].GetComponent<Image>().color = hiddenColor;
                allBodyParts[i].GetComponent<Image>().raycastTarget = false;
            }
            for (int i = 0; i < allTailParts.Count; i++)
            {
                allTailParts[i].transform.Find("Lock").gameObject.SetActive(false);
                allTailParts[i].GetComponent<Image>().color = hiddenColor;
                allTailParts[i].GetComponent<Image>().raycastTarget = false;
            }
            for (int i = 0; i < allEyesParts.Count; i++)
            {
                allEyesParts[i].transform.Find("Lock").gameObject.SetActive(false);
                allEyesParts[i].GetComponent<Image>().color = hiddenColor;
                allEyesParts[i].GetComponent<Image>().raycastTarget = false;
            }
            for (int i = 0; i < allMouthParts.Count; i++)
            {
                allMouthParts[i].transform.Find("Lock").gameObject.SetActive(false);
                allMouthParts[i].GetComponent<Image>().color = hiddenColor;
                allMouthParts[i].GetComponent<Image>().raycastTarget = false;
            }
            // Set before the slider writes below, so the next slider handler to run skips once
            // instead of writing the loaded values back.
            isChangingArea = true;

            

            if(buttonNumber == 0)
            {
                // Ears: size comes from the left ear's x scale, and width and height from the
                // anchors plus 0.5, the inverses of SlideBodyWidth and SlideBodyHeight.
                SizeSlider.value = EarLHolder.localScale.x;
                SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
                WidthSlider.value = EarRHolder.anchorMin.x+0.5f;
                WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
                HeightSlider.value = EarLHolder.anchorMin.y+0.5f;
                HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");

                // Locked buttons get the grey tint and the lock icon, owned ones the lighter tint,
                // and the chosen one the selected colour; all become clickable again.
                for (int i = 0; i < allEarParts.Count; i++)
                {
                    if(allEarParts[i].tag==lockWord)//if locked
                    {
                        allEarParts[i].GetComponent<Image>().color = lockedColor;
                        allEarParts[i].transform.Find("Lock").gameObject.SetActive(true);
                    }
                    else
                    {
                        allEarParts[i].GetComponent<Image>().color = unlockedColor;
                        if (i == lastEarNum)
                        {
                            allEarParts[i].GetComponent<Image>().color = selectedColor;
                        }
                    }
                    allEarParts[i].GetComponent<Image>().raycastTarget = true;
                }
            }
            else if(buttonNumber == 1)
            {
                // Head: size from HeadHolder's y scale, width from FaceHolder's x scale.
                SizeSlider.value = HeadHolder.localScale.y;
                SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
                WidthSlider.value = FaceHolder.localScale.x;
                WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
                HeightSlider.value = HeadHolder.anchorMin.y+0.5f;
                HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");

                for (int i = 0; i < allHeadParts.Count; i++)
                {
                    if(allHeadParts[i].tag==lockWord)//if locked
                    {
                        allHeadParts[i].GetComponent<Image>().color = lockedColor;
                        allHeadParts[i].transform.Find("Lock").gameObject.SetActive(true);
                    }
                    else
                    {
                        allHeadParts[i].GetComponent<Image>().color = unlockedColor;
                        if (i == lastHeadNum)
                        {
                            allHeadParts[i].GetComponent<Image>().color = selectedColor;
                        }
                    }
                    allHeadParts[i].GetComponent<Image>().raycastTarget = true;
                }
            }
            else if(buttonNumber == 2)
            {
                // Body: size from the body's y scale, width from its x scale, height from the left
                // leg's y scale, matching how the three handlers split the body's axes.
                SizeSlider.value = BodyHolder.localScale.y;
                SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
                WidthSlider.value = BodyHolder.localScale.x;
                WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
                HeightSlider.value = LegLHolder.localScale.y;
                HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");

                for (int i = 0; i < allBodyParts.Count; i++)
                {
                    if(allBodyParts[i].tag==lockWord)//if locked
                    {
                        allBodyParts[i].GetComponent<Image>().color = lockedColor;
                        allBodyParts[i].transform.Find("Lock").gameObject.SetActive(true);
                    }
                    else
                    {
                        allBodyParts[i].GetComponent<Image>().color = unlockedColor;
                        if (i== lastBodyNum)
                        {
                            allBodyParts[i].GetComponent<Image>().color = selectedColor;
                        }
                    }
                    allBodyParts[i].GetComponent<Image>().raycastTarget = true;
                }
            }
            else if(buttonNumber == 3)
            {
                // Tail: tailSize holds the size factor, so width and height are the tail scale
                // divided by it.
                SizeSlider.value = tailSize;
                SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
                WidthSlider.value = TailHolder.localScale.x/tailSize;
                WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
                HeightSlider.value = TailHolder.localScale.y/tailSize;
                HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");

                for (int i = 0; i < allTailParts.Count; i++)
                {
                    if(allTailParts[i].tag==lockWord)//if locked
                    {
                        allTailParts[i].GetComponent<Image>().color = lockedColor;
                        allTailParts[i].transform.Find("Lock").gameObject.SetActive(true);
                    }
                    else
                    {
                        allTailParts[i].GetComponent<Image>().color = unlockedColor;
                        if (i== lastTailNum)
                        {
                            allTailParts[i].GetComponent<Image>().color = selectedColor;
                        }
                    }
                    allTailParts[i].GetComponent<Image>().raycastTarget = true;
                }
            }
            else if(buttonNumber == 4)
            {
                // Eyes read back through the same mapping as the ears.
                SizeSlider.value = EyeballLHolder.localScale.x;
                SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
                WidthSlider.value = EyeballRHolder.anchorMin.x+0.5f;
                WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
                HeightSlider.value = EyeballLHolder.anchorMin.y+0.5f;
                HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");

                for (int i = 0; i < allEyesParts.Count; i++)
                {
                    if(allEyesParts[i].tag==lockWord)//if locked
                    {
                        allEyesParts[i].GetComponent<Image>().color = lockedColor;
                        allEyesParts[i].transform.Find("Lock").gameObject.SetActive(true);
                    }
                    else
                    {
                        allEyesParts[i].GetComponent<Image>().color = unlockedColor;
                        if (i== lastEyesNum)
                        {
                            allEyesParts[i].GetComponent<Image>().color = selectedColor;
                        }
                    }
                    allEyesParts[i].GetComponent<Image>().raycastTarget = true;
                }
            }
            else if(buttonNumber == 5)
            {
                // Mouth: width 2 - 2x and height 2y invert x = 0.5 + (1 - width) / 2 and y =
                // height / 2.
                SizeSlider.value = MouthHolder.localScale.x;
                SizeSlider.GetComponentInChildren<Text>().text = SizeSlider.value.ToString("#0.00");
                WidthSlider.value = 2-(MouthHolder.anchorMin.x*2);
                WidthSlider.GetComponentInChildren<Text>().text = WidthSlider.value.ToString("#0.00");
                HeightSlider.value = MouthHolder.anchorMin.y*2;
                HeightSlider.GetComponentInChildren<Text>().text = HeightSlider.value.ToString("#0.00");

                for (int i = 0; i < allMouthParts.Count; i++)
                {
                    if(allMouthParts[i].tag==lockWord)//if locked
                    {
                        allMouthParts[i].GetComponent<Image>().color = lockedColor;
                        allMouthParts[i].transform.Find("Lock").gameObject.SetActive(true);
                    }
                    else
                    {
                        allMouthParts[i].GetComponent<Image>().color = unlockedColor;
                        if (i== lastMouthNum)
                        {
                            allMouthParts[i].GetComponent<Image>().color = selectedColor;
                        }
                    }
                    allMouthParts[i].GetComponent<Image>().raycastTarget = true;
                }
            } 
        }
    }
}
