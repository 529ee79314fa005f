// Scene table: the home (1MyHomeScene3D): the 3D room with its camera, floor, bowls and toys, the pet and coin
// prefabs, and the UI over it (top menu, wallet, the way to the egg screen, toy closet, GIF shot, storage, developer
// keys and readouts).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class SceneTable
{
    /// <summary>
    /// These names are used three ways: as toy button names, as upper-cased labels, and as the case
    /// labels of Toy's switch. A name the switch lacks gives a toy with no AI.
    /// </summary>
    static readonly string[] ClosetToys = { "Ball", "Bone", "BrushCube", "Clock", "PillowCube", "Teddy", "TreatBox" };

    /// <summary>A physical room object: a body, a collider and, for what animates, an Animator; "Sprite" is its first child.</summary>
    static GameObject Thing(GameObject parent, string name, string tag, Vector3 position, bool animated = true)
    {
        // Setting an undefined tag throws, so every tag passed here must exist in the project.
        var go = new GameObject(name) { tag = tag };
        // With a null parent the object stays at the scene root, as the prefabs built here do, and
        // localPosition is then its world position.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        if (animated) go.AddComponent<Animator>();
        // Sprite is the only child Thing adds, which MyHome relies on when it takes GetChild(0) of
        // the pet.
        Child(go, "Sprite").AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// LoadAll returns every sprite in the sheet, and the index picks one; an index past the end
    /// throws.
    /// </summary>
    static Sprite ToySprite(string sheet, int index) { return Resources.LoadAll<Sprite>("Sprites/toyz/" + sheet)[index]; }

    static GameObject Toy(string name)
    {
        // Every toy starts as an animated Thing tagged "Toyz", and the switch then adds the AI
        // matching its name.
        var toy = Engine.Prefab(Thing(null, name, "Toyz", Vector3.zero));
        switch (name)
        {
            case "Ball": toy.AddComponent<BallAI>(); break;
            case "Bone": toy.AddComponent<BoneAI>(); break;
            case "BrushCube": toy.AddComponent<BrushAI>(); break;
            case "Clock": toy.AddComponent<ClockAI>(); break;
            case "PillowCube": toy.AddComponent<PillowAI>(); break;
            case "Teddy": toy.AddComponent<TeddyAI>(); break;
            case "TreatBox":
                // Passing true lets GetComponentInChildren find the Sprite renderer even if that
                // child is inactive.
                toy.GetComponentInChildren<SpriteRenderer>(true).sprite = ToySprite("toy_treatbone", 0);
                // The box builds its own Treat prefab, not animated and tagged "Treatz". It uses
                // sprite 2 of the sheet where the box uses sprite 0, and is handed to TreatBoxAI
                // as treat2spawn.
                var treat = Engine.Prefab(Thing(null, "Treat", "Treatz", Vector3.zero, false));
                treat.AddComponent<TreatAI>();
                treat.GetComponentInChildren<SpriteRenderer>(true).sprite = ToySprite("toy_treatbone", 2);
                toy.AddComponent<TreatBoxAI>().treat2spawn = treat;
                break;
        }
        return toy;
    }

    /// <summary>
    /// Builds the home: the top menu and home page first, then a canvas for the UI, the room, the
    /// camera, the pet and coin prefabs, the toy closet, the GIF shot, storage and the developer
    /// readouts.
    /// </summary>
    static void MyHome()
    {
        var home = new GameObject("MyHome").AddComponent<MyHomeViewController>();
        TopMenu();
        HomePage();
        var ui = new GameObject("HomeUI");
        ui.AddComponent<Canvas>();
        home.UserCoins = Add<Text>(ui, "UserCoins", "0");
        Add<Image>(ui, "Banner").gameObject.AddComponent<WWWDl>();
        // The lambda loads the scene by name, so a scene called "PurchasePetz" must be in the
        // build settings.
        Add<Button>(ui, "NewPetButton", "NEW PET").onClick.AddListener(() => SceneManager.LoadScene("PurchasePetz"));

        // The room, seen by the main camera, which also takes the pointer and pans.
        var room = new GameObject("Room");
        home.PetHolder = room.transform;
        var floor = Child(room, "Floor");
        // The floor is tagged "Ground", put on LayerBG and given a collider. Unlike the room's
        // Things, it gets no Rigidbody.
        floor.tag = "Ground";
        floor.layer = LayerMask.NameToLayer("LayerBG");
        floor.AddComponent<BoxCollider>();
        var sofa = Thing(room, "Sofa", "Platform", new Vector3(6f, 1f, 8f));
        sofa.AddComponent<SofaCusionAI>();
        var food = Thing(room, "FoodCube", "Toyz", new Vector3(-3f, 0.5f, 2f));
        food.GetComponentInChildren<SpriteRenderer>().sprite = ToySprite("toy_food", 0);
        food.AddComponent<FoodAI>();
        var water = Thing(room, "WaterCube", "Toyz", new Vector3(-1.5f, 0.5f, 2f));
        water.GetComponentInChildren<SpriteRenderer>().sprite = ToySprite("toy_water", 0);
        water.AddComponent<WaterAI>();

        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        cameraObject.transform.localPosition = new Vector3(0f, 8f, -16f);
        cameraObject.AddComponent<Camera>();
        var input = cameraObject.AddComponent<InputManager>();
        input.tapSparkle = Child(cameraObject, "tapSparkle").AddComponent<ParticleSystem>();
        // The camera also carries InputManager, with its tap sparkle as a child, and PanCamera
        // with clampEdge 8.
        cameraObject.AddComponent<PanCamera>().clampEdge = 8f;

        // Pets and coins the home makes.
        var pet = Engine.Prefab(Thing(null, "Pet", "Petz", Vector3.zero, false));
        var ai = pet.AddComponent<PetAI>();
        var view = pet.AddComponent<PetImage3DView>();
        var sprite = pet.transform.GetChild(0).gameObject;
        sprite.AddComponent<Animator>();
        var holders = Pet(sprite, Texture2D.blackTexture);
        // Both PetAI and PetImage3DView take every holder by reflection. Each PetHolders key must
        // therefore be a public field on both types, or SetValue throws.
        foreach (var holder in holders)
        {
            typeof(PetAI).GetField(holder.Key).SetValue(ai, holder.Value);
            typeof(PetImage3DView).GetField(holder.Key).SetValue(view, holder.Value);
        }
        // Eye images are found by their part names under the eyeball holders and set on both
        // components by chained assignment.
        ai.eyeL = view.eyeL = (RectTransform)holders["EyeballLHolder"].Find("eyeL");
        ai.eyeR = view.eyeR = (RectTransform)holders["EyeballRHolder"].Find("eyeR");
        ai.Displayname = view.Displayname = Add<Text>(pet, "Displayname");
        home.PetPrefab = pet;
        var coin = home.CoinPrefab = Engine.Prefab(Thing(null, "Coin", "Untagged", Vector3.zero));
        coin.AddComponent<CoinAI>();
        // The coin joins the "Coins" pool through SG.PoolObject.
        coin.AddComponent<SG.PoolObject>().poolName = "Coins";

        // The toy closet: a button for each toy, and the trash zone in the room.
        var closet = Child(room, "ToyCloset").AddComponent<ToyClosetSpawner>();
        closet.transform.localPosition = new Vector3(-10f, 1f, 9f);
        // The closet has a trigger collider and sits inside the room at its set local position.
        closet.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        closet.inputManager = input;
        closet.allToyButtons = new List<GameObject>();
        closet.allToy2Spawn = new List<GameObject>();
        var toyButtons = Child(ui, "ToyButtons");
        var sound = toyButtons.AddComponent<PlaySoundInstance>();
        sound.volume = 0.5f;
        foreach (var name in ClosetToys)
        {
            var button = Add<Button>(toyButtons, name, name.ToUpperInvariant());
            // Two PointerDown entries share one trigger, so a single press both spawns the toy,
            // passing the button object, and plays the sound.
            On(button.gameObject, EventTriggerType.PointerDown, closet, "SpawnDragToy", button.gameObject);
            On(button.gameObject, EventTriggerType.PointerDown, sound, "Play");
            closet.allToyButtons.Add(button.gameObject);
            // Buttons and toy prefabs are added in the same pass, so index i of allToyButtons and
            // of allToy2Spawn name the same toy.
            closet.allToy2Spawn.Add(Toy(name));
        }

        // The GIF shot: a camera that follows a pet, its buttons and the result popup.
        var gifCamera = new GameObject("GifCamera");
        var gif = gifCamera.AddComponent<TakeGifShot>();
        gif.mCamera = gifCamera.AddComponent<Camera>();
        Engine.LeaveEmpty(gif, "pet2follow");
        // The InputManager on the main camera holds the GIF shooter.
        input.takeGifShot = gif;
        var gifUi = Child(ui, "Gif");
        gif.SaveGifButton = Add<Button>(gifUi, "SaveGifButton", string.Empty);
        Add<Image>(gif.SaveGifButton.gameObject, "Image");
        var popup = gif.resultPopup = Child(gifUi, "resultPopup");
        // The result popup starts collapsed at zero y scale.
        popup.transform.localScale = new Vector3(1f, 0f, 1f);
        Add<Text>(popup, "Message");
        gif.resultImage = Add<Image>(popup, "resultImage");
        gif.ShareButton = Add<Button>(popup, "ShareButton", "UPLOAD");
        gif.SaveButton = Add<Button>(popup, "SaveButton", "SAVE");
        gif.closeButton = Add<Button>(popup, "closeButton", "X");
        gif.LinkArea = Child(popup, "LinkArea", false);
        Add<Text>(gif.LinkArea, "DescText");
        gif.BBCodeArea = Add<Button>(popup, "BBCodeArea");
        gif.DirectCodeArea = Add<Button>(popup, "DirectCodeArea");

        Storage(ui, home);

        // Developer keys and readouts.
        var tutorials = Child(ui, "Tutorials").AddComponent<TutorialScript>();
        // Makes 24 hidden texts and stores each in the field Tutorial0 to Tutorial23 by
        // reflection. The text counts from one, so Tutorial0 reads "Tutorial step 1"; a missing
        // field makes SetValue throw.
        for (int i = 0; i < 24; i++)
        {
            var tutorial = Add<Text>(tutorials.gameObject, "Tutorial" + i, "Tutorial step " + (i + 1));
            tutorial.gameObject.SetActive(false);
            typeof(TutorialScript).GetField("Tutorial" + i).SetValue(tutorials, tutorial.gameObject);
        }
        var flairy = Child(ui, "GoodbyeFlairy");
        flairy.AddComponent<Animator>();
        flairy.AddComponent<GoodbyeFlairyScript>();
        var readouts = Child(ui, "DevReadouts");
        readouts.AddComponent<FPSDisplay>();
        // ScreenToWorldPoint is given the food bowl's sprite renderer.
        readouts.AddComponent<ScreenToWorldPoint>().spriteRenderer = food.GetComponentInChildren<SpriteRenderer>();
        // The tap hint carries SelfDestroy with timeToDestroy 5.
        Add<Text>(ui, "TapHint", "Double-tap the floor to call your petz!").gameObject.AddComponent<SelfDestroy>().timeToDestroy = 5f;
    }

    /// <summary>The storage screen: the active and stored pet lists, slots to buy, and the abandon popup.</summary>
    static void Storage(GameObject ui, MyHomeViewController home)
    {
        var open = Add<Button>(ui, "StorageButton", "STORAGE");
        var storage = Child(ui, "Storage", false);
        // The STORAGE button calls SetActive(true) on the storage object, and its X button calls
        // SetActive(false).
        open.onClick.AddPersistentListener(storage, "SetActive", true);
        Add<Button>(storage, "CloseStorage", "X").onClick.AddPersistentListener(storage, "SetActive", false);
        var helper = storage.AddComponent<PetzCollectionHelper>();
        var lists = storage.AddComponent<ReorderableListExtend>();
        storage.AddComponent<ReorderableListEventSorter>();
        lists.activePetzCount = Add<Text>(storage, "ActivePetzCount");
        // One Text serves both as the list's stored count and as the helper's StoredPetzText.
        lists.storedPetzCount = helper.StoredPetzText = Add<Text>(storage, "StoredPetzCount");
        lists.ListContentHolder = Child(storage, "ActiveList");
        lists.OtherListHolder = Child(storage, "StoredList");
        // The home's active and stored lists are the same holders the reorderable lists use.
        home.ActivePetList = lists.ListContentHolder.transform;
        home.StoredPetList = lists.OtherListHolder.transform;
        var entry = Engine.Prefab(new GameObject("StoredPet"));
        entry.AddComponent<ReorderableListElement>();
        Add<Button>(entry, "PetPreview");
        home.StoredPetPrefab = entry;

        helper.CoinText = Add<Text>(storage, "CoinText");
        helper.GemText = Add<Text>(storage, "GemText");
        helper.AddPetSlot = Add<Button>(storage, "AddPetSlot", "+ SLOT");
        var buy = helper.AddPetSlotPopup = Child(storage, "AddPetSlotPopup", false);
        helper.BuyPetSlot = Add<Button>(buy, "BuyPetSlot");
        // As in the part shop, the buy button's first child is renamed "Desc"; GetChild(0) throws
        // if Add gave it none.
        helper.BuyPetSlot.transform.GetChild(0).name = "Desc";
        helper.PriceText = Add<Text>(buy, "PriceText");
        helper.ButtLess = Add<Button>(buy, "ButtLess", "-");
        helper.ButtMore = Add<Button>(buy, "ButtMore", "+");
        helper.ClosePetSlotPopup = Add<Button>(buy, "ClosePetSlotPopup", "X");

        var abandon = helper.AbandonDetectArea = Child(storage, "AbandonDetectArea");
        Add<Text>(abandon, "Label", "RELEASE");
        Add<Image>(abandon, "Icon");
        // Three entries share one trigger: enter and exit pair setAbandonPet with unAbandonpet,
        // and only a drop calls triggerAbandonPetPopup.
        On(abandon, EventTriggerType.PointerEnter, helper, "setAbandonPet");
        On(abandon, EventTriggerType.PointerExit, helper, "unAbandonpet");
        On(abandon, EventTriggerType.Drop, helper, "triggerAbandonPetPopup");
        var popup = helper.AbandonPopup = Child(storage, "AbandonPopup", false);
        helper.AbandonText = Add<Text>(popup, "AbandonText");
        helper.ConfirmAbandonButton = Add<Button>(popup, "ConfirmAbandonButton", "RELEASE");
        helper.CloseAbandonPopup = Add<Button>(popup, "CloseAbandonPopup", "KEEP");
    }

    /// <summary>A 2D pet view on the title screen: the dog's AI, its animator, and clickable body parts.</summary>
    static void TitleDog(GameObject parent, string name, bool mirror)
    {
        var root = Child(parent, name);
        var receiver = root.AddComponent<PetBodyEventReceiver>();
        var dog = Child(root, "Dog");
        // Typed as MonoBehaviour so that either AI type, chosen by mirror, can be the target of
        // the tap entries below.
        MonoBehaviour ai = mirror ? (MonoBehaviour)dog.AddComponent<PetMirrorAIFixed>() : dog.AddComponent<PetAIFixed>();
        var sprite = Child(dog, "Sprite");
        sprite.AddComponent<Animator>();
        sprite.AddComponent<PetTrigger>();
        foreach (var part in new[] { "head", "body", "tail" })
        {
            var image = Add<Image>(sprite, part);
            // Head, body and tail each call tapPet on the AI. Each router's PetParent is the root
            // that carries PetBodyEventReceiver.
            On(image.gameObject, EventTriggerType.PointerDown, ai, "tapPet");
            image.gameObject.AddComponent<PetBodyPartEventRouter>().PetParent = root;
        }
    }
}
