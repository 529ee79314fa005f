/*
 * Drives the pet storage screen: it shows stored pets against the slot limit, runs a popup for
 * buying 1 to 5 extra slots with coins, and toggles an abandon popup. Start reads the slot count,
 * raised to at least 6, shows the wallet and wires the buttons. The buy popup prices slots with a
 * triangular formula that changeBuyNum keeps adding to or taking from. A purchase sends a coin
 * deduction and a slot increase to DBUserMgr, and their callbacks refresh the wallet, the slot
 * total and the count label. Sounds play only once a delayed check finds an AudioSource on the
 * AudioManager.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class PetzCollectionHelper : MonoBehaviour
{
    [Header("Storage")]
    public Text StoredPetzText;
    public Button AddPetSlot;
    public GameObject AddPetSlotPopup;
    public Button BuyPetSlot;
    public Text PriceText;
    public Button ButtMore;
    public Button ButtLess;
    /// <summary>
    /// Number of slots chosen in the buy popup: reset to 1 each time the popup opens, and kept
    /// between 1 and 5 by changeBuyNum.
    /// </summary>
    private int buyNum;
    private int totalPetz;
    public Button ClosePetSlotPopup;
    private int totalSlots;
    /// <summary>
    /// Price of the current buyNum slots together, built up one slot at a time so that it always
    /// matches buyNum.
    /// </summary>
    private int totalPrice;
    public Text CoinText;
    public Text GemText;

    [Header("Abandon")]
    public GameObject AbandonDetectArea;
    public GameObject AbandonPopup;
    public Button ConfirmAbandonButton;
    public Button CloseAbandonPopup;
    public Text AbandonText;

    /// <summary>
    /// Stays false until startSFX has loaded the clips, and every PlayOneShot in this class checks
    /// it first.
    /// </summary>
    private bool canPlaySFX;
    private AudioClip sfxNoCoin;
    private AudioClip sfxSpendCoin;
    private AudioClip sfxSpendGem;
    private AudioClip sfxExpandSlot;

    #region Initialisation

    //  ╔════════════════════════════════════════════════════════════════════════╗
    //  ╟─────────────────────────────────────────────Initial                  ║
    void Start()
    {
        // Accounts reporting fewer than 6 slots are shown as having 6, the same floor that
        // ReorderableListExtend uses.
        totalSlots = DBUserMgr.Instance.PetSlots;
        if (totalSlots < 6)
        {
            totalSlots = 6;
        }
        refreshWallet();

        AddPetSlot.onClick.AddListener(openCloseBuySlotPopup);
        ClosePetSlotPopup.onClick.AddListener(openCloseBuySlotPopup);
        BuyPetSlot.onClick.AddListener(doBuySlot);
        ButtLess.onClick.AddListener(() => changeBuyNum(-1));
        ButtMore.onClick.AddListener(() => changeBuyNum(1));

        ConfirmAbandonButton.onClick.AddListener(doAbandonPet);
        CloseAbandonPopup.onClick.AddListener(openCloseAbandonPopup);

        // Clip loading is put off by 0.05 seconds, and any sound asked for before then is skipped.
        StartCoroutine(startSFX(0.05f));

        // The first label counts every pet in PetList, while later refreshes count only the ids in
        // the second pet box.
        totalPetz = DBPetMgr.Instance.PetList.Count;
        StoredPetzText.text = string.Format(LocalizationManager.GetTranslation("STORED PETZ format string"), totalPetz, totalSlots);
    }

    private IEnumerator startSFX(float time2wait)
    {
        // The AudioSource is checked only after this wait, and the clips stay null if it is
        // missing.
        yield return new WaitForSeconds(time2wait);

        if (AudioManager.Instance.GetComponent<AudioSource>() != null)
        {
            sfxNoCoin = Resources.Load<AudioClip>("Sound/toysfx/sfxdroplandcoin");
            sfxSpendCoin = Resources.Load<AudioClip>("Sound/toysfx/sfxspawncoin");
            sfxSpendGem = Resources.Load<AudioClip>("Sound/toysfx/sfxspendgem");
            sfxExpandSlot = Resources.Load<AudioClip>("Sound/sfxbucket");
            canPlaySFX = true;
        }
    }

    void openCloseBuySlotPopup()
    {
        if (AddPetSlotPopup.activeSelf)
        {
            AddPetSlotPopup.SetActive(false);
        }
        else
        {
            //Update Popup
            int overSlots = totalSlots - 5; // normagl slot is 5
            // The first extra slot costs the triangular number of slots above 5, times 10, plus
            // 40. With 6 slots, overSlots is 1, so the price is 1*10+40 = 50. With 8 slots it is
            // 6*10+40 = 100.
            totalPrice = (overSlots * (overSlots + 1) / 2) * 10 + 40;
            // The buy button is disabled when the account cannot afford even one slot, and
            // doBuySlot checks the balance again when it is pressed.
            if (DBUserMgr.Instance.IsCoinsEnough(totalPrice))
            {
                BuyPetSlot.interactable = true;
            }
            else
            {
                BuyPetSlot.interactable = false;
            }
            buyNum = 1;
            setBuyButtonUI();
            AddPetSlotPopup.SetActive(true);
        }
    }

    void openCloseAbandonPopup()
    {
        if (AbandonPopup.activeSelf)
        {
            AbandonPopup.SetActive(false);
        }
        else
        {
            //Update Popup
            string petName = "Pup";
            string pronoun = "her";
            // The localized message is filled with a pet name and a pronoun before the popup is
            // shown.
            AbandonText.text = string.Format(LocalizationManager.GetTranslation("Close Abandon Popup Message"), petName, pronoun);

            AbandonPopup.SetActive(true);
        }
    }

    void setBuyButtonUI()
    {
        PriceText.text = totalPrice.ToString();
        BuyPetSlot.gameObject.transform.Find("Desc").GetComponent<Text>().text = string.Format(LocalizationManager.GetTranslation("Buy Slot format string"), buyNum);
        // The More and Less buttons are set from buyNum, so the count cannot move past 5 or below
        // 1.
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
            ButtMore.interactable = true;
            ButtLess.interactable = true;
        }
    }

    void refreshBoxPetCount()
    {
        List<PetBox> petBoxList = DBPetMgr.Instance.SelfPetCollection.ThePetBox;
        // With no pet boxes loaded, the label keeps its old text.
        if (petBoxList == null)
        {
            return;
        }
        totalPetz = petBoxList[1].PetIdList.Count;
        // A pet count above the slot limit is wrapped in a red rich-text colour tag.
        if (totalPetz > totalSlots)
        {
            StoredPetzText.text = string.Format(LocalizationManager.GetTranslation("STORED PETZ format string"), "<color=#FF0000FF>" + totalPetz + "</color>", totalSlots);
        }
        else
        {
            StoredPetzText.text = string.Format(LocalizationManager.GetTranslation("STORED PETZ format string"), totalPetz, totalSlots);
        }
    }

    void OnFinishUpgradeSlots(int serverSlots)
    {
        // The slot total sent back by the server replaces the local total, including the buyNum
        // already added in OnFinishDeduceBankBalance.
        totalSlots = serverSlots;

        if (canPlaySFX)
        {
            AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxExpandSlot, 0.8f);
        }

        if (totalPetz > totalSlots)
        {
            StoredPetzText.text = string.Format(LocalizationManager.GetTranslation("STORED PETZ format string"), "<color=#FF0000FF>" + totalPetz + "</color>", totalSlots);
        }
        else
        {
            StoredPetzText.text = string.Format(LocalizationManager.GetTranslation("STORED PETZ format string"), totalPetz, totalSlots);
        }
    }

    //  ╟─────────────────────────────────────────────Bought Slots
    void doBuySlot()
    {
        // The balance is checked on the client, and the server callback reports whether the
        // deduction went through.
        if (!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId) && DBUserMgr.Instance.IsCoinsEnough(totalPrice))
        {
            // The coin deduction and the slot increase are sent as two separate requests, each
            // with its own callback.
            DBUserMgr.Instance.MutateServerBankBalance(-totalPrice, 0, OnFinishDeduceBankBalance);
            Debug.Log("user has enough coin");
            DBUserMgr.Instance.AddUserPetSlots(buyNum, OnFinishUpgradeSlots);
            // The coin label is lowered at once from its displayed value, and refreshWallet later
            // overwrites it with the values from DBUserMgr.
            CoinText.text = (int.Parse(CoinText.text) - totalPrice).ToString();

            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxSpendCoin, 0.42f);
            }
        }
        else
        {
            Debug.Log("not enough coins!");
            BuyPetSlot.gameObject.transform.Find("Desc").GetComponent<Text>().text =
                LocalizationManager.GetTranslation("Not Enough Coinz");
            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxNoCoin, 0.3f);
            }
        }
    }

    /// <summary>
    /// This method will call back when server sets the coins and gems and the result of whether it is successful or not.
    /// </summary>
    /// <param name="coins"> Coins after the server has been called.</param>
    /// <param name="gems">Gems after the meethod has been called </param>
    /// <param name="isEnough"> Reports with the value of succesful trasaction or not </param>
    void OnFinishDeduceBankBalance(int coins, int gems, bool isEnough)
    {
        // The wallet is refreshed before the success check, so the labels match the server on
        // either outcome.
        refreshWallet();
        if (!isEnough)
        {
            BuyPetSlot.gameObject.transform.Find("Desc").GetComponent<Text>().text =
                LocalizationManager.GetTranslation("Not Enough Coinz");

            if (canPlaySFX)
            {
                AudioManager.Instance.GetComponent<AudioSource>().PlayOneShot(sfxNoCoin, 0.3f);
            }
            // When the deduction fails, the popup stays open and shows the not-enough-coins text.
            return;
        }
        else
        {
            totalSlots += buyNum;// set to slot size
            refreshBoxPetCount();
        }
        // The popup is toggled here, and since it is open after a purchase, this closes it.
        openCloseBuySlotPopup();
    }

    //  ╟─────────────────────────────────────────────Buy Num
    void refreshWallet()
    {
        // This checks only for null, while doBuySlot also refuses an empty user id.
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
    /// Each step prices only the slot being added or removed and adjusts totalPrice by that amount.
    /// With 6 slots and buyNum 1, the price is 50. Pressing More makes buyNum 2, overSlots 1+2-1 =
    /// 2, cal 3*10+40 = 70, and the total 120. Pressing Less recomputes the same 70 and returns to
    /// 50.
    /// </summary>
    void changeBuyNum(int value)
    {
        int overSlots = totalSlots - 5;
        if (value > 0)
        {
            ButtLess.interactable = true;
            if (buyNum < 5)
            {
                buyNum++;
                overSlots = overSlots + buyNum - 1;
                int cal = overSlots * (overSlots + 1) / 2 * 10 + 40;
                // A single slot's price is capped at 9999, and the cap is the same when adding and
                // removing, so the two stay symmetric.
                if (cal > 9999)
                {
                    cal = 9999;
                }
                totalPrice = totalPrice + cal;
            }
        }
        else
        {
            ButtMore.interactable = true;
            if (buyNum > 1)
            {
                buyNum--;
                overSlots = overSlots + buyNum;
                int cal = overSlots * (overSlots + 1) / 2 * 10 + 40;
                if (cal > 9999)
                {
                    cal = 9999;
                }
                totalPrice = totalPrice - cal;
            }
        }
        setBuyButtonUI();
    }

    #endregion Initialisation

    #region Trigger

    //  ╔════════════════════════════════════════════════════════════════════════╗
    //  ╟─────────────────────────────────────────────Update
    void Update()
    {
    }

    /// <summary>
    /// Tints the image under the area's second child and its first Text red. unAbandonpet restores
    /// the other tint.
    /// </summary>
    public void setAbandonPet()
    {
        AbandonDetectArea.transform.GetChild(1).GetComponentInChildren<Image>().color = new Color(1, 0, 0);
        AbandonDetectArea.GetComponentInChildren<Text>().color = new Color(1, 0, 0);
    }

    public void unAbandonpet()
    {
        AbandonDetectArea.transform.GetChild(1).GetComponentInChildren<Image>().color = new Color(0.6392157f, 0.6784314f, 0.670588267f);
        AbandonDetectArea.GetComponentInChildren<Text>().color = new Color(0.6392157f, 0.6784314f, 0.670588267f);
    }

    public void triggerAbandonPetPopup()
    {
        openCloseAbandonPopup();
    }

    #endregion Trigger

    //  ╟─────────────────────────────────────────────Abandon Pet
    private void doAbandonPet()
    {
        openCloseAbandonPopup();
    }
}
