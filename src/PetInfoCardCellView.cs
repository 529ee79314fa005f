/*
 * Shows one pet card. SetPet blanks the card to loading text, then a coroutine waits for the pet
 * manager's cache entry for that id to become non-null. It then fills the card once the creator's
 * profile arrives. PetId is the shared guard: each SetPet stops earlier coroutines and replaces
 * the id, and the profile callback drops results for any other pet. Like clicks call the pet's own
 * like or unlike method, while pet and owner clicks go to interface components on the root object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PetInfoCardCellView : TableViewCell
{
    public PetBrowserViewController vc;
    public PetInfo PetInfoCache = null;

    // below is for pet info / user infomation and other useful tools.
	public GameObject AvatarImg;
    public Text PetID; // format is #000000
    public Text petName;
    public Text petDesc;
    public Text PixedOn; // date of pixed up
    public Text OwnerText;
    public Text LikeCount;
    public Image PetImage;
    public Image LikeImage;
    public Button UserProfileButton;
    public Button PetButton;
    public Button LikeButton;
    public Sprite LikedIcon;
    public Sprite LikableIcon;
    public GameObject petGenderM;
    public GameObject petGenderF;
    public GameObject UIBlocker; // for preventing user overclick animation.

    /// <summary>
    /// Owner of the shown pet. It is cleared while loading, so OnClickUser ignores clicks until the
    /// profile arrives.
    /// </summary>
    private UserProfile CacheUserProfile = null;

    private void Start()
    {
        LikeButton.onClick.AddListener(OnClickLikeButton);
        PetButton.onClick.AddListener(OnClickPetButton);
        UserProfileButton.onClick.AddListener(OnClickUser);
        OwnerText.GetComponent<Button>().onClick.AddListener(OnClickUser);
    }

    private void OnClickUser() {
        if (CacheUserProfile == null) {
            return ;
        }

        var evtReceiver = this.transform.root.GetComponents<IClickUser>();
        foreach (var one in evtReceiver) {
            one.OnClickUser(CacheUserProfile.UserId);
        }
    }

    private int PetId = -1;
    public void SetPet(int petId)
    {
        // Stopping earlier waits first keeps a coroutine for a previous pet from filling this
        // card.
        StopAllCoroutines();
        SetUpUI();
        PetId = petId;
        StartCoroutine(WaitForPetInfo(PetId));
    }

    private IEnumerator WaitForPetInfo(int petId)
    {
        // If the id is missing from the cache, the coroutine ends at once and the card stays on
        // loading text. If the entry is present but null, it is checked once per frame until it is
        // filled.
        if (DBPetMgr.Instance.PetCacheWithId.ContainsKey(petId))
        {
            while (DBPetMgr.Instance.PetCacheWithId[petId] == null)
            {
                yield return null;
            }
            PetInfoCache = DBPetMgr.Instance.PetCacheWithId[petId];
            SetUpUI(PetInfoCache);
        }
    }

    private void SetUpUI(PetInfo petInfoCache = null) {
        if (petInfoCache == null) {
            CacheUserProfile = null;
            PetID.text = LocalizationManager.GetTranslation("Loading...");
            PetImage.sprite = null;
            PetImage.enabled = false;
            petName.text = LocalizationManager.GetTranslation("Loading...");
            petDesc.text =  LocalizationManager.GetTranslation("Loading...");
            PixedOn.text = LocalizationManager.GetTranslation("Loading...");
            OwnerText.text = LocalizationManager.GetTranslation("Loading...");
            LikeCount.text = "--";
            LikeImage.sprite = LikableIcon;
        } else {
            // A card given another pet in the meantime is left to that pet.
            DBUserMgr.Instance.GetUserProfileWithUserId(PetInfoCache.Creator, (UserProfile user) =>
            {
                if (petInfoCache.PetId != PetId)
                {
                    return;
                }
                CacheUserProfile = user;
                PetID.text = LocalizationManager.GetTranslation("Petz ID") + "#" + petInfoCache.PetId;
                PetImage.sprite = petInfoCache.DefaultImage;
                PetImage.enabled = true;
                petName.text = petInfoCache.Name;
                petDesc.text = petInfoCache.Description;
                // The localized format string is filled with the time since publishing, shown in
                // its largest unit.
                PixedOn.text = string.Format(LocalizationManager.GetTranslation("pixed on format string"), Utility.FormatTimeSpan(DateTime.Now - petInfoCache.PublishDate, TimeSpanFormat.LargestUnit));
                LikeCount.text = petInfoCache.TotalLikeCount + "";
                // Shows the cached total first, then rewrites it when the latest count comes back.
                // The callback reads the pet's total, not its own argument.
                PetInfoCache.GetLastestLikeCount((int likeCount) =>
                {
                    LikeCount.text = petInfoCache.TotalLikeCount + "";
                });
                LikeImage.sprite = petInfoCache.IsLiked ? LikedIcon : LikableIcon;
                OwnerText.text = user.Username;
                // Only one gender marker is active at a time.
                if (petInfoCache.GenderIsMale)
                {
                    petGenderM.SetActive(true);
                    petGenderF.SetActive(false);
                }
                else
                {
                    petGenderM.SetActive(false);
                    petGenderF.SetActive(true);
                }
                #region set user avatar UI
                string avatarStr = user.UserAvatar;
                if (avatarStr == string.Empty || avatarStr == null) // If user avatar is empty, use prefix.
                {
                    avatarStr = "D8EFEA;usericon_0a";
                }
                // The avatar string holds a hex color and an icon name separated by ';'. They set
                // the avatar tint and a sprite from Resources.
                string[] info4Icon = avatarStr.Split(';');
                Color setColor = hexToColor(info4Icon[0]);
                Debug.Log("setColor2 is " + setColor);
                AvatarImg.GetComponent<Image>().color = setColor;
                Sprite iconSprite = Resources.Load<Sprite>($"Sprites/usericons/{info4Icon[1]}");
                AvatarImg.transform.Find("Image").gameObject.GetComponent<Image>().sprite = iconSprite;
                #endregion

            }, false);
        }
    }

    /// <summary>
    /// Strips "0x" and "#", then reads two hex digits per channel. For example, "0x102030FF" gives
    /// r=16, g=32, b=48, a=255. Six digits leave alpha at 255, and fewer than six makes Substring
    /// throw.
    /// </summary>
    private static Color hexToColor(string hex)
    {
        hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF
        hex = hex.Replace("#", "");//in case the string is formatted #FFFFFF
        byte a = 255;//assume fully visible unless specified in hex
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        //Only use alpha if the string has enough characters
        if (hex.Length == 8)
        {
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        }
        return new Color32(r, g, b, a);
    }

    private void OnClickPetButton()
    {
        if (PetInfoCache == null)
        {
            return;
        }
        // The button is disabled and the blocker shown before receivers are told. Nothing in this
        // class turns them back.
        PetButton.interactable = false;
        UIBlocker.SetActive(true);

        var evtReceiver = this.transform.root.GetComponents<IClickPetInfo>();
        foreach (var one in evtReceiver)
        {
            one.OnClickPet(PetInfoCache);
        }
    }

    private void OnClickLikeButton()
    {
        if (PetInfoCache == null)
        {
            return;
        }

        // Redraws the icon and count from the pet. It is passed to LikePet or UnLikePet and also
        // run right away below.
        Action change = () => {
            LikeImage.sprite = PetInfoCache.IsLiked ? LikedIcon : LikableIcon;
            LikeCount.text = PetInfoCache.TotalLikeCount.ToString();
        };

        // The current liked state picks the call, so each click toggles it.
        if (PetInfoCache.IsLiked) {
            PetInfoCache.UnLikePet(change);
        } else {
            PetInfoCache.LikePet(change);
        }

        // update UI
        change();
    }
}
