// Scene table: the pet editor (1CreatePetzScene) and the screens it opens (SelectPet, PetClothing_Popup), and the
// purchase screen. The pet's parts are images cut from the sheet by RectFloat's rects; each part list holds eight
// versions (part ids "001" + type + version), the first free (the first two for ears), the others sold.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Number of buttons PartList makes for every part type, so all part lists have the same
    /// length.
    /// </summary>
    public const int PartVersions = 8;
    /// <summary>
    /// Resources folder holding both the pet sheet texture and its parts sprite; file names are
    /// appended to it.
    /// </summary>
    const string PetSheets = "Sprites/samplepetz/puppytest/";

    /// <summary>The holders of a pet and the sheet parts each holds.</summary>
    public static readonly Dictionary<string, string[]> PetHolders = new Dictionary<string, string[]>
    {
        { "EarRHolder", new[] { "earR" } },
        { "EarLHolder", new[] { "earL" } },
        { "HeadHolder", new[] { "head" } },
        { "FaceHolder", new[] { "eyeball" } },
        { "EyeballRHolder", new[] { "eyelidR", "eyeblinkR", "eyecloseR", "eyeR" } },
        { "EyeballLHolder", new[] { "eyelidL", "eyeblinkL", "eyecloseL", "eyeL" } },
        { "MouthHolder", new[] { "mouth", "tongue" } },
        { "BodyHolder", new[] { "body" } },
        { "LegRHolder", new[] { "legR" } },
        { "LegLHolder", new[] { "legL" } },
        { "ArmRHolder", new[] { "armR" } },
        { "ArmLHolder", new[] { "armL" } },
        { "TailHolder", new[] { "tail" } },
    };

    /// <summary>
    /// Looks up the named rect through RectFloat.GetBodyRect and cuts that area of the sheet into a
    /// centre-pivoted sprite. The sprite is named after the rect, so each image's sprite carries
    /// its part name.
    /// </summary>
    static Sprite Cut(Texture2D sheet, string rectName)
    {
        var r = RectFloat.GetBodyRect(rectName);
        var sprite = Sprite.Create(sheet, new Rect(r.bodX, r.bodY, r.bodW, r.bodH), new Vector2(0.5f, 0.5f));
        sprite.name = rectName;
        return sprite;
    }

    /// <summary>A pet: its holders under parent, each with its part images cut from the sheet, and a collar.</summary>
    static Dictionary<string, RectTransform> Pet(GameObject parent, Texture2D sheet, System.Action<Image> eachPart = null)
    {
        var holders = new Dictionary<string, RectTransform>();
        // Holders are made in the order PetHolders enumerates them, and each holder's parts in
        // array order. Within a holder, later parts therefore draw over earlier ones.
        foreach (var holder in PetHolders)
        {
            var go = Child(parent, holder.Key);
            // The cast assumes Child gives the object a RectTransform; any other Transform makes
            // it throw InvalidCastException.
            holders[holder.Key] = (RectTransform)go.transform;
            foreach (var part in holder.Value)
            {
                var image = Add<Image>(go, part);
                image.sprite = Cut(sheet, part);
                // Closed and blinking eye images start inactive, so a fresh pet shows open eyes.
                // All other parts, eyelids included, start active.
                image.gameObject.SetActive(!part.StartsWith("eyeclose") && !part.StartsWith("eyeblink"));
                // eachPart sees each image after its sprite and visibility are set. With a null
                // callback the parts are only built.
                eachPart?.Invoke(image);
            }
        }
        // The collar is added after every part, so it is the last child of BodyHolder. Its
        // "Clothing" tag, like every tag set here, must exist in the project's tag list or Unity
        // throws.
        var collar = Add<Image>(holders["BodyHolder"].gameObject, "collarz");
        collar.tag = "Clothing";
        return holders;
    }

    static Button Tool(GameObject parent, string name, string label = null)
    {
        // ?? only replaces null, so string.Empty gives a blank button. Passing no label shows the
        // name upper-cased, so "undoButton" would read "UNDOBUTTON".
        var button = Add<Button>(parent, name, label ?? name.ToUpperInvariant());
        button.gameObject.AddComponent<Outline>();
        return button;
    }

    static Slider ValueSlider(GameObject parent, string name)
    {
        var slider = Add<Slider>(parent, name);
        // The range is 0.5 to 1.5 around a start of 1. The "1.00" text only matches that start and
        // is not bound to the slider here.
        slider.minValue = 0.5f;
        slider.maxValue = 1.5f;
        slider.value = 1f;
        Add<Text>(slider.gameObject, "Value", "1.00");
        return slider;
    }

    /// <summary>
    /// Builds the pet editor: the main page, the pet with drawing tools, colour tools, body tools,
    /// the publish screen and a preview, and wires the controllers to each other. The shared
    /// context, animator and colour controller are made before the pet, so the per-part callback
    /// can hand them to every PencilTool.
    /// </summary>
    static void Editor()
    {
        // Everything below depends on this texture. If it is not found, sheet is null, and both
        // the whole-sheet sprite and every cut part fail with a NullReferenceException.
        var sheet = Resources.Load<Texture2D>(PetSheets + "pupsprite");
        var editor = new GameObject("Editor").AddComponent<EditPetAllViewController>();
        var root = editor.gameObject;

        var main = editor.MainPage = Child(root, "MainPage");
        var top = Child(main, "MainToolTopHolder");
        editor.MainToolTopHolder = (RectTransform)top.transform;
        editor.ButtonHome = Add<Button>(top, "ButtonHome", "HOME");
        editor.ButtonCoin = Add<Button>(top, "ButtonCoin", "0");
        editor.ButtonGem = Add<Button>(top, "ButtonGem", "0");
        editor.ButtonLoadPet = Add<Button>(top, "ButtonLoadPet", "LOAD");
        editor.ButtonLoadPet.gameObject.SetActive(false);
        var bodyColor = Child(main, "BodyColorButtonHolder");
        editor.BodyColorButtonHolder = (RectTransform)bodyColor.transform;
        editor.ButtonShowBody = Add<Button>(bodyColor, "ButtonShowBody", "BODY");
        editor.ButtonShowColor = Add<Button>(bodyColor, "ButtonShowColor", "COLOR");
        var bottom = Child(main, "MainToolBottomHolder");
        editor.MainToolBottomHolder = (RectTransform)bottom.transform;
        editor.ButtonCustomize = Add<Button>(bottom, "ButtonCustomize", "CUSTOMIZE");
        editor.ButtonRandPet = Add<Button>(bottom, "ButtonRandPet", "RANDOM PET");
        editor.ButtonResetPet = Add<Button>(bottom, "ButtonResetPet", "RESET PET");
        editor.ButtonNext = Add<Button>(main, "ButtonNext", "NEXT");
        editor.IdleButton = Add<Button>(bottom, "IdleButton", "IDLE");
        editor.SitButton = Add<Button>(bottom, "SitButton", "SIT");
        editor.DownButton = Add<Button>(bottom, "DownButton", "WALK");
        var closet = Child(root, "Closet").AddComponent<ClothesClosetViewController>();
        // The closet controller lives on its own child of the root, and the CLOSET button calls
        // its openClothesCloset.
        Add<Button>(bottom, "ClosetButton", "CLOSET").onClick.AddPersistentListener(closet, "openClothesCloset");
        var naming = Child(main, "NamingToolBottomHolder");
        // Naming tools start collapsed at zero y scale while the main tools show.
        naming.transform.localScale = new Vector3(1f, 0f, 1f);
        editor.NamingToolBottomHolder = (RectTransform)naming.transform;
        editor.PetName = Add<InputField>(naming, "PetName");
        editor.DescText = Add<Text>(naming, "DescText", "DESCRIPTION").gameObject;
        editor.PetDesc = Add<InputField>(naming, "PetDesc");
        editor.ButtonRandName = Add<Button>(naming, "ButtonRandName", "RANDOM NAME");
        editor.ButtonGenderToggle = Add<Button>(naming, "ButtonGenderToggle", "GENDER");
        editor.icoFemale = Add<Image>(editor.ButtonGenderToggle.gameObject, "icoFemale").gameObject;
        editor.icoMale = Add<Image>(editor.ButtonGenderToggle.gameObject, "icoMale").gameObject;
        editor.ButtonBack = Add<Button>(root, "ButtonBack", "BACK");

        // The pet, its sheet and the editing tools.
        var area = Child(root, "PetzArea");
        editor.PetzArea = (RectTransform)area.transform;
        var petzRect = Child(area, "PetzRect");
        editor.PetzRect = (RectTransform)petzRect.transform;
        var animator = petzRect.AddComponent<Animator>();
        var sheetImage = Add<Image>(root, "PetSheet");
        // The whole sheet becomes one sprite in PetSheet. This same image is later handed to both
        // the colour and the body controllers as petRenderer.
        sheetImage.sprite = Sprite.Create(sheet, new Rect(0, 0, sheet.width, sheet.height), new Vector2(0.5f, 0.5f));
        var context = Child(root, "EditorContext").AddComponent<EditorContext>();

        var colorTools = Child(root, "ColorToolBottomHolder");
        editor.ColorToolBottomHolder = (RectTransform)colorTools.transform;
        var color = colorTools.AddComponent<EditPetViewController>();
        // One EditPetViewController is both the editor's editPetHelper and its PetColorView. It
        // points back at the editor as both editPetAll and Main, so the two are linked both ways.
        editor.editPetHelper = editor.PetColorView = color;
        color.editPetAll = color.Main = editor;
        color.petRenderer = sheetImage;
        color.GOEditorContext = context;
        color.anim = animator;
        color.CreatorPanel = (RectTransform)root.transform;

        // Every part image gets its own PencilTool bound to the shared context and colour
        // controller. PointerDown and PointerEnter both call StartDetectDraw, so a drag that moves
        // onto another part starts it there too; PointerExit calls isOutsideBody.
        var holders = Pet(petzRect, sheet, part =>
        {
            var pencil = part.gameObject.AddComponent<PencilTool>();
            pencil.editorContext = context;
            pencil.BodyPart = part.gameObject;
            pencil.masterToolHelper = color;
            On(part.gameObject, EventTriggerType.PointerDown, pencil, "StartDetectDraw");
            On(part.gameObject, EventTriggerType.PointerEnter, pencil, "StartDetectDraw");
            On(part.gameObject, EventTriggerType.PointerExit, pencil, "isOutsideBody");
        });
        // Found by name, because Pet names every image after its part. Transform.Find returns null
        // for a missing name, and .gameObject then throws.
        color.eyecloseR = GameObjectAt(holders["EyeballRHolder"], "eyecloseR");
        color.eyecloseL = GameObjectAt(holders["EyeballLHolder"], "eyecloseL");

        color.undoButton = Tool(colorTools, "undoButton", "UNDO");
        color.redoButton = Tool(colorTools, "redoButton", "REDO");
        color.zoomInButton = Tool(colorTools, "zoomInButton", "ZOOM IN");
        color.zoomOutButton = Tool(colorTools, "zoomOutButton", "ZOOM OUT");
        color.randomButton = Tool(colorTools, "randomButton", "RANDOM COLOR");
        color.resetButton = Tool(colorTools, "resetButton", "RESET COLOR");
        color.redoRandomButton = Tool(colorTools, "redoRandomButton", "RANDOM AGAIN");
        color.HelpToggle = Tool(colorTools, "HelpToggle", "HELP");
        color.TutorialArea = Add<Button>(colorTools, "TutorialArea", "Tap a part to colour it. Pinch to zoom.").gameObject;
        color.TutorialArea.SetActive(false);
        color.zoomSlider = Add<Slider>(colorTools, "zoomSlider");
        // Zoom runs from 1 to 5, starting at 1, and every change calls ZoomSliderChanged.
        color.zoomSlider.minValue = 1f;
        color.zoomSlider.maxValue = 5f;
        color.zoomSlider.value = 1f;
        color.zoomSlider.onValueChanged.AddPersistentListener(color, "ZoomSliderChanged");
        // The transform handed over is PetzArea, the parent of the pet's PetzRect, not the pet
        // itself.
        color.petZoomAmount = area.transform;
        color.selectBucket = Tool(colorTools, "selectBucket", "BUCKET");
        color.selectPencil = Tool(colorTools, "selectPencil", "PENCIL");
        color.selectFill = Tool(colorTools, "selectFill", "FILL");
        color.selectBrush = Tool(colorTools, "selectBrush", "BRUSH");
        color.selectDropper = Tool(colorTools, "selectDropper", "DROPPER");
        var shadow = Add<Image>(colorTools, "shadowButton");
        color.shadowButton = shadow.gameObject.AddComponent<Button>();
        shadow.gameObject.AddComponent<Outline>();
        Child(Add<Image>(shadow.gameObject, "Icon").gameObject, "Check");
        color.SelectDrawLayer = Child(colorTools, "SelectDrawLayer");
        color.SelectFillLayer = Child(colorTools, "SelectFillLayer", false);
        color.allColorButtons = new List<GameObject>();
        color.SelectColorPalette = Child(colorTools, "SelectColorPalette");
        // Unlike the account palette, this palette starts at one-fifth y scale rather than flat.
        color.SelectColorPalette.transform.localScale = new Vector3(1f, 0.2f, 1f);
        // Six base colours; each gives a draw-layer button and a palette swatch 30% toward black.
        // Color.Lerp toward black with 0.3 multiplies each channel by 0.7, so white becomes (0.7,
        // 0.7, 0.7).
        var colors = new Color[] { Color.white, new Color32(244, 164, 96, 255), new Color32(139, 90, 43, 255), new Color32(90, 90, 90, 255), new Color32(255, 182, 193, 255), new Color32(135, 206, 235, 255) };
        for (int i = 0; i < colors.Length; i++)
        {
            var colorButton = Tool(color.SelectDrawLayer, "Color" + i, string.Empty);
            colorButton.GetComponent<Image>().color = colors[i];
            // The EditColor button passes its colour button's object, so openColorMenu receives
            // which of the six slots was pressed.
            Add<Button>(colorButton.gameObject, "EditColor", "...").onClick.AddPersistentListener(color, "openColorMenu", colorButton.gameObject);
            color.allColorButtons.Add(colorButton.gameObject);
            var swatch = Add<Image>(color.SelectColorPalette, "Swatch" + i);
            swatch.color = Color.Lerp(colors[i], Color.black, 0.3f);
            // Press and hover both pick the swatch, and release on any swatch calls
            // closeColorMenu.
            On(swatch.gameObject, EventTriggerType.PointerDown, color, "changeSelectedColor", swatch);
            On(swatch.gameObject, EventTriggerType.PointerEnter, color, "changeSelectedColor", swatch);
            On(swatch.gameObject, EventTriggerType.PointerUp, color, "closeColorMenu");
        }
        color.allFillButtons = new List<GameObject>();
        // The casts give the implicitly typed array a single element type, Color.
        var fills = new[] { Color.white, (Color)new Color32(244, 164, 96, 255), (Color)new Color32(90, 90, 90, 255) };
        for (int i = 0; i < fills.Length; i++)
        {
            // Each fill button sits inside its own holder, Fill0 to Fill2, but the list stores the
            // button, not the holder.
            var fillButton = Add<Button>(Child(color.SelectFillLayer, "Fill" + i), "Fill", "FILL");
            fillButton.GetComponent<Image>().color = fills[i];
            color.allFillButtons.Add(fillButton.gameObject);
        }
        // Patterns are appended after the three fills, so allFillButtons holds five entries:
        // indexes 0 to 2 are colours, 3 is dots and 4 is stripes.
        foreach (var pattern in new[] { "pattern_dots", "pattern_stripes" })
        {
            var patternButton = Add<Button>(Child(color.SelectFillLayer, pattern), "Pattern", "PATTERN");
            Add<Image>(patternButton.gameObject, "PatternImage").sprite = Resources.Load<Sprite>("Sprites/patterns/" + pattern);
            color.allFillButtons.Add(patternButton.gameObject);
        }
        color.previewObject = Child(colorTools, "previewObject");
        Child(color.previewObject, "PreviewPet");
        color.topHeader = Child(colorTools, "topHeader");
        color.eyeButtonHolder = Child(colorTools, "eyeButtonHolder");
        Add<Button>(color.eyeButtonHolder, "EyeButton", "EYES");
        color.bodyText = Add<Text>(colorTools, "bodyText");
        color.dragDraw = Child(root, "DragDraw").AddComponent<DragDraw>();
        color.dragDraw.dragObject = Child(color.dragDraw.gameObject, "dragObject");
        color.dragDraw.dragObject.AddComponent<DrawNothingRaycaster>();
        // The current colour button starts as the first one, white. This must follow the loop,
        // because the list is empty before it and index 0 would throw.
        color.colorButton = color.allColorButtons[0];

        // Body tools: areas, part lists, sliders and the part shop.
        var bodyTools = Child(root, "BodyToolBottomHolder");
        editor.BodyToolBottomHolder = (RectTransform)bodyTools.transform;
        var body = editor.PetBaseView = bodyTools.AddComponent<EditPetBaseViewController>();
        body.Main = editor;
        body.GOEditorContext = context.gameObject;
        body.masterToolHelper = color;
        body.petRenderer = sheetImage;
        // The parts sprite is loaded separately from the sheet texture, from the same folder.
        body.bodyPartRenderer = Resources.Load<Sprite>(PetSheets + "pupsprite_parts");
        body.anim = animator;
        // Each holder goes by reflection into the public field of the same name on
        // EditPetBaseViewController. GetField returns null for a missing or non-public field and
        // the call then throws, so every PetHolders key needs such a field.
        foreach (var holder in holders) typeof(EditPetBaseViewController).GetField(holder.Key).SetValue(body, holder.Value);
        var areas = Child(bodyTools, "Areas");
        body.allAreaButtons = new List<GameObject>();
        foreach (var label in new[] { "EARS", "HEAD", "BODY", "TAIL", "EYES", "MOUTH" })
            body.allAreaButtons.Add(Tool(areas, "Area" + label, label).gameObject);
        // Ears get two free versions and every other part one. Ear buttons 0 and 1 stay untagged,
        // while the other lists are tagged "Locked" from button 1 onward.
        body.allEarParts = PartList(bodyTools, "Ears", 2);
        body.allHeadParts = PartList(bodyTools, "Head", 1);
        body.allBodyParts = PartList(bodyTools, "Body", 1);
        body.allTailParts = PartList(bodyTools, "Tail", 1);
        body.allEyesParts = PartList(bodyTools, "Eyes", 1);
        body.allMouthParts = PartList(bodyTools, "Mouth", 1);
        body.SizeSlider = ValueSlider(bodyTools, "SizeSlider");
        body.WidthSlider = ValueSlider(bodyTools, "WidthSlider");
        body.HeightSlider = ValueSlider(bodyTools, "HeightSlider");
        body.ResetButton = Add<Button>(bodyTools, "ResetButton", "RESET");
        body.RandomButton = Add<Button>(bodyTools, "RandomButton", "RANDOM");
        body.MiniRandomButton = Add<Button>(bodyTools, "MiniRandomButton", "MINI RANDOM");
        var shop = Child(bodyTools, "PartShop");
        body.UnlockButt = Add<Button>(shop, "UnlockButt");
        // Renames the first child of the new button, so Add must have given the button a child;
        // GetChild(0) throws otherwise.
        body.UnlockButt.transform.GetChild(0).name = "Desc";
        body.ButtLess = Add<Button>(shop, "ButtLess", "-");
        body.ButtMore = Add<Button>(shop, "ButtMore", "+");
        body.UnlockButtPriceArea = Child(shop, "UnlockButtPriceArea");
        Child(body.UnlockButtPriceArea, "Coin");
        Child(body.UnlockButtPriceArea, "Gem");
        Add<Text>(body.UnlockButtPriceArea, "Price");
        var wallet = body.WalletHolder = Child(bodyTools, "WalletHolder");
        body.CoinText = Add<Text>(wallet, "CoinText");
        body.GemText = Add<Text>(wallet, "GemText");

        // Publish screen: a second pet shows the shape; its face sheet takes the screenshot.
        var publish = editor.PublishScene = Child(root, "PublishScene");
        // The publish screen starts collapsed at zero y scale.
        publish.transform.localScale = new Vector3(1f, 0f, 1f);
        publish.AddComponent<PublishPetViewController>();
        var screen = publish.AddComponent<PublishScreenController>();
        var previewHolders = Pet(Child(publish, "PreviewPetz"), sheet);
        // A second pet is built for the publish screen. By the same reflection, the editor's
        // holder fields point at this copy rather than at the editable pet in PetzRect.
        foreach (var holder in previewHolders) typeof(EditPetAllViewController).GetField(holder.Key).SetValue(editor, holder.Value);
        editor.ButtonePublish = Add<Button>(publish, "ButtonePublish", "PUBLISH");
        screen.EditPetAllHelper = editor;
        screen.refName = editor.PetName;
        screen.petDesc = editor.PetDesc;
        screen.refFemale = editor.icoFemale;
        screen.petNameText = Add<Text>(publish, "petNameText");
        screen.readyText = Add<Text>(publish, "readyText");
        screen.PetDesc = Add<Text>(publish, "PetDesc");
        screen.CameraButton = Add<Button>(publish, "CameraButton", "NEW PICTURE");

        var preview = editor.PreviewPet = Child(root, "PreviewPet").AddComponent<PetShapeController>();
        var previewShape = Pet(preview.gameObject, sheet);
        // AllHolder is a non-public instance field, hence the binding flags. It receives the third
        // pet's holders in the order the dictionary enumerates them.
        typeof(PetShapeController).GetField("AllHolder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(preview, new List<RectTransform>(previewShape.Values));

        editor.ScreenshotArea = Child(root, "ScreenshotArea");
        var camera = Child(root, "ScreenshotCamera");
        camera.AddComponent<Camera>();
        editor.screenshotNow = camera.AddComponent<ScreenshotNow>();
        // One Image is shared by ScreenshotNow and the publish screen controller.
        editor.screenshotNow.img = screen.refImg = Add<Image>(publish, "Screenshot");
        editor.Pet2Take = Child(root, "Pet2Take", false);
        editor.Pet2Take.AddComponent<Animator>();

        var newPetz = Child(root, "NewPetz").AddComponent<NewPetzViewer>();
        newPetz.PreviewPrefab = Child(newPetz.gameObject, "PreviewPrefab", false);
    }

    static GameObject GameObjectAt(RectTransform holder, string name) { return holder.Find(name).gameObject; }

    /// <summary>A part list: a button for each version, locked (tag "Locked", with its lock) from the first sold one.</summary>
    static List<GameObject> PartList(GameObject parent, string part, int freeVersions)
    {
        // Version i becomes a button named part plus i, for example "Mouth3", inside a holder
        // named part plus "Parts". Every button gets a Lock child, so only the tag tells free
        // versions from sold ones.
        var list = new List<GameObject>();
        var holder = Child(parent, part + "Parts");
        for (int i = 0; i < PartVersions; i++)
        {
            var button = Add<Button>(holder, part + i);
            Child(button.gameObject, "Lock");
            // With freeVersions 1, only button 0 stays untagged; buttons 1 to 7 take the tag,
            // which must exist in the project.
            if (i >= freeVersions) button.tag = "Locked";
            list.Add(button.gameObject);
        }
        return list;
    }

    static void SelectPet()
    {
        var select = new GameObject("SelectPet").AddComponent<SelectPetViewController>();
        select.ButtonBack = Add<Button>(select.gameObject, "ButtonBack", "BACK");
        select.Transform2SpawnPet = Child(select.gameObject, "PetList").transform;
        select.PetViewPrefab = SelectPetViewPrefab();
    }

    /// <summary>A pet to pick from a list: its picture, name and gender, a pick button, and its selected mark.</summary>
    static GameObject SelectPetViewPrefab()
    {
        var view = UnityEngine.StandIn.Engine.Prefab(new GameObject("PetView")).AddComponent<SelectPetView>();
        view.ButtonSelectPet = Add<Button>(view.gameObject, "ButtonSelectPet", "CHOOSE");
        view.IconMale = Child(view.gameObject, "IconMale", false);
        view.IconFamale = Child(view.gameObject, "IconFamale", false);
        view.SelectedImage = Child(view.gameObject, "SelectedImage", false);
        // The warning text starts hidden; its message speaks of a limit of six.
        view.Warning = Add<Text>(view.gameObject, "Warning", "Choose 6 at most").gameObject;
        view.Warning.SetActive(false);
        return view.gameObject;
    }

    static void PetClothingPopUp()
    {
        var popup = new GameObject("PetClothing").AddComponent<PetClothingViewController>();
        // The close button, item holder and item template are all children of the popup object.
        popup.ButtonClose = Add<Button>(popup.gameObject, "ButtonClose", "X");
        popup.ItemHolder = Child(popup.gameObject, "Items").transform;
        popup.ItemPrefab = UnityEngine.StandIn.Engine.Prefab(Add<Button>(popup.gameObject, "Item").gameObject);
    }

    /// <summary>The egg shop: the purchase screen, the egg chooser with the wallet, and the base chooser.</summary>
    static void PurchasePetz()
    {
        var purchase = new GameObject("PurchasePetz").AddComponent<PurchasePetzViewController>();
        purchase.ButtonHome = Add<Button>(purchase.gameObject, "ButtonHome", "HOME");
        purchase.ButtonPurchase = Add<Button>(purchase.gameObject, "ButtonPurchase", "CREATE");
        var eggs = new GameObject("ChooseEggz").AddComponent<ChooseEggzViewController>();
        eggs.gameObject.AddComponent<BottomPageBarView>();
        // The base chooser is created, but no reference to it is kept.
        new GameObject("ChooseBase").AddComponent<ChooseBaseViewController>();
    }

    /// <summary>The pet loader: a back button that tells its opener, and the browser's table.</summary>
    static void LoadPet()
    {
        var loader = new GameObject("LoadPet").AddComponent<LoadPetViewController>();
        loader.ButtonBack = Add<Button>(loader.gameObject, "ButtonBack", "BACK");
        loader.TestPetButton = Add<Button>(loader.gameObject, "TestPetButton", "LOAD");
        // The table controller is a component on the loader object itself.
        loader.BrowserTableView = loader.gameObject.AddComponent<PetBrowserTableViewController>();
        loader.BrowserTableView.view = Scroller(loader.gameObject, 1200f);
    }
}
