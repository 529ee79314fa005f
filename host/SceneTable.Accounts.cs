// Scene table: the create-account popup and the home's top menu.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>
    /// Each entry is read two characters per channel when the palette is built, so every string
    /// must be six hex digits. The first, "D8EFEA", gives bytes 0xD8, 0xEF and 0xEA, the same
    /// colour the avatar image starts with.
    /// </summary>
    static readonly string[] AvatarColors = { "D8EFEA", "FFB3BA", "FFDFBA", "BAFFC9", "BAE1FF", "E0BBE4" };

    /// <summary>
    /// Resources.Load returns null for a name with no sprite, so a wrong icon name leaves its image
    /// blank instead of failing.
    /// </summary>
    static Sprite Icon(string name) { return Resources.Load<Sprite>("Sprites/usericons/" + name); }

    /// <summary>An EventTrigger entry on the object calling target.method, as the inspector wires one.</summary>
    static void On(GameObject go, EventTriggerType type, Object target, string method, object argument = null)
    {
        // Reusing the object's trigger makes repeated calls on one object add entries to a single
        // EventTrigger. Each call appends a new entry, even for an event type that is already
        // listed.
        var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddPersistentListener(target, method, argument);
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// Builds the create-account popup in three panels (create, naming with the avatar picker, and
    /// guest) and stores each control in a field of CreateAccountViewController.
    /// </summary>
    static void CreateAccountPopUp()
    {
        var popup = new GameObject("CreateAccount").AddComponent<CreateAccountViewController>();
        var root = popup.gameObject;
        var create = popup.CreateAccPanel = Child(root, "CreateAccPanel");
        popup.Email = Add<InputField>(create, "Email");
        popup.Password = Add<InputField>(create, "Password");
        popup.PasswordConfirm = Add<InputField>(create, "PasswordConfirm");
        popup.AccErrorMsg = Add<Text>(create, "AccErrorMsg");
        popup.CreateAccountButton = Add<Button>(create, "CreateAccountButton", "CREATE ACCOUNT");
        popup.GuestButton = Add<Button>(create, "GuestButton", "PLAY AS GUEST");

        var naming = popup.NamePanel = Child(root, "NamePanel", false);
        popup.Username = Add<InputField>(naming, "Username");
        popup.NameErrorMsg = Add<Text>(naming, "NameErrorMsg");
        popup.SetName = Add<Button>(naming, "SetName", "SET NAME");
        popup.Later = Add<Button>(naming, "Later", "LATER");

        var area = popup.AvatarArea = Child(naming, "AvatarArea");
        popup.AvatarImg = Add<Image>(area, "AvatarImg").gameObject;
        popup.AvatarImg.GetComponent<Image>().color = new Color32(0xD8, 0xEF, 0xEA, 0xFF);
        Add<Image>(popup.AvatarImg, "Image").sprite = Icon("usericon_0a");
        popup.avButtons = new Button[3];
        // Three avatar groups: each gets a group button showing its "a" icon and a scroll of icons
        // a to c. Sprite names come from the group and letter, so group 1 letter c loads
        // "usericon_1c".
        for (int group = 0; group < popup.avButtons.Length; group++)
        {
            popup.avButtons[group] = Add<Button>(area, "AvatarGroup" + group);
            Add<Image>(popup.avButtons[group].gameObject, "Image").sprite = Icon("usericon_" + group + "a");
            var scroll = Child(area, "Scroll" + group, false);
            var viewport = Child(scroll, "Viewport");
            foreach (var letter in "abc")
                Add<Image>(Add<Button>(viewport, "Icon" + group + letter).gameObject, "Image").sprite = Icon("usericon_" + group + letter);
            // The scroll itself is the argument, so each close button tells
            // TurnOffAvatarExtraSelect which of the three scrolls it belongs to.
            Add<Button>(scroll, "CloseButton", "X").onClick.AddPersistentListener(popup, "TurnOffAvatarExtraSelect", scroll);
        }
        popup.BGColorButton = Add<Button>(area, "BGColorButton");
        popup.BGColorButton.onClick.AddPersistentListener(popup, "openColorMenu");
        popup.SelectColorPalette = Child(area, "SelectColorPalette");
        // A zero y scale flattens the palette, so it starts out of sight until something rescales
        // it.
        popup.SelectColorPalette.transform.localScale = new Vector3(1f, 0f, 1f);
        foreach (var hex in AvatarColors)
        {
            var swatch = Add<Image>(popup.SelectColorPalette, "Color" + hex);
            swatch.color = new Color32(System.Convert.ToByte(hex.Substring(0, 2), 16), System.Convert.ToByte(hex.Substring(2, 2), 16), System.Convert.ToByte(hex.Substring(4, 2), 16), 255);
            // PointerDown and PointerEnter both pick the swatch, so dragging across the palette
            // changes the colour on every swatch passed. PointerUp on any swatch calls
            // closeColorMenu.
            On(swatch.gameObject, EventTriggerType.PointerDown, popup, "changeSelectedColor", swatch);
            On(swatch.gameObject, EventTriggerType.PointerEnter, popup, "changeSelectedColor", swatch);
            On(swatch.gameObject, EventTriggerType.PointerUp, popup, "closeColorMenu");
        }

        popup.GuestPanel = Child(root, "GuestPanel", false);
        popup.GuestErrorMsg = Add<Text>(popup.GuestPanel, "GuestErrorMsg");
        // BackButton hangs from the popup root rather than from a panel, so it is not hidden with
        // any one panel.
        popup.BackButton = Add<Button>(root, "BackButton", "BACK");
    }

    static void TopMenu()
    {
        var menu = new GameObject("TopMenu").AddComponent<TopMenuControl>();
        menu.ButtonHamburger = Add<Button>(menu.gameObject, "ButtonHamburger");
        menu.ButtonHamburger.gameObject.AddComponent<Animator>();
        menu.welcomeUser = Add<Text>(menu.gameObject, "welcomeUser", "Welcome home!");
        var hamburger = menu.HamburgerMenu = Child(menu.gameObject, "HamburgerMenu");
        // The hamburger menu starts at zero y scale, collapsed.
        hamburger.transform.localScale = new Vector3(1f, 0f, 1f);
        menu.Username = Add<InputField>(hamburger, "Username");
        menu.NameErrorMsg = Add<Text>(hamburger, "NameErrorMsg");
        menu.SetName = Add<Button>(hamburger, "SetName", "RENAME");
        menu.ButtonSupport = Add<Button>(hamburger, "ButtonSupport", "SUPPORT");
        // SendMail sits on the menu object itself, and the feedback button calls its EmailUs.
        var mail = menu.gameObject.AddComponent<SendMail>();
        Add<Button>(hamburger, "FeedbackButton", "FEEDBACK").onClick.AddPersistentListener(mail, "EmailUs");
    }
}
