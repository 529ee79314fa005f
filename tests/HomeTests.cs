/*
 * Drives the home room through simulated taps, holds, drags, contacts and key presses, then checks
 * what the pets, toys, storage, coin bank, GIF recorder and title-screen dog show afterwards. Each
 * test starts from a fresh home or title screen built by the shared GameTest helpers. State is
 * read back in several ways: from scene objects by hierarchy path, from animator play and trigger
 * histories, from the backend's stored JSON and, through reflection, from private fields. Waits
 * are given in game seconds or frames, and the assertions depend on those spacings between input
 * steps.
 */
using System.Linq;
using System.Reflection;
using Firebase;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class HomeTests : GameTest
{
    /// <summary>
    /// Resolves a pet's PetAI by its object name under Room, so the pet names passed to
    /// HomeWithPets double as lookup keys.
    /// </summary>
    static PetAI Ai(string pet) { return Find<PetAI>("Room/" + pet); }
    /// <summary>
    /// Reads a field by name with reflection, public or not, so tests can check state that
    /// PetAI-style classes keep private; a missing name makes GetField return null and GetValue
    /// throw, and a field of another type fails the cast.
    /// </summary>
    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    [Fact]
    public void ActivePetsComeIntoTheRoomAndLiveOnTheirOwn()
    {
        HomeWithPets("Biscuit", "Mochi");
        Assert.Equal("Biscuit", Find<Text>("Room/Biscuit/Displayname").text);
        Assert.Equal(1001, Ai("Biscuit").petInfo.PetId);
        var start = Ai("Mochi").transform.position;
        // Twelve game seconds of no input must be enough for the pet to switch animations, tire
        // and move by itself.
        GameHost.Wait(12f);
        var played = Find<Animator>("Room/Mochi/Sprite").Played;
        // The failure message joins every played state name, so a pet stuck in one or two loops
        // shows what it did play.
        Assert.True(played.Distinct().Count() >= 3, string.Join(",", played));
        // Energy is only required to be below 100 after the wait, not to have reached any
        // particular value.
        Assert.True(Ai("Mochi").statEnergy < 100f);
        Assert.NotEqual(start, Ai("Mochi").transform.position);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AtMostThreePetsAreActiveAndTheRestStored()
    {
        HomeWithPets("A", "B", "C", "D");
        // Four pets go in but only three objects carry the Petz tag, so the fourth never enters
        // the room.
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Petz").Length);
        GameHost.Click("HomeUI/StorageButton");
        GameHost.Wait(0.2f);
        // The storage panel counts the three active pets against a cap of three, and the one left
        // over against a cap of six.
        Assert.Equal("ACTIVE PETZ 3/3", Find<Text>("HomeUI/Storage/ActivePetzCount").text);
        Assert.Equal("STORED PETZ 1/6", Find<Text>("HomeUI/Storage/StoredPetzCount").text);
    }

    [Fact]
    public void TapBarksHoldBrushesAndDropsACoinThatPicksUpIntoTheBank()
    {
        HomeWithPets("Biscuit");
        GameHost.Tap("Room/Biscuit");
        // A single tap plays the quick bark immediately, before any wait.
        Assert.Equal("quickbark", Find<Animator>("Room/Biscuit/Sprite").CurrentState());
        GameHost.Wait(0.5f);
        // This press is held 0.3 seconds, and the pet switches to the petting state while the
        // finger is still down.
        GameHost.Down("Room/Biscuit");
        GameHost.Wait(0.3f);
        Assert.Equal("idlepet", Find<Animator>("Room/Biscuit/Sprite").CurrentState());
        GameHost.Up();
        // Releasing after the hold is what spawns the coin.
        Assert.True(Active("Room/Coin"));
        GameHost.Tap("Room/Coin");
        // The coin count is updated asynchronously, so the test waits for it and then gives the UI
        // one frame to redraw the label.
        Until(() => DBUserMgr.Instance.Coins == 1);
        GameHost.Frames(1);
        Assert.Equal("1", Find<Text>("HomeUI/UserCoins").text);
        // The bank record holds both currencies, so one coin and zero gems is written as a single
        // JSON object.
        Assert.Equal("{\"coins\":1,\"gems\":0}", Backend.Json("user-data/bank/" + DBUserMgr.Instance.SelfUserId));
        GameHost.Wait(0.6f);
        // The coin object stays active briefly after pickup and is gone 0.6 seconds later.
        Assert.False(Active("Room/Coin"));
    }

    [Fact]
    public void NoCoinForAPetTheUserDoesNotOwn()
    {
        HomeWithPets("Biscuit");
        // With the owner changed, the same hold still plays the petting state but must not spawn a
        // coin.
        Ai("Biscuit").petInfo.CurrentOwner = "someone else";
        GameHost.Down("Room/Biscuit");
        GameHost.Wait(0.3f);
        GameHost.Up();
        // Only the last state ending in pet is compared, so other animations played around the
        // hold do not matter.
        Assert.Equal("idlepet", Find<Animator>("Room/Biscuit/Sprite").Played.Last(s => s.EndsWith("pet")));
        Assert.False(Active("Room/Coin"));
    }

    [Fact]
    public void DraggedPetFallsAndLandsAndDoubleTapCallsThePets()
    {
        HomeWithPets("Biscuit");
        GameHost.Down("Room/Biscuit");
        // The press followed by two drags lifts the pet; the second drag moves over the floor,
        // which is where the held pet is positioned.
        GameHost.Drag("Room/Biscuit", "700 1000");
        GameHost.Drag("Room/Floor", "800 900");
        Assert.True(Ai("Biscuit").didPickUp);
        // While held the pet sits at height 1.5, whatever the drag point's screen y.
        Assert.Equal(1.5f, Ai("Biscuit").transform.position.y);
        GameHost.Drag("Room/Floor", "900 900");
        GameHost.Up("Room/Floor", "900 900");
        Assert.Equal("falling", Find<Animator>("Room/Biscuit/Sprite").CurrentState());
        // Releasing after movement throws the pet, so at least one force is recorded on its
        // rigidbody.
        Assert.NotEmpty(Find<Rigidbody>("Room/Biscuit").Forces);
        GameHost.Touch("Room/Biscuit", "Room/Floor");
        // Contact with the floor switches the falling state to the landing state.
        Assert.Equal("drop", Find<Animator>("Room/Biscuit/Sprite").CurrentState());
        GameHost.Part("Room/Biscuit", "Room/Floor");
        GameHost.Wait(1f);
        var camera = GameHost.Find("Main Camera").transform;
        GameHost.Down("Room/Floor", "500 500");
        GameHost.Drag("Room/Floor", "300 500");
        // Dragging on the empty floor from x 500 to x 300 moves the camera toward positive x.
        Assert.True(camera.position.x > 0f);
        GameHost.Up("Room/Floor", "300 500");
        GameHost.Tap("Room/Floor", "540 500");
        GameHost.Tap("Room/Floor", "540 500");
        // Two taps at the same spot count as a double tap, which only shows up in the private
        // userDoubleClicked flag.
        Assert.True(Field<bool>(Ai("Biscuit"), "userDoubleClicked"));

        // A pet held still before its release is not thrown, however long ago the press began.
        GameHost.Wait(3f);
        // The recorded forces are cleared so that Single below sees only the force from this one
        // release.
        Find<Rigidbody>("Room/Biscuit").Forces.Clear();
        GameHost.Down("Room/Biscuit");
        GameHost.Wait(0.1f);
        GameHost.Drag("Room/Biscuit", "700 1000");
        GameHost.Drag("Room/Floor", "700 900");
        GameHost.Wait(0.2f);
        GameHost.Up("Room/Floor", "700 900");
        // The pointer stops at 700 900 and then rests 0.2 seconds before release, so the throw
        // force must be exactly zero.
        Assert.Equal(Vector3.zero, Find<Rigidbody>("Room/Biscuit").Forces.Single());

        // A call whose second tap lands where nothing is hit still leaves the pet free to act.
        GameHost.Touch("Room/Biscuit", "Room/Floor");
        GameHost.Wait(3f);
        GameHost.Tap("Room/Floor", "540 500");
        // The second tap goes to the room at a different point, so the double tap is started but
        // not completed on the floor.
        GameHost.Tap("Room", "540 900");
        var played = Find<Animator>("Room/Biscuit/Sprite").Played.Count;
        GameHost.Wait(20f);
        // The pet must keep playing new animations over 20 seconds after that half-finished call.
        Assert.True(Find<Animator>("Room/Biscuit/Sprite").Played.Count > played);
    }

    [Fact]
    public void ABowlKeepsItsLevelThroughDrinksLandingsAndADropDuringItsLandingFrame()
    {
        // No pets are spawned, so nothing drinks from the bowl except the direct minusFood call.
        HomeWithPets();
        var bowl = GameHost.Find("Room/WaterCube").GetComponentInChildren<SpriteRenderer>();
        // minusFood runs through Engine.Run so it executes inside the game loop rather than on the
        // test thread.
        Engine.Run(() => GameHost.Find("Room/WaterCube").GetComponent<WaterAI>().minusFood());
        GameHost.Touch("Room/WaterCube", "Room/Floor");
        GameHost.Wait(0.3f);
        // After the lowered bowl lands, its sprite shows the reduced level.
        Assert.Equal("toy_water_1", bowl.sprite.name);
        GameHost.Part("Room/WaterCube", "Room/Floor");
        GameHost.Down("Room/WaterCube");
        GameHost.Drag("Room/Floor", "500 700");
        GameHost.Up("Room/Floor", "500 700");
        // This landing is followed at once by Part and a new press and drop, with no wait, so the
        // next drop starts in the same frame as the landing.
        GameHost.Touch("Room/WaterCube", "Room/Floor");
        GameHost.Part("Room/WaterCube", "Room/Floor");
        GameHost.Down("Room/WaterCube");
        GameHost.Drag("Room/Floor", "500 690");
        GameHost.Up("Room/Floor", "500 690");
        GameHost.Touch("Room/WaterCube", "Room/Floor");
        GameHost.Wait(0.3f);
        // After two more drops the sprite must still match the level set after the first landing.
        Assert.Equal("toy_water_1", bowl.sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ToysComeFromTheClosetAndGoToTheTrashAndTheTreatBoxFeedsAPet()
    {
        HomeWithPets("Biscuit");
        GameHost.Down("HomeUI/ToyButtons/Ball");
        // Pressing the toy button spawns the ball at once, before the drag places it.
        Assert.True(Active("Room/Ball"));
        GameHost.Drag("Room/Floor", "500 700");
        GameHost.Up("Room/Floor", "500 700");
        GameHost.Down("Room/Ball");
        // The ball is released while touching the closet, and one frame later it is deactivated.
        GameHost.Touch("Room/Ball", "Room/ToyCloset");
        GameHost.Up();
        GameHost.Frames(1);
        Assert.False(Active("Room/Ball"));

        GameHost.Down("HomeUI/ToyButtons/TreatBox");
        // The treat box is taken from its button and released straight onto the floor, with no
        // drag in between.
        GameHost.Up("Room/Floor", "500 700");
        GameHost.Touch("Room/TreatBox", "Room/Floor");
        // The box must settle for 0.7 seconds after landing before a tap opens it and makes a
        // treat appear.
        GameHost.Wait(0.7f);
        GameHost.Tap("Room/TreatBox");
        Assert.True(Active("Room/Treat"));
        GameHost.Down("Room/Treat");
        GameHost.Drag("Room/Floor", "500 650");
        GameHost.Up("Room/Floor", "500 650");
        var treat = GameHost.Find("Room/Treat");
        float before = 0f;
        // Each check records the pet's fatness while the treat still exists, so when the treat
        // becomes null, before holds the value just prior to eating.
        Until(() =>
        {
            var eaten = treat == null;
            if (!eaten) before = Ai("Biscuit").statFatness;
            return eaten;
        }, 30f);
        // Eating one treat adds exactly 6 to fatness; the float comparison is exact.
        Assert.Equal(before + 6f, Ai("Biscuit").statFatness);
    }

    [Fact]
    public void PetsPettedForCoinsKeepActingAndFightOverAToy()
    {
        var pets = new[] { "Biscuit", "Mochi" };
        HomeWithPets(pets);
        // Forty rounds of a 0.3-second hold on each pet, with any coin collected, wear the pets'
        // stats down.
        for (int i = 0; i < 40; i++)
            foreach (var pet in pets)
            {
                GameHost.Down("Room/" + pet);
                GameHost.Wait(0.3f);
                GameHost.Up();
                if (Active("Room/Coin")) GameHost.Tap("Room/Coin");
            }
        var food = GameHost.Find("Room/FoodCube");
        // The food cube's tag turns to Using once a pet is eating from it; this can take up to 120
        // game seconds.
        Until(() => food.tag == "Using", 120f);
        foreach (var pet in pets)
        {
            GameHost.Down("Room/" + pet);
            GameHost.Wait(0.3f);
            GameHost.Up();
        }
        for (int minute = 0; minute < 4; minute++)
        {
            // Each entry pairs a pet's position with its played-animation count, so the tuple
            // changes if the pet moved or animated.
            var before = pets.Select(p => (Ai(p).transform.position, Find<Animator>("Room/" + p + "/Sprite").Played.Count)).ToArray();
            GameHost.Wait(60f);
            var after = pets.Select(p => (Ai(p).transform.position, Find<Animator>("Room/" + p + "/Sprite").Played.Count)).ToArray();
            // Every pet must have changed in each of the four one-minute windows, so none stalls
            // after heavy petting.
            for (int p = 0; p < pets.Length; p++) Assert.NotEqual(before[p], after[p]);
        }
        GameHost.Down("HomeUI/ToyButtons/Ball");
        GameHost.Drag("Room/Floor", "500 700");
        GameHost.Up("Room/Floor", "500 700");
        GameHost.Touch("Room/Ball", "Room/Floor");
        // The ball dropped on the floor must start a fight within 600 seconds, and every fight
        // must end within 20 seconds after that.
        Until(() => pets.Any(p => Ai(p).isFighting), 600f);
        Until(() => pets.All(p => !Ai(p).isFighting), 20f);
        GameHost.Wait(1f);
        // After the fight exactly one pet shows the ball as its own child.
        Assert.Single(pets, p => Active("Room/" + p + "/Ball"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StorageSellsSlotsForCoinsAndRefusesWithoutThem()
    {
        HomeWithPets("Biscuit");
        // With 60 coins the base price can be paid once, but the raised price cannot.
        Bank(60, 0);
        GameHost.Click("HomeUI/StorageButton");
        GameHost.Click("HomeUI/Storage/AddPetSlot");
        Assert.Equal("50", Find<Text>("HomeUI/Storage/AddPetSlotPopup/PriceText").text);
        GameHost.Click("HomeUI/Storage/AddPetSlotPopup/ButtMore");
        // ButtMore raises the displayed price from 50 to 120.
        Assert.Equal("120", Find<Text>("HomeUI/Storage/AddPetSlotPopup/PriceText").text);
        GameHost.Click("HomeUI/Storage/AddPetSlotPopup/BuyPetSlot");
        Assert.Equal("Not Enough Coinz", Find<Text>("HomeUI/Storage/AddPetSlotPopup/BuyPetSlot/Desc").text);
        // The refused purchase shows the message and leaves the wallet at 60.
        Assert.Equal(60, DBUserMgr.Instance.Coins);
        GameHost.Click("HomeUI/Storage/AddPetSlotPopup/ButtLess");
        GameHost.Click("HomeUI/Storage/AddPetSlotPopup/BuyPetSlot");
        Until(() => DBUserMgr.Instance.PetSlots == 7);
        GameHost.Frames(2);
        // Buying at 50 leaves 60 - 50 = 10 coins, and PetSlots becomes 7 both locally and in the
        // backend.
        Assert.Equal(10, DBUserMgr.Instance.Coins);
        Assert.Equal("7", Backend.Json("user-data/petSlots/" + DBUserMgr.Instance.SelfUserId));
        Assert.False(Active("HomeUI/Storage/AddPetSlotPopup"));
        GameHost.Down("HomeUI/Storage/ActiveList/Biscuit/PetPreview");
        GameHost.Drag("HomeUI/Storage/AbandonDetectArea");
        // While the preview is dragged over the abandon area its label turns red, before release.
        Assert.Equal(Color.red, Find<Text>("HomeUI/Storage/AbandonDetectArea/Label").color);
        GameHost.Up("HomeUI/Storage/AbandonDetectArea");
        GameHost.Frames(1);
        // Dropping the preview there opens a confirmation that names the pet's breed and pronoun.
        Assert.Equal("Release Pup? You will never see her again.", Find<Text>("HomeUI/Storage/AbandonPopup/AbandonText").text);
        Assert.True(Active("HomeUI/Storage/AbandonPopup"));
        GameHost.Click("HomeUI/Storage/AbandonPopup/CloseAbandonPopup");
        Assert.False(Active("HomeUI/Storage/AbandonPopup"));
    }

    [Fact]
    public void GifIsRecordedSavedSharedAndItsLinkCopied()
    {
        HomeWithPets("Biscuit");
        GameHost.Wait(0.6f);
        GameHost.Click("HomeUI/Gif/SaveGifButton");
        // The save button stays disabled while recording.
        Assert.False(Find<Button>("HomeUI/Gif/SaveGifButton").interactable);
        GameHost.Wait(2.8f);
        // After 2.8 seconds exactly one GIF has been saved, under the first recording name.
        Assert.Equal("ProGif/recording_1.gif", ProGifManager.Saved.Keys.Single());
        // The capture camera covers the full screen.
        Assert.Equal(new Rect(0, 0, Screen.width, Screen.height), Find<Camera>("GifCamera").pixelRect);
        // A y scale of 1 means the result popup has been shown.
        Assert.Equal(1f, GameHost.Find("HomeUI/Gif/resultPopup").transform.localScale.y);
        GameHost.Click("HomeUI/Gif/resultPopup/ShareButton");
        Assert.Equal("https://gifs.example/recording_1.gif", Find<Text>("HomeUI/Gif/resultPopup/DirectCodeArea/Text").text);
        // The upload request carries an owner tag built from the signed-in user's display name.
        Assert.Contains("owner_Pip", GiphyManager.Uploads.Single());
        GameHost.Click("HomeUI/Gif/resultPopup/BBCodeArea");
        // Clicking the BB code area copies the shared link wrapped in img tags.
        Assert.Equal("[img]https://gifs.example/recording_1.gif[/img]", UniClipboard.GetText());
        Assert.Equal("Copied to Clipboard!", Find<Text>("HomeUI/Gif/resultPopup/LinkArea/DescText").text);
        GameHost.Click("HomeUI/Gif/resultPopup/SaveButton");
        GameHost.Frames(2);
        // Saving to the device gallery stores the file under the recording's name.
        Assert.StartsWith("Gallery/TalroTix/recording_1", MobileMedia.SavedPaths.Single());
    }

    [Fact]
    public void AGifRecordedWhileSigningInStopsAndIsSaved()
    {
        Boot();
        // Recording starts on the title screen and keeps running while the account is created.
        GameHost.Click("HomeUI/Gif/SaveGifButton");
        CreateAccount("pip@example.com", "secret1", "Pip");
        GameHost.Wait(2.5f);
        Assert.Equal("ProGif/recording_1.gif", ProGifManager.Saved.Keys.Single());
        // The save completes despite the scene change, and the button is enabled again afterwards.
        Assert.True(Find<Button>("HomeUI/Gif/SaveGifButton").interactable);
    }

    [Fact]
    public void TitleDogsIdleBarkOnTapGetPettedOnHoldAndHearWhichPartWasClicked()
    {
        Boot();
        const string Dog = "StartGame/Dog2D/Dog/Sprite/";
        var animator = Find<Animator>("StartGame/Dog2D/Dog/Sprite");
        GameHost.Wait(3f);
        // With no input the title dog starts animating within three seconds.
        Assert.True(animator.Played.Count > 0);
        GameHost.Wait(5f);
        GameHost.Tap(Dog + "head");
        Assert.Equal("quickbark", animator.Played.Last(s => s == "quickbark"));
        Assert.Contains("PetTrigger", animator.Triggers);
        // The body-event receiver records which named body part was clicked, here the head.
        Assert.Equal("head", Find<PetBodyEventReceiver>("StartGame/Dog2D").LastClickedPart.name);
        GameHost.Wait(1f);
        GameHost.Down(Dog + "tail");
        GameHost.Wait(0.4f);
        GameHost.Up();
        // A 0.4-second hold on the tail counts as petting and shows hearts.
        Assert.Contains("displayhearts", animator.Played);

        // A hold during a roll ends it once: no second finish plays after the dog has stood up.
        Until(() => Field<int>(Find<PetAIFixed>("StartGame/Dog2D/Dog"), "rollingState") == 2, 120f);
        GameHost.Down(Dog + "body");
        GameHost.Wait(0.4f);
        GameHost.Up();
        GameHost.Wait(8f);
        var rolls = animator.Played.Where(s => s == "startroll" || s == "finishroll").ToList();
        // Among roll start and finish states, no two finish states may appear back to back.
        for (int i = 1; i < rolls.Count; i++) Assert.False(rolls[i] == "finishroll" && rolls[i - 1] == "finishroll");
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DeveloperKeysShowTutorialsAndWaveGoodbyeAndReadoutsDraw()
    {
        HomeWithPets();
        // Alpha2 opens the first tutorial and Escape closes it.
        GameHost.Key("Alpha2");
        Assert.True(Active("HomeUI/Tutorials/Tutorial1"));
        GameHost.Key("Escape");
        Assert.False(Active("HomeUI/Tutorials/Tutorial1"));
        GameHost.Key("C");
        Assert.Contains("GoodbyeFlairy", Find<Animator>("HomeUI/GoodbyeFlairy").Triggers);
        // Both on-screen readouts are drawn as GUI labels: one ends with the fps figure, the other
        // starts with the screen size.
        Assert.Contains(GUI.Labels, l => l.EndsWith(" fps)"));
        Assert.Contains(GUI.Labels, l => l.StartsWith("Screen pixels: 1080:1920"));
    }
}
