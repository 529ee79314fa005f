/*
 * Drives the pet editor scene through GameHost clicks, typing, slider values and pointer strokes,
 * then checks the results in the controllers' fields, in the pixels of the painted sprite sheet,
 * in the fake backend's JSON and in PlayerPrefs. Most tests start from OpenEditor, which boots the
 * game and reaches 1CreatePetzScene either through the title button or, when signed in, by loading
 * that scene directly after the bank is set. Draw and Slide turn screen offsets and slider values
 * into GameHost's string-based pointer and typing calls, and Pixel reads the sheet around a body
 * part's centre using RectFloat's rect for that part. Later tests chain whole flows: publishing
 * while signed out runs through account creation, and a published pet is loaded back into the
 * editor.
 */
using System;
using System.Linq;
using Firebase;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class EditorTests : GameTest
{
    /// <summary>
    /// Path prefixes for the pet being edited, the shape tools, the colour tools and the main page;
    /// each ends in a slash so a child name can be appended.
    /// </summary>
    const string Pet = "Editor/PetzArea/PetzRect/";
    const string Body = "Editor/BodyToolBottomHolder/";
    const string Colors = "Editor/ColorToolBottomHolder/";
    const string Main = "Editor/MainPage/";

    /// <summary>
    /// The sheet's shadow colour; the asserts expect fills to leave pixels of this colour alone
    /// until the shadow button repaints them.
    /// </summary>
    static readonly Color Shadow = new Color32(52, 40, 61, 255);
    /// <summary>
    /// The editor paints into this texture, so pixel asserts read the same sheet that the brush,
    /// the bucket and undo change.
    /// </summary>
    static Texture2D Sheet { get { return Resources.Load<Texture2D>("Sprites/samplepetz/puppytest/pupsprite"); } }
    /// <summary>
    /// Gives null while the editor scene is not loaded, which is why the load-back test checks it
    /// before reading HeadHolder.
    /// </summary>
    static EditPetBaseViewController BodyView { get { return Find<EditPetBaseViewController>("Editor/BodyToolBottomHolder"); } }

    /// <summary>Boots, signs in when asked (with coins), and opens the editor from the title.</summary>
    void OpenEditor(bool signedIn = false, int coins = 0)
    {
        Boot();
        if (signedIn)
        {
            CreateAccount("pip@example.com", "secret1", "Pip");
            // The bank is set before the scene loads; when coins is left at 0, Bank(0, 0) runs and
            // changes nothing.
            Bank(coins, 0);
            Engine.Run(() => SceneManager.LoadScene("1CreatePetzScene"));
        }
        else
        {
            GameHost.Click("StartGame/StartOrLoginPanel/StartButton");
        }
        Until(() => SceneLoaded("1CreatePetzScene"));
        GameHost.Frames(2);
    }

    /// <summary>
    /// Reads the sheet at a part's centre plus an offset, with the sum truncated to whole pixels:
    /// for a rect at bodX 100 with bodW 41, the centre x is 120.5, so dx 3 reads column 123.
    /// </summary>
    static Color Pixel(string part, int dx, int dy)
    {
        var r = RectFloat.GetBodyRect(part);
        return Sheet.GetPixel((int)(r.bodX + r.bodW / 2) + dx, (int)(r.bodY + r.bodH / 2) + dy);
    }

    [Fact]
    public void StartGameOpensThePetEditor()
    {
        Boot();
        GameHost.Click("StartGame/StartOrLoginPanel/StartButton");
        GameHost.Frames(2);
        // The title button swaps scenes instead of adding the editor on top of the home scene.
        Assert.Equal("1CreatePetzScene", SceneManager.GetActiveScene().name);
        Assert.False(SceneLoaded("1MyHomeScene3D"));
        Assert.True(Active(Main + "ButtonNext"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShapeTabsPartsSlidersResetAndRandom()
    {
        OpenEditor();
        GameHost.Click(Main + "BodyColorButtonHolder/ButtonShowBody");
        GameHost.Click(Body + "Areas/AreaHEAD");
        // The Outline on an area button marks the selected area: only the clicked one has it
        // enabled.
        Assert.True(GameHost.Find(Body + "Areas/AreaHEAD").GetComponent<Outline>().enabled);
        Assert.False(GameHost.Find(Body + "Areas/AreaEARS").GetComponent<Outline>().enabled);
        GameHost.Click(Body + "Areas/AreaEARS");
        GameHost.Click(Body + "EarsParts/Ears1");
        Assert.Equal(1, BodyView.lastEarNum);
        Slide(Body + "SizeSlider", 1.3f);
        Slide(Body + "WidthSlider", 1.2f);
        Assert.Equal(1.3f, BodyView.EarLHolder.localScale.x, 3);
        // A width of 1.2 spreads the ear anchors out from the default 0.5 to 0.3 and 0.7.
        Assert.Equal(0.3f, BodyView.EarLHolder.anchorMin.x, 3);
        Assert.Equal(0.7f, BodyView.EarRHolder.anchorMin.x, 3);
        GameHost.Click(Body + "ResetButton");
        Assert.Equal(1f, BodyView.EarLHolder.localScale.x, 3);
        Assert.Equal(0.5f, BodyView.EarRHolder.anchorMin.x, 3);
        // Reset restores the shape values but keeps the chosen ear part.
        Assert.Equal(1, BodyView.lastEarNum);
        GameHost.Click(Body + "RandomButton");
        Assert.NotEqual(1f, BodyView.TailHolder.localScale.x);
        var headScale = BodyView.HeadHolder.localScale;
        GameHost.Click(Body + "MiniRandomButton");
        Assert.NotEqual(headScale, BodyView.HeadHolder.localScale);
        // Both random buttons change the shape, but neither picks an ear beyond 1 nor a head other
        // than 0.
        Assert.True(BodyView.lastEarNum < 2 && BodyView.lastHeadNum == 0);
        GameHost.Click(Body + "ResetButton");
        GameHost.Click(Body + "Areas/AreaTAIL");
        // After a reset, switching to another area shows that area's size and width at 1 on the
        // sliders.
        Assert.Equal(1f, Find<Slider>(Body + "SizeSlider").value);
        Assert.Equal(1f, Find<Slider>(Body + "WidthSlider").value);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BuyingALockedPartPaysAndUnlocksIt()
    {
        OpenEditor(signedIn: true);
        // Adds 200 coins to the account opened with none, so the balance is 200 when the part is
        // chosen.
        Bank(200, 0);
        GameHost.Click(Main + "BodyColorButtonHolder/ButtonShowBody");
        GameHost.Click(Body + "Areas/AreaHEAD");
        GameHost.Click(Body + "HeadParts/Head3");
        Assert.Equal("200", BodyView.CoinText.text);
        Assert.Equal("Buy x1 Head", Find<Text>(Body + "PartShop/UnlockButt/Desc").text);
        Assert.Equal("60", Find<Text>(Body + "PartShop/UnlockButtPriceArea/Price").text);
        GameHost.Click(Body + "PartShop/ButtMore");
        // ButtMore raises the amount to two, and the price doubles from 60 to 120.
        Assert.Equal("120", Find<Text>(Body + "PartShop/UnlockButtPriceArea/Price").text);
        GameHost.Click(Body + "PartShop/UnlockButt");
        // 200 coins less the price of 120 leaves 80; Until waits for the server's answer to reach
        // DBUserMgr.
        Until(() => DBUserMgr.Instance.Coins == 80);
        GameHost.Frames(1);
        Assert.Equal("Untagged", GameHost.Find(Body + "HeadParts/Head3").tag);
        // Unlocking drops the Locked tag and labels the part with the count now owned; the same
        // count of 2 is stored under the part's key.
        Assert.Equal("x2", Find<Text>(Body + "HeadParts/Head3/Text").text);
        Assert.Equal(3, BodyView.lastHeadNum);
        Assert.Equal("2", Backend.Json("user-data/ownedParts/" + DBUserMgr.Instance.SelfUserId + "/001004003"));
        Assert.Equal("80", BodyView.CoinText.text);
    }

    [Theory]
    [InlineData(50, "HeadParts/Head3")]
    [InlineData(500, "HeadParts/Head6")]
    public void BuyingWithTooFewCoinsOrGemsIsRefused(int coins, string part)
    {
        OpenEditor(signedIn: true, coins: coins);
        GameHost.Click(Main + "BodyColorButtonHolder/ButtonShowBody");
        GameHost.Click(Body + "Areas/AreaHEAD");
        GameHost.Click(Body + part);
        // The buy button is disabled, and the click that follows must not spend anything either.
        Assert.False(Find<Button>(Body + "PartShop/UnlockButt").interactable);
        GameHost.Click(Body + "PartShop/UnlockButt");
        GameHost.Frames(2);
        Assert.Equal(coins, DBUserMgr.Instance.Coins);
        Assert.Equal("Locked", GameHost.Find(Body + part).tag);
        // No owned-parts node is created at all for a refused purchase.
        Assert.Null(Backend.Json("user-data/ownedParts/" + DBUserMgr.Instance.SelfUserId));
    }

    /// <summary>Presses on a part, drags through the screen offsets from its centre, and lets go.</summary>
    void Draw(string part, params (float x, float y)[] path)
    {
        // Offsets are relative to the part's on-screen centre, which Pointer works out through the
        // main camera unless the part is under a Canvas.
        var centre = Pointer.ScreenPointOf(GameHost.Find(Pet + part));
        // Formats a point as "x y" in screen pixels: with the centre at (400, 300), the offset
        // (100, 0) becomes "500 300".
        Func<(float x, float y), string> at = p => (centre.x + p.x) + " " + (centre.y + p.y);
        // The first point presses, each further point drags, and the last point releases, so a
        // one-point path is a tap with no drag.
        GameHost.Down(Pet + part, at(path[0]));
        foreach (var point in path.Skip(1)) GameHost.Drag(Pet + part, at(point));
        // One frame after the release lets the queued pointer actions run before the asserts.
        GameHost.Up(Pet + part, at(path[path.Length - 1]));
        GameHost.Frames(1);
    }

    /// <summary>Moves a slider as a drag does: the area switch before swallows the first change.</summary>
    static void Slide(string path, float value)
    {
        // Invariant culture keeps the decimal point a dot. The first value, 0.01 below the target,
        // is the change that the area switch swallows, so the second, real value is applied.
        GameHost.Type(path, (value - 0.01f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        GameHost.Type(path, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    void OpenColorTools()
    {
        GameHost.Click(Main + "BodyColorButtonHolder/ButtonShowColor");
        // The colour tools come in over time, and 0.6 seconds is allowed before they are used.
        GameHost.Wait(0.6f);
    }

    [Fact]
    public void PencilStrokeUndoesAndRedoesAsOneStep()
    {
        OpenEditor();
        OpenColorTools();
        GameHost.Click(Colors + "selectPencil");
        GameHost.Click(Colors + "SelectDrawLayer/Color2");
        var brown = Find<Image>(Colors + "SelectDrawLayer/Color2").color;
        Draw("HeadHolder/head", (0, 0), (100, 0));
        for (int dx = 0; dx <= 5; dx++) Assert.Equal(brown, Pixel("head", dx, 0));
        // A 100-pixel stroke to the right paints sheet columns 0 to 5 right of the head's centre
        // and not column 6.
        Assert.Equal(Color.white, Pixel("head", 6, 0));
        Assert.True(Find<Button>(Colors + "undoButton").interactable);
        // A single undo clears the whole stroke, so a press, a drag and a release count as one
        // step.
        GameHost.Click(Colors + "undoButton");
        Assert.Equal(Color.white, Pixel("head", 3, 0));
        Assert.True(Find<Button>(Colors + "redoButton").interactable);
        GameHost.Click(Colors + "redoButton");
        Assert.Equal(brown, Pixel("head", 3, 0));
        // Redo is disabled again once the only undone step has been redone.
        Assert.False(Find<Button>(Colors + "redoButton").interactable);
    }

    [Fact]
    public void BucketFillStaysInItsPartAndSparesTheOutlineAndShadow()
    {
        OpenEditor();
        OpenColorTools();
        GameHost.Click(Colors + "selectBucket");
        GameHost.Click(Colors + "SelectDrawLayer/Color5");
        var blue = Find<Image>(Colors + "SelectDrawLayer/Color5").color;
        // Choosing a tool and a colour adds no step, so undo has nothing to take back and stays
        // disabled.
        GameHost.Click(Colors + "undoButton");
        Assert.False(Find<Button>(Colors + "undoButton").interactable);
        Draw("BodyHolder/body", (0, 0));
        Assert.True(Find<Button>(Colors + "undoButton").interactable);
        var r = RectFloat.GetBodyRect("body");
        // The fill spreads from the centre out to (-30, 20), but the black outline pixel, the
        // shadow pixel and the other parts keep their colours.
        Assert.Equal(blue, Pixel("body", 0, 0));
        Assert.Equal(blue, Pixel("body", -30, 20));
        Assert.Equal(Color.black, Sheet.GetPixel((int)r.bodX, (int)r.bodY + 10));
        Assert.Equal(Shadow, Sheet.GetPixel((int)r.bodX + 10, (int)r.bodY + 2));
        Assert.Equal(Color.white, Pixel("head", 0, 0));
        Assert.Equal(Color.white, Pixel("tail", 0, 0));
    }

    [Fact]
    public void ColorToolsFillShadowDropperResetRandomZoomEyesAndHelp()
    {
        OpenEditor();
        OpenColorTools();
        Assert.True(Active(Colors + "SelectFillLayer"));
        var fills = GameHost.Find(Colors + "SelectFillLayer").GetComponentsInChildren<Button>();
        // The fill button is pressed directly rather than through a pointer click; Press only
        // fires on an active, interactable button.
        Engine.Run(fills[1].Press);
        GameHost.Frames(1);
        var tan = fills[1].GetComponent<Image>().color;
        Assert.Equal(tan, Pixel("tail", 0, 0));
        // The pixel 27 below the tail's centre stays in the shadow colour after a fill, and the
        // shadow button then paints it with Color0's colour.
        Assert.Equal(Shadow, Pixel("tail", 0, -27));
        GameHost.Click(Colors + "shadowButton");
        Assert.Equal(Find<Image>(Colors + "SelectDrawLayer/Color0").color, Pixel("tail", 0, -27));
        GameHost.Click(Colors + "selectDropper");
        GameHost.Click(Colors + "SelectDrawLayer/Color4");
        Draw("TailHolder/tail", (0, 0));
        // The dropper puts the tail's tan into the Color0 swatch even though Color4 was selected
        // just before.
        Assert.Equal(tan, Find<Image>(Colors + "SelectDrawLayer/Color0").color);
        GameHost.Click(Colors + "resetButton");
        Assert.Equal(Color.white, Pixel("tail", 0, 0));
        GameHost.Click(Colors + "randomButton");
        GameHost.Click(Colors + "undoButton");
        // Random counts as one undoable step: undoing it returns the tail to the white that reset
        // had left.
        Assert.Equal(Color.white, Pixel("tail", 0, 0));
        GameHost.Click(Colors + "zoomInButton");
        GameHost.Wait(0.3f);
        Assert.True(Active(Colors + "previewObject") && Active(Colors + "zoomOutButton"));
        GameHost.Click(Colors + "eyeButtonHolder/EyeButton");
        // The eye button closes the eyes on the pet itself, not only on the zoomed preview.
        Assert.True(Active(Pet + "EyeballLHolder/eyecloseL"));
        GameHost.Click(Colors + "zoomOutButton");
        GameHost.Wait(0.3f);
        Assert.False(Active(Colors + "previewObject"));
        GameHost.Click(Colors + "HelpToggle");
        Assert.True(Active(Colors + "TutorialArea"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DetailsNameGenderPosesResetAndAutosavedDraft()
    {
        OpenEditor();
        GameHost.Click(Main + "ButtonNext");
        GameHost.Type(Main + "NamingToolBottomHolder/PetName", "Biscuit");
        GameHost.Type(Main + "NamingToolBottomHolder/PetDesc", "Loves naps.");
        var male = Active(Main + "NamingToolBottomHolder/ButtonGenderToggle/icoMale");
        GameHost.Click(Main + "NamingToolBottomHolder/ButtonGenderToggle");
        Assert.NotEqual(male, Active(Main + "NamingToolBottomHolder/ButtonGenderToggle/icoMale"));
        GameHost.Wait(4.5f);
        // The draft is saved after a delay: it is still missing 4.5 seconds after the edits and
        // present by 5.1 seconds.
        Assert.False(PlayerPrefs.HasKey("OfflinePetDraft"));
        GameHost.Wait(0.6f);
        Assert.Contains("\"name\":\"Biscuit\"", PlayerPrefs.GetString("OfflinePetDraft"));
        // The gender toggle flipped the icon, so the saved gender is the opposite of the male
        // icon's first state.
        Assert.Contains("\"gender\":" + (!male).ToString().ToLowerInvariant(), PlayerPrefs.GetString("OfflinePetDraft"));
        GameHost.Click(Main + "NamingToolBottomHolder/ButtonRandName");
        Assert.NotEqual("Biscuit", Find<InputField>(Main + "NamingToolBottomHolder/PetName").text);
        Assert.NotEqual("Loves naps.", Find<InputField>(Main + "NamingToolBottomHolder/PetDesc").text);
        GameHost.Click(Main + "MainToolBottomHolder/SitButton");
        // Trimming the slash gives the pet object itself, which carries the Animator.
        Assert.Equal("sit", Find<Animator>(Pet.TrimEnd('/')).CurrentState());
        // The pose button stays disabled while the pet is in that pose.
        Assert.False(Find<Button>(Main + "MainToolBottomHolder/SitButton").interactable);
        GameHost.Click("Editor/ButtonBack");
        GameHost.Click(Main + "MainToolBottomHolder/ButtonResetPet");
        // Back returns from the naming page to the main tools, where resetting the pet also clears
        // its name.
        Assert.Equal(string.Empty, Find<InputField>(Main + "NamingToolBottomHolder/PetName").text);
    }

    void Publish()
    {
        // The first Next opens naming and the second, with a name typed, opens the publish page;
        // the 0.2-second wait lets it come up before the publish button is clicked.
        GameHost.Click(Main + "ButtonNext");
        GameHost.Type(Main + "NamingToolBottomHolder/PetName", "Biscuit");
        GameHost.Click(Main + "ButtonNext");
        GameHost.Wait(0.2f);
        GameHost.Click("Editor/PublishScene/ButtonePublish");
    }

    [Fact]
    public void PublishSignedOutMakesTheAccountFirstThenStoresThePetAndGoesHome()
    {
        OpenEditor();
        GameHost.Click(Main + "ButtonNext");
        GameHost.Click(Main + "ButtonNext");
        GameHost.Wait(0.2f);
        var picture = Find<Image>("Editor/PublishScene/Screenshot").sprite;
        GameHost.Click("Editor/ButtonBack");
        GameHost.Click(Main + "ButtonNext");
        // The screenshot taken on the first visit is shown again as the same sprite object on a
        // later visit.
        Assert.Same(picture, Find<Image>("Editor/PublishScene/PetImage").sprite);
        GameHost.Click("Editor/ButtonBack");
        GameHost.Click("Editor/ButtonBack");
        Publish();
        // Publishing while signed out first opens the account popup, and the pet is stored only
        // after the account and name exist.
        Until(() => SceneLoaded("CreateAccount_PopUp"));
        GameHost.Frames(1);
        GameHost.Type("CreateAccount/CreateAccPanel/Email", "pip@example.com");
        GameHost.Type("CreateAccount/CreateAccPanel/Password", "secret1");
        GameHost.Type("CreateAccount/CreateAccPanel/PasswordConfirm", "secret1");
        GameHost.Click("CreateAccount/CreateAccPanel/CreateAccountButton");
        Until(() => Active("CreateAccount/NamePanel/Username"));
        GameHost.Type("CreateAccount/NamePanel/Username", "Pip");
        GameHost.Click("CreateAccount/NamePanel/SetName");
        Until(() => SceneLoaded("1MyHomeScene3D"));
        var uid = DBUserMgr.Instance.SelfUserId;
        // The first published pet gets id 1001, and the signed-in user becomes its current owner.
        Assert.Contains("\"name\":\"Biscuit\"", Backend.Json("pet/publishedPet/1001"));
        Assert.Contains("\"currentOwner\":\"" + uid + "\"", Backend.Json("pet/publishedPet/1001"));
        Assert.NotNull(Backend.Json("pet/publishedPet/1001/creationTime"));
        Assert.NotNull(Backend.Json("pet/petAvailability/1001"));
        // The pet is added to the owner's collection with the value "0".
        Assert.Equal("0", Backend.Json("user-data/petCollection/" + uid + "/petIdList/1001"));
        // The pet's picture is uploaded as a PNG file named after the pet's id.
        Assert.True(Backend.Files.ContainsKey("PetSprite/1001.png"));
        Assert.Contains("\"unlockedBody\":\"001001000;001002000;001003000;001004000;001005000;001006000\"", Backend.Json("pet/publishedPet/1001"));
        // The offline draft is removed once the pet is published.
        Assert.False(PlayerPrefs.HasKey("OfflinePetDraft"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LoadingYourPetBringsItsShapeBackAndResetsPartsYouNoLongerOwn()
    {
        OpenEditor(signedIn: true, coins: 200);
        GameHost.Click(Main + "BodyColorButtonHolder/ButtonShowBody");
        GameHost.Click(Body + "Areas/AreaHEAD");
        GameHost.Click(Body + "HeadParts/Head3");
        GameHost.Click(Body + "PartShop/UnlockButt");
        Until(() => BodyView.lastHeadNum == 3);
        Slide(Body + "SizeSlider", 1.25f);
        GameHost.Click("Editor/ButtonBack");
        Publish();
        Until(() => SceneLoaded("1MyHomeScene3D"));
        // The one head bought before is counted 1 until publishing and 0 after it.
        Assert.Equal("0", Backend.Json("user-data/ownedParts/" + DBUserMgr.Instance.SelfUserId + "/001004003"));
        Engine.Run(() => SceneManager.LoadScene("1CreatePetzScene"));
        Until(() => Active(Main + "MainToolTopHolder/ButtonLoadPet"));
        // A freshly opened editor starts from the default shape, not from the published pet.
        Assert.Equal(1f, BodyView.HeadHolder.localScale.x);
        GameHost.Click(Main + "MainToolTopHolder/ButtonLoadPet");
        Until(() => Active("SelectPet/PetList/Biscuit/ButtonSelectPet"));
        GameHost.Click("SelectPet/PetList/Biscuit/ButtonSelectPet");
        // Until waits for the editor to reload with the loaded pet's head scale of 1.25 in place,
        // not just for the scene.
        Until(() => SceneLoaded("1CreatePetzScene") && BodyView != null && BodyView.HeadHolder.localScale.x > 1.2f);
        GameHost.Frames(2);
        Assert.Equal(1.25f, BodyView.HeadHolder.localScale.x, 3);
        // The scale comes back, but the head reverts to part 0 because the account no longer owns
        // head 3.
        Assert.Equal(0, BodyView.lastHeadNum);
    }

    [Fact]
    public void ClosetDressesThePetInTheChosenPiece()
    {
        OpenEditor();
        GameHost.Click(Main + "MainToolBottomHolder/ClosetButton");
        Until(() => Active("PetClothing/Items/collar_red"));
        GameHost.Click("PetClothing/Items/collar_red");
        GameHost.Frames(1);
        // Choosing a piece closes the closet popup.
        Assert.False(SceneLoaded("PetClothing_Popup"));
        Assert.Equal("collar_red", Find<Image>(Pet + "BodyHolder/collarz").sprite.name);
        // The piece is applied to the pet being edited and to its preview alike.
        Assert.Equal("collar_red", Find<Image>("Editor/PreviewPet/BodyHolder/collarz").sprite.name);
    }

    [Fact]
    public void EggScreenShowsTheWallet()
    {
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        Bank(50, 3);
        GameHost.Load("PurchasePetz");
        // The egg screen shows the coins and gems set through Bank.
        Assert.Equal("50", Find<Text>("ChooseEggz/UserCoins").text);
        Assert.Equal("3", Find<Text>("ChooseEggz/UserGems").text);
    }

    [Fact]
    public void PurchaseScreenGoesHomeOrToTheEditor()
    {
        Boot();
        GameHost.Click("HomeUI/NewPetButton");
        GameHost.Frames(1);
        // The timer text is compared word for word, so its exact wording and format are part of
        // what is tested.
        Assert.Equal("Next present in: 3:23:12", Find<Text>("PurchasePetz/TimerText").text);
        GameHost.Click("PurchasePetz/ButtonHome");
        GameHost.Frames(1);
        Assert.Equal("1MyHomeScene3D", SceneManager.GetActiveScene().name);
        // The purchase screen is loaded again directly, because the home button has just left it.
        GameHost.Load("PurchasePetz");
        GameHost.Click("PurchasePetz/ButtonPurchase");
        GameHost.Frames(1);
        Assert.Equal("1CreatePetzScene", SceneManager.GetActiveScene().name);
    }
}
