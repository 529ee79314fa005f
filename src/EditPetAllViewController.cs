/*
 * Drives the pet editor screen. Start wires the buttons and text fields to their handlers and
 * creates the OfflinePet being edited from the color view's sprite texture and the base view's
 * body-part RectTransforms. Every edit then routes through PetIsUpdated to a delayed save. The
 * screen's state is held in isBody, isColor and publishStep: Next advances from main to naming to
 * publish, and Back or Escape unwinds the same states in reverse. Publishing with no user id first
 * opens the account popup and resumes in OnRewindCreateAccount. Both publish paths deduct the used
 * body parts before PetInfo.PublicPet uploads the pet.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Tool panels are shown and hidden by moving their anchoredPosition.y or by setting localScale.y
/// to 0 or 1, not by deactivating them. Their contents and listeners therefore stay alive while
/// they are hidden.
/// </summary>
public class EditPetAllViewController : ViewController
{
	#region VARIABLES
	public GameObject LandscapeHolder;
	bool isLandscape;
	/// <summary>
	/// Blocks a second upload while one is running. It is set before PublicPet is called and
	/// cleared again only when OnFinishPublicPet reports a failure.
	/// </summary>
	bool isPublishingPet;
	/// <summary>
	/// Handle of the pending save coroutine. PetIsUpdated replaces it on every edit, so at most one
	/// save is waiting at a time.
	/// </summary>
	Coroutine autoSave;

	[Header("Main Tools")]
	public Button ButtonShowBody;
	public Button ButtonShowColor;
	public Button ButtonCustomize;
	public Button ButtonLoadPet;
	public Button ButtonRandPet;
    public Button ButtonResetPet;
    public Button ButtonRandName;
    public Button ButtonNext;
	public Button ButtonBack;
	public Button ButtonGenderToggle;
    public GameObject icoFemale, icoMale;

    public RectTransform BodyColorButtonHolder;
	public RectTransform MainToolTopHolder;
	public RectTransform MainToolBottomHolder;
	public RectTransform NamingToolBottomHolder;

	public GameObject MainPage;

	public Button ButtonePublish;

    public Button ButtonHome;

    public PetShapeController PreviewPet;
    public Image OutsideSafeZone;

    [Header("Main Anim")]
    public Button IdleButton;
	public Button SitButton;
	public Button DownButton;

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

	[Header("Baby")]
	public RectTransform BBEyeballRHolder;
	public RectTransform BBEyeballLHolder;
	public RectTransform BBEarRHolder;
	public RectTransform BBEarLHolder;
	public RectTransform BBHeadHolder;
	public RectTransform BBFaceHolder;
	public RectTransform BBMouthHolder;
	public RectTransform BBBodyHolder;
	public RectTransform BBLegRHolder;
	public RectTransform BBLegLHolder;
	public RectTransform BBArmRHolder;
	public RectTransform BBArmLHolder;
	public RectTransform BBTailHolder;

	[Header("Body Tools")]
	public RectTransform BodyToolBottomHolder;

    public Button ButtonCoin;
    public Button ButtonGem;

    [Header("Draw Tools")]
	public RectTransform ColorToolBottomHolder;

	public EditPetViewController editPetHelper;

	[Header("Petz")]
	public RectTransform PetzRect;
	public RectTransform PetzArea;

    public DrawNothingRaycaster PetUIBlocker;

	/// <summary>
	/// True only while the color tools are open. showColorTools sets it and hideColorTools clears
	/// it.
	/// </summary>
	public bool canDraw;

	public GameObject PublishScene;

	[Header("Saving Related")]
	public InputField PetName;
    public InputField PetDesc;

    public EditPetBaseViewController PetBaseView;
	public EditPetViewController PetColorView;

	public GameObject DescText;

    [Header("Screenshot Related")]
    public GameObject ScreenshotArea;
    public ScreenshotNow screenshotNow;
    public GameObject Pet2Take;
    /// <summary>
    /// The color view sprite's texture, captured in Start after ResetSpriteColor4EditedSprite has
    /// restored its pixels, and handed to OfflinePet.StartEditPet.
    /// </summary>
    private Texture2D texture2Save;
    /// <summary>
    /// The base view's BodyScalingRectTransform dictionary. It is given to OfflinePet in Start and
    /// passed again to PreviewPet.SetShape each time the color tools open.
    /// </summary>
    private Dictionary<string, RectTransform> AllRectTransform2Save;
    /// <summary>
    /// The pet being edited. The input field listeners write its name and description, toggleGender
    /// writes its gender, WaitForAutoSave and openPublishScene save it, and PublicPet uploads it.
    /// </summary>
    private OfflinePet ThePet;

    /// <summary>
    /// isBody and isColor record which tool panel is open. openBody and openColor hide the other
    /// panel before showing theirs, so the two are never true together.
    /// </summary>
    bool isBody;
    bool isColor;
    /// <summary>
    /// Starts false. setRandomGender either leaves it unchanged or flips it through toggleGender.
    /// </summary>
    bool GenderIsMale;

    /// <summary>
    /// 0 is main editing, 1 is the naming section and 2 is the publish screen. onClickNextButton
    /// raises it and onClickBackButton lowers it.
    /// </summary>
    int publishStep;

    /// <summary>
    /// The last PetInfo received through PassDownObject.
    /// </summary>
    PetInfo petInfo2Load;
    #endregion

    #region MonoBehaviour
	void Start ()
    {
        ResetSpriteColor4EditedSprite();

        ButtonHome.onClick.AddListener(onClickButtonHome);
		ButtonCustomize.onClick.AddListener (openBody);
		ButtonShowBody.onClick.AddListener (openBody);
        ButtonShowColor.onClick.AddListener (openColor);
        ButtonNext.onClick.AddListener(onClickNextButton);
        ButtonBack.onClick.AddListener(onClickBackButton);
        // The load button is only shown and wired when SelfUserId is non-empty, that is, when the
        // user is signed in.
        if (!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId)) {
            ButtonLoadPet.gameObject.SetActive(true);
            ButtonLoadPet.onClick.AddListener(loadPetzPopup);
        }

		ButtonRandPet.onClick.AddListener (makeRandomPet);
        ButtonResetPet.onClick.AddListener(resetPet);
        ButtonRandName.onClick.AddListener(makeRandomName);

        // The three animation buttons act like a radio group: the pressed one is disabled and the
        // other two are enabled. DownButton plays the "walk" state.
        IdleButton.onClick.AddListener(() => { changeAnim("idle"); IdleButton.interactable = false; SitButton.interactable = true; DownButton.interactable = true; });
        SitButton.onClick.AddListener(() => { changeAnim("sit"); IdleButton.interactable = true; SitButton.interactable = false; DownButton.interactable = true; });
        DownButton.onClick.AddListener(() => { changeAnim("walk"); IdleButton.interactable = true; SitButton.interactable = true; DownButton.interactable = false; });

        ButtonePublish.onClick.AddListener (PublishPet);

        canDraw = false;
        isBody = false;
        isColor = false;
        // Back is hidden on the main page. openNamingSection, showBodyTools and showColorTools
        // show it again.
        ButtonBack.gameObject.SetActive(false);

        setRandomGender();
        ButtonGenderToggle.onClick.AddListener(toggleGender);

        texture2Save = PetColorView.petRenderer.sprite.texture;
            AllRectTransform2Save = PetBaseView.BodyScalingRectTransform;
            ThePet = OfflinePet.StartEditPet(string.Empty, GenderIsMale, string.Empty, texture2Save, AllRectTransform2Save);

        // Setting PetName.text in code (setRandomName, resetPet) also fires this listener, so
        // random and reset names reach ThePet and restart the save timer.
        PetName.onValueChanged.AddListener((string newString) =>
        {
            ThePet.Name = newString;
            PetIsUpdated();
        });
        PetDesc.onValueChanged.AddListener((string newString) => {
            ThePet.Desc = newString;
            PetIsUpdated();
        });

        // The coin and gem buttons open the shop only when a user id exists.
        if (!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId)) {
            ButtonCoin.onClick.AddListener(OnClickButtonShop);
            ButtonGem.onClick.AddListener(OnClickButtonShop);
        }
        
    }

    /// <summary>
    /// Skips null entries. Each PetInfo found starts an asynchronous loadOnePet for its id, and the
    /// PetInfo itself is kept in petInfo2Load.
    /// </summary>
    protected override void PassDownObject(object[] receiveObjects) {
        for (int iReceiveObject = 0; iReceiveObject < receiveObjects.Length; iReceiveObject++) {
            if (receiveObjects[iReceiveObject] == null) {
                continue;
            }

            if (receiveObjects[iReceiveObject] is PetInfo) {
                petInfo2Load = (PetInfo)receiveObjects[iReceiveObject];
                loadOnePet(petInfo2Load.PetId);
            }
        }
    }

    void Update()
    {
        // Unity reports the Android back button as KeyCode.Escape. Back takes priority. Home is
        // only used when its button is still interactable, and onClickButtonHome clears that flag,
        // so a home load is only started once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Back button or Escape key is pressed
            if (ButtonBack.IsActive())
            {
                onClickBackButton();
            }
            else if (ButtonHome.interactable)
            {
                // we are not busy.
                onClickButtonHome();
            }
        }
    }
    #endregion

    /// <summary>
    /// Copies the pixels of the untouched original texture over the editable one from Resources.
    /// Apply uploads the result to the GPU. Both textures must be readable and the same size for
    /// SetPixels32 to accept the array.
    /// </summary>
    void ResetSpriteColor4EditedSprite() {
        Texture2D editTexture = Resources.Load<Texture2D>("Sprites/samplepetz/puppytest/pupsprite");
        Texture2D originalTexture = Resources.Load<Texture2D>("Sprites/samplepetz/puppytest/pupsprite_Original");
        editTexture.SetPixels32(originalTexture.GetPixels32());
        editTexture.Apply();
    }

    //petztools functions
    void resetPet()
    {
        // Clearing both text fields fires their onValueChanged listeners, which empties ThePet's
        // name and description and restarts the save timer.
        PetBaseView.ResetAllParts();
        editPetHelper.ResetColor();
        PetDesc.text = string.Empty;
        PetName.text = string.Empty;
    }

    //randomize a new pet
    void makeRandomPet()
    {
        // Randomizes the body parts, then the colors. Name, description and gender are left alone;
        // the random-name button handles those.
        PetBaseView.RandomAll();
        editPetHelper.RandomColor();
    }

    void makeRandomName()
    {
        // Gender is chosen first because setRandomName and setRandomDesc pick their lists by
        // GenderIsMale.
        setRandomGender();
        setRandomName();
        setRandomDesc();
    }

    void setPetBodyPartsOnServer()
    {

    }

    private void loadPetzPopup()
    {
        // Disabled so repeated taps cannot start more scene loads.
        ButtonLoadPet.interactable = false;
        LoadScene(eScene.SelectPet);
    }

    /// <summary>
    /// The fetch is asynchronous. In the callback, the 13 saved holder layouts are applied to the
    /// base view and a 512×512 pixel block is copied from the pet's texture into the editor sprite
    /// texture at (0,0). Owned parts are then resolved: directly from UnlockedBodyAsString when it
    /// is present, or through checkBody followed by polling with checkIfOwned when it is null.
    /// </summary>
    void loadOnePet(int petId)
    {
        DBPetMgr.Instance.GetOnePet(petId, (petInfo) =>
        {
            // Each key must be present in BodyPart2Save. A Dictionary indexer throws
            // KeyNotFoundException for a missing key.
            RectTransformCache.SetRectTransform(PetBaseView.EarRHolder, petInfo.BodyPart2Save["EarRHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.EarLHolder, petInfo.BodyPart2Save["EarLHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.BodyHolder, petInfo.BodyPart2Save["BodyHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.LegRHolder, petInfo.BodyPart2Save["LegRHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.LegLHolder, petInfo.BodyPart2Save["LegLHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.ArmRHolder, petInfo.BodyPart2Save["ArmRHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.ArmLHolder, petInfo.BodyPart2Save["ArmLHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.TailHolder, petInfo.BodyPart2Save["TailHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.HeadHolder, petInfo.BodyPart2Save["HeadHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.FaceHolder, petInfo.BodyPart2Save["FaceHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.MouthHolder, petInfo.BodyPart2Save["MouthHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.EyeballRHolder, petInfo.BodyPart2Save["EyeballRHolder"]);
            RectTransformCache.SetRectTransform(PetBaseView.EyeballLHolder, petInfo.BodyPart2Save["EyeballLHolder"]);

            //get current textures
            Texture2D editTexture = editPetHelper.petRenderer.sprite.texture;
            // Both textures must be readable and at least 512×512. GetPixels and SetPixels count
            // from the bottom-left corner.
            Color[] OriginalTextureGetColors = petInfo.Texture2Draw.GetPixels(0, 0, 512, 512);

            editTexture.SetPixels(0, 0, 512, 512, OriginalTextureGetColors);
            editTexture.Apply();

            Debug.Log("petInfo bodypart is " + petInfo.UnlockedBodyAsString);
            if (petInfo.UnlockedBodyAsString == null) {
                Debug.Log("string was null");
                PetBaseView.checkBody(petId);
                Debug.Log("now have string " + petInfo.UnlockedBodyAsString);
                StartCoroutine(checkIfOwned(petId));
            }
            else {
                Debug.Log("already have string " + petInfo.UnlockedBodyAsString);
                PetBaseView.checkIfOwned(petInfo.UnlockedBodyAsString);
            }
        }, false);
    }

    /// <summary>
    /// Fetches again every 0.1 s until UnlockedBodyAsString is not null. There is no cap on
    /// retries.
    /// </summary>
    IEnumerator checkIfOwned(int petId)
    {
        // Waits 0.1 s before fetching again.
        yield return new WaitForSeconds(0.1f);

        Debug.Log("checking if owned, was null");
        // Each poll starts a new checkIfOwned coroutine from inside the fetch callback rather than
        // looping, so the chain keeps going for as long as the value stays null.
        DBPetMgr.Instance.GetOnePet(petId, (petInfo) =>
        {
            Debug.Log("petInfo bodypart is " + petInfo.UnlockedBodyAsString);
            if (petInfo.UnlockedBodyAsString == null) {
                Debug.Log("string STILL null");
                StartCoroutine(checkIfOwned(petId));
            }
            else {
                Debug.Log("NOW have string " + petInfo.UnlockedBodyAsString);
                PetBaseView.checkIfOwned(petInfo.UnlockedBodyAsString);
            }
        }, true);
    }

    /// <summary>
    /// Requests pets 1 to 299 without waiting between them. Each callback applies that pet's layout
    /// and texture to the same editor views and calls checkBody with its id, so the screen ends up
    /// showing whichever callback runs last.
    /// </summary>
    void setBodyStringForAllPetz()
    {
        Debug.Log("startloadpetz");
        for (int iPet = 0; iPet < 299; iPet++) {
            int petId = iPet + 1;
            DBPetMgr.Instance.GetOnePet(petId, (petInfo) => {
                RectTransformCache.SetRectTransform(PetBaseView.EarRHolder, petInfo.BodyPart2Save["EarRHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.EarLHolder, petInfo.BodyPart2Save["EarLHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.BodyHolder, petInfo.BodyPart2Save["BodyHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.LegRHolder, petInfo.BodyPart2Save["LegRHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.LegLHolder, petInfo.BodyPart2Save["LegLHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.ArmRHolder, petInfo.BodyPart2Save["ArmRHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.ArmLHolder, petInfo.BodyPart2Save["ArmLHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.TailHolder, petInfo.BodyPart2Save["TailHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.HeadHolder, petInfo.BodyPart2Save["HeadHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.FaceHolder, petInfo.BodyPart2Save["FaceHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.MouthHolder, petInfo.BodyPart2Save["MouthHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.EyeballRHolder, petInfo.BodyPart2Save["EyeballRHolder"]);
                RectTransformCache.SetRectTransform(PetBaseView.EyeballLHolder, petInfo.BodyPart2Save["EyeballLHolder"]);

                //get current textures
                Texture2D editTexture = editPetHelper.petRenderer.sprite.texture;
                Color[] OriginalTextureGetColors = petInfo.Texture2Draw.GetPixels(0, 0, 512, 512);

                editTexture.SetPixels(0, 0, 512, 512, OriginalTextureGetColors);
                editTexture.Apply();

                Debug.Log("petInfo bodypart is " + petInfo.UnlockedBodyAsString);
                PetBaseView.checkBody(petId);
            }, false);
        }
    }

    void changeAnim(string animName)
    {
        // Animator.CrossFade takes its transition time in normalized time, so 0.25 is a quarter of
        // the state's length, not 0.25 seconds.
        PetzRect.GetComponent<Animator>().CrossFade(animName, 0.25f);
    }
    //on save, publish pet
    void PublishPet()
    {
        // Ignored unless the publish screen is open (its scale y is at least 1) and no upload is
        // already running.
        if ((PublishScene.transform.localScale.y < 1) || isPublishingPet) {
            return;
        }
        // Only a null SelfUserId sends the user to account creation.
        if (DBUserMgr.Instance.SelfUserId == null)//need to bring up the create account screen.
        {
            ButtonePublish.gameObject.SetActive(false);
            ButtonePublish.interactable = false;
            PetDesc.gameObject.SetActive(false);
            DescText.SetActive(false);
            // The upload happens in OnRewindCreateAccount once an account is made, and body parts
            // are counted down there.
            LoadPopUpScene(eScene.CreateAccount_PopUp, new System.Action<bool>(OnRewindCreateAccount));
        } 
        else {//Otherwise, upload the pet to the database
            isPublishingPet = true;
            minusBodyPart();//minus body parts using
                ButtonePublish.gameObject.SetActive(true);
                ButtonePublish.interactable = false;
                ButtonBack.interactable = false;
                PetDesc.gameObject.SetActive(false);
                DescText.SetActive(true);
            PetInfo.PublicPet(ThePet, OnFinishPublicPet);//pet published!
        }
    }

    /// <summary>
    /// Builds one id for each of six parts (ears, eyes, mouth, head, body, tail): a six-character
    /// category prefix plus the part number padded to three digits. The ids are joined with
    /// semicolons, and the tail id is appended last without one. Example: ears 7 and everything
    /// else 0 gives "001001007;001002000;001003000;001004000;001005000;001006000". Ears are only
    /// deducted when above 1 and the other parts when above 0; in the example only the ear count
    /// drops by one. The result is stored in ThePet.UnlockedBody.
    /// </summary>
    void minusBodyPart()
    {
        string oneBodyPart;
        int leftAmount;
        string bodyPartsUsedWithDash = string.Empty;
        oneBodyPart = "001001" + PetBaseView.lastEarNum.ToString("000");
        bodyPartsUsedWithDash += (oneBodyPart + ";");
        if (PetBaseView.lastEarNum > 1) {
            // The part id must be a key in userOwnedParts or the indexer throws. The owned count
            // minus one is sent as the new total, so a count of 3 becomes 2.
            leftAmount = PetBaseView.userOwnedParts[oneBodyPart] - 1;
            Debug.Log("using partID is " + oneBodyPart + ", amount left " + leftAmount);
            DBUserMgr.Instance.UpdateUserUnlocked(oneBodyPart, leftAmount);
        }
        oneBodyPart = "001002" + PetBaseView.lastEyesNum.ToString("000");
        bodyPartsUsedWithDash += (oneBodyPart + ";");
        if (PetBaseView.lastEyesNum > 0) {
            leftAmount = PetBaseView.userOwnedParts[oneBodyPart] - 1;
            DBUserMgr.Instance.UpdateUserUnlocked(oneBodyPart, leftAmount);
        }
        oneBodyPart = "001003" + PetBaseView.lastMouthNum.ToString("000");
        bodyPartsUsedWithDash += (oneBodyPart + ";");
        if (PetBaseView.lastMouthNum > 0) {
            leftAmount = PetBaseView.userOwnedParts[oneBodyPart] - 1;
            DBUserMgr.Instance.UpdateUserUnlocked(oneBodyPart, leftAmount);
        }
        oneBodyPart = "001004" + PetBaseView.lastHeadNum.ToString("000");
        bodyPartsUsedWithDash += (oneBodyPart + ";");
        if (PetBaseView.lastHeadNum > 0) {
            leftAmount = PetBaseView.userOwnedParts[oneBodyPart] - 1;
            DBUserMgr.Instance.UpdateUserUnlocked(oneBodyPart, leftAmount);
        }
        oneBodyPart = "001005" + PetBaseView.lastBodyNum.ToString("000");
        bodyPartsUsedWithDash += (oneBodyPart + ";");
        if (PetBaseView.lastBodyNum > 0) {
            leftAmount = PetBaseView.userOwnedParts[oneBodyPart] - 1;
            DBUserMgr.Instance.UpdateUserUnlocked(oneBodyPart, leftAmount);
        }
        oneBodyPart = "001006" + PetBaseView.lastTailNum.ToString("000");
        bodyPartsUsedWithDash += oneBodyPart;
        if (PetBaseView.lastTailNum > 0) {
            leftAmount = PetBaseView.userOwnedParts[oneBodyPart] - 1;
            DBUserMgr.Instance.UpdateUserUnlocked(oneBodyPart, leftAmount);
        }
        Debug.Log("allpartids is " + bodyPartsUsedWithDash);
        ThePet.UnlockedBody = bodyPartsUsedWithDash;
    }

    /// <summary>
    /// A successful account with no upload running follows the same publish sequence as PublishPet,
    /// except that DescText is hidden. A failure restores the publish controls so the user can try
    /// again. A success while an upload is already running does nothing.
    /// </summary>
    void OnRewindCreateAccount(bool isSuccessAccount) {
        Debug.Log("Guest Account " + isSuccessAccount);
        if (isSuccessAccount && !isPublishingPet) {
            isPublishingPet = true;
            ButtonePublish.gameObject.SetActive(true);
            ButtonePublish.interactable = false;
            ButtonBack.interactable = false;
            PetDesc.gameObject.SetActive(false);
            DescText.SetActive(false);
            // Runs before PublicPet so ThePet.UnlockedBody is filled in before the upload.
            minusBodyPart();
            PetInfo.PublicPet(ThePet, OnFinishPublicPet);//pet published!
        }
        else if (!isSuccessAccount) {
            ButtonePublish.gameObject.SetActive(true);
            ButtonePublish.interactable = true;
            ButtonBack.interactable = true;
            PetDesc.gameObject.SetActive(true);
            DescText.SetActive(true);
        }
    }

    /// <summary>
    /// On success the local save is deleted and the home scene is loaded by name through
    /// SceneManager. On failure the publish button and flag are reset so publishing can be retried.
    /// </summary>
    void OnFinishPublicPet(bool isPublicSuccess) {
        Debug.Log(" pet upload  " + isPublicSuccess);
        if (isPublicSuccess) {
            ThePet.DeleteSave();
            SceneManager.LoadScene("1MyHomeScene3D");
        }
        else{
            ButtonePublish.interactable = true;
            isPublishingPet = false;
        }
    }

    void setRandomGender()
    {
        // The draw falls between 1 and 2. Below 1.5, GenderIsMale is left unchanged; otherwise it
        // is flipped, giving roughly even odds.
        float randomNumber = UnityEngine.Random.Range(1f, 2f);
        Debug.Log("rand got " + randomNumber);
        if (randomNumber < 1.5f)
        {
            //male
        }
        else
        {
            //female
            toggleGender();
        }
    }

    void setRandomDesc()
    {
        // Both branches overwrite this fallback, so it is never shown.
        string randomDesc = "Randomness";
        if (!GenderIsMale)
        {
            List<string> randomDescList = new List<string>();
            randomDescList.Add("She likes making new friends!");
            randomDescList.Add("She likes baking cookies.");
            randomDescList.Add("She's very competitive.");
            randomDescList.Add("She loves to take long walks by the beach.");
            randomDescList.Add("She loves to take long walks by the mountain.");
            randomDescList.Add("She loves to take long walks by the sea.");
            randomDescList.Add("She loves to take long walks in the forest.");
            randomDescList.Add("Swimming is her favorite pasttime!");
            randomDescList.Add("She's loyal but bitey.");
            randomDescList.Add("She's very proud of her tail!");
            randomDescList.Add("She likes it when butterflies land on her nose.");
            randomDescList.Add("She's afraid of thunder.");
            randomDescList.Add("She likes being scratched behind the ears.");
            randomDescList.Add("She's the jealous type.");
            randomDescList.Add("She's happy-go-lucky!");
            randomDescList.Add("She's a brave lil girl.");
            randomDescList.Add("She looooves cake!");
            randomDescList.Add("She's a picky eater.");
            randomDescList.Add("Too trusting for her own good.");
            randomDescList.Add("She never forgets a face.");
            randomDescList.Add("If you cross her, she'll hold the grudge forever. Or until you give her a treat.");
            randomDescList.Add("Super lazy. She'll nap all day if she can.");
            randomDescList.Add("Loves sleeping.");
            randomDescList.Add("Shy but wants to make friends.");
            // The integer Random.Range excludes its upper bound, so the index falls in 0 to
            // Count-1.
            randomDesc = randomDescList[UnityEngine.Random.Range(0, randomDescList.Count)];
        }
        else
        {
            List<string> randomDescList = new List<string>();
            randomDescList.Add("He likes making new friends!");
            randomDescList.Add("He likes baking cookies.");
            randomDescList.Add("He's very competitive.");
            randomDescList.Add("He loves to take long walks by the beach.");
            randomDescList.Add("He loves to take long walks by the mountain.");
            randomDescList.Add("He loves to take long walks by the sea.");
            randomDescList.Add("He loves to take long walks in the forest.");
            randomDescList.Add("Swimming is his favorite pasttime!");
            randomDescList.Add("He's loyal but bitey.");
            randomDescList.Add("He's very proud of his tail!");
            randomDescList.Add("He likes it when butterflies land on his nose.");
            randomDescList.Add("He's afraid of thunder.");
            randomDescList.Add("He likes being scratched behind the ears.");
            randomDescList.Add("He's the jealous type.");
            randomDescList.Add("He's happy-go-lucky!");
            randomDescList.Add("He's a brave lil fella.");
            randomDescList.Add("He looooves cake!");
            randomDescList.Add("He's a picky eater.");
            randomDescList.Add("Too trusting for his own good.");
            randomDescList.Add("He never forgets a face.");
            randomDescList.Add("If you cross him, he'll hold the grudge forever. Or until you give him a treat.");
            randomDescList.Add("Super lazy. He'll nap all day if he can.");
            randomDescList.Add("Loves sleeping.");
            randomDescList.Add("Shy but wants to make friends.");
            randomDesc = randomDescList[UnityEngine.Random.Range(0, randomDescList.Count)];
        }
        PetDesc.text = randomDesc;
    }

    void setRandomName()
    {
        string randomName = "Random";
        // Random.value lies in 0 to 1, so about 35% of draws take the gender-neutral list whatever
        // the gender. The rest use the list that matches GenderIsMale.
        if (UnityEngine.Random.value <= 0.35f)//whatever baby name
        {
            List<string> randomNameList = new List<string>();
            randomNameList.Add("Airy");
            randomNameList.Add("Ash");
            randomNameList.Add("Alfie");
            randomNameList.Add("Baily");
            randomNameList.Add("Bee");
            randomNameList.Add("Beez Kneez");
            randomNameList.Add("Blue");
            randomNameList.Add("Brownie");
            randomNameList.Add("Buddy");
            randomNameList.Add("Calypso");
            randomNameList.Add("Cake");
            randomNameList.Add("Coco");
            randomNameList.Add("Copper");
            randomNameList.Add("Chalk");
            randomNameList.Add("Chili");
            randomNameList.Add("Chinchilla");
            randomNameList.Add("Clever");
            randomNameList.Add("Dancer");
            randomNameList.Add("Ebone");
            randomNameList.Add("Eggy");
            randomNameList.Add("Emoji");
            randomNameList.Add("Fabio");
            randomNameList.Add("Fluffy");
            randomNameList.Add("Flufferz");
            randomNameList.Add("Fuzzy");
            randomNameList.Add("Gizmo");
            randomNameList.Add("Gogo");
            randomNameList.Add("Fido");
            randomNameList.Add("Hairball");
            randomNameList.Add("Icy");
            randomNameList.Add("Icicle");
            randomNameList.Add("Ivory");
            randomNameList.Add("Kitten");
            randomNameList.Add("Mittenz");
            randomNameList.Add("Moony");
            randomNameList.Add("Jasper");
            randomNameList.Add("Omelette");
            randomNameList.Add("Pepper");
            randomNameList.Add("Poppy");
            randomNameList.Add("Robodog");
            randomNameList.Add("Sammy");
            randomNameList.Add("Savannah");
            randomNameList.Add("Shadow");
            randomNameList.Add("Snowball");
            randomNameList.Add("Sooty");
            randomNameList.Add("Softy");
            randomNameList.Add("Smudge");
            randomNameList.Add("Snow");
            randomNameList.Add("Snowy");
            randomNameList.Add("Spot");
            randomNameList.Add("Spotty");
            randomNameList.Add("Smoky");
            randomNameList.Add("Tigger");
            randomNameList.Add("Teddy");
            randomNameList.Add("Turtle");
            randomNameList.Add("Willow");
            randomNameList.Add("Quartz");
            randomNameList.Add("Yeti");
            randomName = randomNameList[UnityEngine.Random.Range(0, randomNameList.Count)];
        }
        else if (!GenderIsMale)
        {
            List<string> randomNameList = new List<string>();
            randomNameList.Add("Arie");
            randomNameList.Add("Bella");
            randomNameList.Add("Bianca");
            randomNameList.Add("Chloe");
            randomNameList.Add("Cindy");
            randomNameList.Add("Daisy");
            randomNameList.Add("Debbie");
            randomNameList.Add("Debby");
            randomNameList.Add("Ella");
            randomNameList.Add("Faye");
            randomNameList.Add("Felicity");
            randomNameList.Add("Hana");
            randomNameList.Add("Jen");
            randomNameList.Add("Jenna");
            randomNameList.Add("Jess");
            randomNameList.Add("Lassie");
            randomNameList.Add("Lucy");
            randomNameList.Add("Luna");
            randomNameList.Add("Leona");
            randomNameList.Add("Lola");
            randomNameList.Add("Lily");
            randomNameList.Add("Lillian");
            randomNameList.Add("Mia");
            randomNameList.Add("Mika");
            randomNameList.Add("Mina");
            randomNameList.Add("Molly");
            randomNameList.Add("Nala");
            randomNameList.Add("Pretty");
            randomNameList.Add("Pepper");
            randomNameList.Add("Princess");
            randomNameList.Add("Rosie");
            randomNameList.Add("Ruby");
            randomNameList.Add("Sara");
            randomNameList.Add("Sarah");
            randomNameList.Add("Sandy");
            randomNameList.Add("Sally");
            randomNameList.Add("Sassy");
            randomNameList.Add("Sophie");
            randomNameList.Add("Shay");
            randomNameList.Add("Sissy");
            randomNameList.Add("Tessa");
            randomNameList.Add("Tiffany");
            randomName = randomNameList[UnityEngine.Random.Range(0, randomNameList.Count)];
        }
        else
        {
            List<string> randomNameList = new List<string>();
            randomNameList.Add("Alex");
            randomNameList.Add("Bentley");
            randomNameList.Add("Bobby");
            randomNameList.Add("Bungee");
            randomNameList.Add("Charlie");
            randomNameList.Add("Cooper");
            randomNameList.Add("Cheuky");
            randomNameList.Add("Chucky");
            randomNameList.Add("Duke");
            randomNameList.Add("Felix");
            randomNameList.Add("Hamlet");
            randomNameList.Add("Hank");
            randomNameList.Add("Harry");
            randomNameList.Add("Igor");
            randomNameList.Add("Jacob");
            randomNameList.Add("Jack");
            randomNameList.Add("Jimbob");
            randomNameList.Add("Kevin");
            randomNameList.Add("Frank");
            randomNameList.Add("Franklin");
            randomNameList.Add("Leo");
            randomNameList.Add("Loki");
            randomNameList.Add("Max");
            randomNameList.Add("Mac");
            randomNameList.Add("Milo");
            randomNameList.Add("Oscar");
            randomNameList.Add("Oliver");
            randomNameList.Add("Ollie");
            randomNameList.Add("Rocky");
            randomNameList.Add("Sam");
            randomNameList.Add("Samson");
            randomNameList.Add("Sebastian");
            randomNameList.Add("Simon");
            randomNameList.Add("Simba");
            randomNameList.Add("Steve");
            randomNameList.Add("Tucker");
            randomNameList.Add("Toby");
            randomNameList.Add("Todd");
            randomNameList.Add("Tobias");
            randomNameList.Add("Xander");
            randomNameList.Add("Zeus");
            randomName = randomNameList[UnityEngine.Random.Range(0, randomNameList.Count)];
        }
        // Assigning the text fires the field's listener, which writes ThePet.Name and restarts the
        // save timer.
        PetName.text = randomName;
    }

    /// <summary>
    /// Every edit restarts the 5-second wait, so a save happens only after 5 seconds without
    /// changes. Only the waiting save is stopped.
    /// </summary>
    public void PetIsUpdated() {
        this.StopCoroutine(autoSave);
        autoSave = this.StartCoroutine(WaitForAutoSave(5f));
    }

    IEnumerator WaitForAutoSave(float time) {
        // WaitForSecondsRealtime ignores Time.timeScale, so the save still happens if the game's
        // time scale is changed or paused.
        yield return new WaitForSecondsRealtime(time);
        ThePet.Save();
    }

    void toggleGender()
    {
        if (!GenderIsMale) {
            GenderIsMale = true;
            icoFemale.SetActive(false);
            icoMale.SetActive(true);
        }
        else {
            GenderIsMale = false;
            icoFemale.SetActive(true);
            icoMale.SetActive(false);
        }

        if (ThePet != null) {
            ThePet.GenderIsMale = this.GenderIsMale;
            this.PetIsUpdated();
        }
    }

    //for screenshot after edit
    void onClickBackButton() {
        Debug.Log("onclickback " + publishStep);
        if (publishStep == 2) {
            publishStep = 1;
            closePublishScene();
        }
        else if (publishStep == 1) {
            publishStep = 0;
            closeNamingSection();
        }
        else if (isBody) {
            hideBodyTools();
            showMainTools();
        }
        else if (isColor) {
            // A Back press while zoomed (isZoomed not 0) only zooms out and keeps the color tools
            // open. A later press closes them.
            if (editPetHelper.isZoomed == 0) {
                hideColorTools();
                showMainTools();
            }
            else {
                editPetHelper.zoomOut();
            }
        }
        else {
            closePublishScene();
        }
        PetIsUpdated();
    }

    void onClickButtonHome() {
        // Disabled before loading so Update's Escape handler and further taps cannot start a
        // second home load.
        ButtonHome.interactable = false;
        LoadScene(eScene.Home);
    }

    void onClickNextButton() {
        // From step 1, Next opens the publish screen. From any other step it sets step 1 and opens
        // the naming section.
        if (publishStep == 1) {
            publishStep = 2;
            openPublishScene();
        }
        else {
            publishStep = 1;
            openNamingSection();
        }
    }

    /// <summary>
    /// The naming section is shown by scaling its holder's y to 1 while the main bottom tools
    /// collapse to y 0. The load button stays hidden while naming.
    /// </summary>
    void openNamingSection() {
        ButtonBack.gameObject.SetActive(true);
        NamingToolBottomHolder.transform.localScale = new Vector3(1, 1, 1);
        MainToolBottomHolder.transform.localScale = new Vector3(1, 0, 1);

        if (ButtonLoadPet.gameObject.activeSelf) {
            ButtonLoadPet.gameObject.SetActive(false);
        }
    }
    
    void closeNamingSection() {
        NamingToolBottomHolder.transform.localScale = new Vector3(1, 0, 1);
        MainToolBottomHolder.transform.localScale = new Vector3(1, 1, 1);
        ButtonBack.gameObject.SetActive(false);

        // The load button returns only when a user id exists, matching the check in Start.
        if (!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId)) {
            ButtonLoadPet.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Saves first. Then the 13 saved holder layouts are copied onto this controller's own holders
    /// and the publish screen refreshes its info. The main page and pet area collapse to y 0, the
    /// publish screen opens at full scale, and the screenshot is taken last.
    /// </summary>
    void openPublishScene() {
        ThePet.Save();//save here before published.

        // Each of these 13 keys must be present in ThePet.BodyPart2Save, or the indexer throws.
        RectTransformCache.SetRectTransform(EyeballRHolder, ThePet.BodyPart2Save["EyeballRHolder"]);
        RectTransformCache.SetRectTransform(EyeballLHolder, ThePet.BodyPart2Save["EyeballLHolder"]);
        RectTransformCache.SetRectTransform(EarRHolder, ThePet.BodyPart2Save["EarRHolder"]);
        RectTransformCache.SetRectTransform(EarLHolder, ThePet.BodyPart2Save["EarLHolder"]);
        RectTransformCache.SetRectTransform(HeadHolder, ThePet.BodyPart2Save["HeadHolder"]);
        RectTransformCache.SetRectTransform(FaceHolder, ThePet.BodyPart2Save["FaceHolder"]);
        RectTransformCache.SetRectTransform(MouthHolder, ThePet.BodyPart2Save["MouthHolder"]);
        RectTransformCache.SetRectTransform(BodyHolder, ThePet.BodyPart2Save["BodyHolder"]);
        RectTransformCache.SetRectTransform(LegRHolder, ThePet.BodyPart2Save["LegRHolder"]);
        RectTransformCache.SetRectTransform(LegLHolder, ThePet.BodyPart2Save["LegLHolder"]);
        RectTransformCache.SetRectTransform(ArmRHolder, ThePet.BodyPart2Save["ArmRHolder"]);
        RectTransformCache.SetRectTransform(ArmLHolder, ThePet.BodyPart2Save["ArmLHolder"]);
        RectTransformCache.SetRectTransform(TailHolder, ThePet.BodyPart2Save["TailHolder"]);

        PublishScene.GetComponent<PublishScreenController>().updateInfo();

        MainPage.transform.localScale = new Vector3(1, 0, 1);
        OutsideSafeZone.enabled = false;
        PetzArea.transform.localScale = new Vector3(1, 0, 1);
        PublishScene.transform.localScale = new Vector3(1, 1, 1);

        TakeNewPetScreenshot();
    }

    /// <summary>
    /// Destroys earlier copies under ScreenshotArea and instantiates Pet2Take there at scale 12 on
    /// the TransparentFX layer. Its Animator is disabled so the pose stays fixed. TakeHiResShot
    /// runs next, and 0.1 s later setPetPixels copies the result.
    /// </summary>
    public void TakeNewPetScreenshot() {
        foreach (Transform child in ScreenshotArea.transform) {
            // Destroy takes effect at the end of the frame, so the old children still exist while
            // the new one is created.
            Destroy(child.gameObject);
        }
        GameObject petHighRes = Instantiate(Pet2Take, new Vector3(0, 0, 0), Quaternion.identity, ScreenshotArea.transform) as GameObject;
        petHighRes.transform.localScale = new Vector3(12, 12, 1); ;
        petHighRes.layer = LayerMask.NameToLayer("TransparentFX");
        petHighRes.SetActive(true);
        petHighRes.GetComponent<Animator>().enabled = false;

        screenshotNow.TakeHiResShot();
        StartCoroutine(setPetPixels(0.1f));
    }

    /// <summary>
    /// Reads a 256×256 block from the screenshot sprite and writes it twice into the face holder's
    /// sprite texture, at x offset 0 and x offset 256. The target texture must be readable and at
    /// least 512 wide and 256 high.
    /// </summary>
    IEnumerator setPetPixels(float time2wait) {
        yield return new WaitForSeconds(time2wait);
        //start save okie
            Texture2D tex = FaceHolder.GetComponentInChildren<Image>().sprite.texture;
            Color transPurple = new Color(1, 0, 1);
            for (int i = 0; i < 256; i++) {
                for (int j = 0; j < 256; j++) {
                    Color pixel = screenshotNow.img.sprite.texture.GetPixel(i, j);
                    // Opaque magenta (1,0,1,1) and any alpha in (0, 0.7] become fully transparent.
                    // Alpha in (0.7, 1) becomes opaque, and alpha of exactly 0 or 1 is kept. For
                    // example, 0.5 becomes 0 and 0.8 becomes 1.
                    if(pixel == transPurple || (pixel.a > 0f && pixel.a <= 0.7f)){//fully transparent or semi transparent
                        pixel.a = 0f;
                    }
                    else if(pixel.a > 0.7f && pixel.a < 1f){//make the semi transparent fully opaque
                        pixel.a = 1f;
                    }
                    tex.SetPixel(i + 256, j, pixel);
                    tex.SetPixel(i, j, pixel);
                }
            }
            tex.Apply();
    }

    /// <summary>
    /// Restores the main page and pet area to full height and collapses the publish screen to y 0.
    /// </summary>
    void closePublishScene() {
        MainPage.transform.localScale = new Vector3(1, 1, 1);
        PetzArea.gameObject.transform.localScale = new Vector3(1, 1, 1);
        PublishScene.transform.localScale = new Vector3(1, 0, 1);
    }

    //open Body Tools
    void openBody()
    {
		// With no panel open, the main tools give way to the body tools. With the color tools
		// open, they swap to the body tools. When the body tools are already open, nothing changes
		// except the save timer restart below.
		if (!isBody && !isColor) {
			hideMainTools ();
            showBodyTools ();
		} 
		else {
			if (!isBody)
            {
                if (isColor)
                {
                    hideColorTools();
                    showBodyTools();
                }
            }
        }
        PetIsUpdated();
    }

    //open Color Tools
    void openColor()
    {
		// Mirrors openBody for the color tools.
		if (!isBody && !isColor) 
        {
			hideMainTools();
            showColorTools();
        }
        else
        {
			if (!isColor)
            {
				if (isBody)
			    {
				    hideBodyTools();
				    showColorTools();
				}
            }
        }
		// Refreshes the preview pet from the current body RectTransforms each time the color tools
		// are requested.
		PreviewPet.SetShape (null, AllRectTransform2Save);
        PetIsUpdated();
    }

    //animate the main tools open
    void showMainTools()
    {
		// Brings the top tools, the body/color buttons and the bottom tools to their on-screen y
		// positions. Over 0.5 s the pet tweens to scale 12 and local position (0, 330).
		OutsideSafeZone.enabled = false;

		Vector3 pos2Move = new Vector3(0, 330, 0);
		Vector3 scaleTo = new Vector3(12, 12, 1);

        //Color animation
        Vector3 pos = MainToolTopHolder.anchoredPosition;//change rec transform too
        pos.y = 0;
        MainToolTopHolder.anchoredPosition = pos;

        //button animation
		pos = BodyColorButtonHolder.anchoredPosition;
		pos.y = 200;
		BodyColorButtonHolder.anchoredPosition = pos;

        //bottom tools animation
        pos = MainToolBottomHolder.anchoredPosition;
        pos.y = 0;
        MainToolBottomHolder.anchoredPosition = pos;

		iTween.ScaleTo(PetzRect.gameObject, scaleTo, 0.5f);
		iTween.MoveTo(PetzArea.gameObject, iTween.Hash("islocal", true, "time", 0.5f, "position", pos2Move));
    }

    //animate the main tools close
    void hideMainTools()
    {
        // Pushes the top tools up to y 420 and the bottom tools down to y -1480 while the
        // body/color buttons drop to y 0. The pet is not moved here; the show method that follows
        // tweens it.
        OutsideSafeZone.enabled = true;
        //Color animation
        Vector3 pos = MainToolTopHolder.anchoredPosition;//change rec transform too
        pos.y = 420;
        MainToolTopHolder.anchoredPosition = pos;


        //button animation
        pos = BodyColorButtonHolder.anchoredPosition;
        pos.y = 0;
        BodyColorButtonHolder.anchoredPosition = pos;

        //bottom tools animation
        pos = MainToolBottomHolder.anchoredPosition;
        pos.y = -1480;
        MainToolBottomHolder.anchoredPosition = pos;
    }

    //animate the body tools open
    void showBodyTools()
    {
        // Brings the body tool panel to y 0. The pet tweens to scale 15 at (0, 380), larger than
        // its main-page size.
        ButtonBack.gameObject.SetActive(true);
        //tools pos
		Vector3 pos = BodyToolBottomHolder.anchoredPosition;//change rec transform too
		pos.y = 0f;
		BodyToolBottomHolder.anchoredPosition = pos;

        Vector3 pos2Move = new Vector3(0, 380, 0);
        Vector3 scaleTo = new Vector3(15, 15, 1);

        iTween.ScaleTo(PetzRect.gameObject, scaleTo, 0.5f);
		iTween.MoveTo(PetzArea.gameObject, iTween.Hash("islocal", true, "time", 0.5f, "position", pos2Move));


        //button colors
        ButtonShowBody.GetComponent<Image>().color = new Color(22f / 255f, 152f / 255f, 134f / 255f);
		ButtonShowBody.GetComponentInChildren<Text> ().color = new Color (1, 1, 1);

        isBody = true;
    }

    //animate the body tools close
    void hideBodyTools()
    {
        PetBaseView.ChangeAreaLayer(1);
        PetBaseView.ChangeAreaLayer(0);

        //tools pos
        Vector3 pos = BodyToolBottomHolder.anchoredPosition;//change rec transform too
        // Sends the body panel off-screen to y -1100. The Back button is then hidden.
        pos.y = -1100f;
        BodyToolBottomHolder.anchoredPosition = pos;

        isBody = false;
        ;//back to normal
        ButtonShowBody.GetComponent<Image>().color = new Color(1, 1, 1);
        ButtonShowBody.GetComponentInChildren<Text>().color = new Color(22f / 255f, 152f / 255f, 134f / 255f);

        ButtonBack.gameObject.SetActive(false);
    }

    //animate the color tools show
    void showColorTools()
    {
        // Stops the Animator and plays "eyenormal", so the pet holds a still pose while being
        // painted.
        PetzRect.GetComponent<Animator>().speed = 0f;
        PetzRect.GetComponent<Animator>().Play("eyenormal");

        //button colors
        ButtonBack.gameObject.SetActive(true);
        ButtonShowColor.GetComponent<Image>().color = new Color (22f / 255f, 152f / 255f, 134f / 255f);
		ButtonShowColor.GetComponentInChildren<Text> ().color = new Color (1, 1, 1);

        Vector3 pos = ColorToolBottomHolder.anchoredPosition;
        pos.y = 0f;
        ColorToolBottomHolder.anchoredPosition = pos;

		// The pet tweens to scale 20 at (0, 150), its largest size, for painting.
		Vector3 pos2Move = new Vector3(0, 150, 0);
        Vector3 scaleTo = new Vector3(20, 20, 1);

        iTween.ScaleTo(PetzRect.gameObject, scaleTo, 0.5f);
        iTween.MoveTo(PetzArea.gameObject, iTween.Hash("islocal", true, "time", 0.5f, "position", pos2Move));
        isColor = true;
        canDraw = true;
        // Turning off the blocker's raycast target lets touches reach the pet while canDraw is
        // true.
        PetUIBlocker.raycastTarget = false;
    }

    //animate the color tools close
    void hideColorTools()
    {
        // Resumes the Animator that showColorTools stopped.
        PetzRect.GetComponent<Animator>().speed = 1f;

        Vector3 pos = ColorToolBottomHolder.anchoredPosition;
        pos.y = -860;
        ColorToolBottomHolder.anchoredPosition = pos;

        ButtonShowColor.GetComponent<Image>().color = new Color(1, 1, 1);
		ButtonShowColor.GetComponentInChildren<Text> ().color = new Color (22f / 255f, 152f / 255f, 134f / 255f);
        isColor = false;
        canDraw = false;
        // Blocks touches on the pet again and resets the zoom, so the next visit to the color
        // tools starts unzoomed.
        PetUIBlocker.raycastTarget = true;
        Debug.Log("hide the colors, turn on block!");
        editPetHelper.resetZoomAmount();

        ButtonBack.gameObject.SetActive(false);
    }

    void OnClickButtonShop() {
        // Runs when the shop popup closes and refreshes the coin and gem labels from DBUserMgr, so
        // purchases show up right away.
        System.Action OnCloseShop = delegate () {
            // update Amount, after buying
            ButtonCoin.GetComponentInChildren<Text>().text = DBUserMgr.Instance.Coins.ToString();
            ButtonGem.GetComponentInChildren<Text>().text = DBUserMgr.Instance.Gems.ToString();
        };
        LoadPopUpScene(eScene.Shop_Popup, OnCloseShop);
    }
}
