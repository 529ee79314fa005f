// Scene table: the social screens (PetBrowser, PetInfo3D, UserProfile, Notification), trade (Trade, Option), and
// the home page's bar. Each screen's controller and table sit on its root, so its cells find them there.
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class SceneTable
{
    /// <summary>A scrolling list of the given view height: a ScrollRect with its content, run by an EnhancedScroller.</summary>
    static EnhancedScroller Scroller(GameObject parent, float viewHeight)
    {
        // The scroller sits on its own child, 1080 wide and viewHeight tall. A new Content child
        // becomes the ScrollRect's content, so the list items go under it.
        var scroller = Child(parent, "Scroller").AddComponent<EnhancedScroller>();
        ((RectTransform)scroller.transform).sizeDelta = new Vector2(1080f, viewHeight);
        scroller.ScrollRect.content = (RectTransform)Child(scroller.gameObject, "Content").transform;
        return scroller;
    }

    /// <summary>
    /// The cell object goes through Engine.Prefab before T is added; height is the row height the
    /// cell reports to its table.
    /// </summary>
    static T Cell<T>(string name, float height) where T : TableViewCell
    {
        var cell = Engine.Prefab(new GameObject(name)).AddComponent<T>();
        cell.height = height;
        return cell;
    }

    /// <summary>A user's round icon: a coloured image holding the icon image, under a button.</summary>
    static GameObject Avatar(GameObject parent, string name, Button button = null)
    {
        // When a button is given, the avatar is placed under it instead of under parent; for
        // example, the pet card's avatar goes under UserProfileButton.
        var holder = button == null ? parent : button.gameObject;
        var avatar = Add<Image>(holder, name).gameObject;
        Add<Image>(avatar, "Image");
        return avatar;
    }

    /// <summary>
    /// Builds the pet browser: the screen controller and its table controller sit on the same root,
    /// and the table gets one card prefab.
    /// </summary>
    static void PetBrowser()
    {
        var browser = new GameObject("PetBrowser").AddComponent<PetBrowserViewController>();
        browser.BackButton = Add<Button>(browser.gameObject, "BackButton", "BACK");
        var table = browser.gameObject.AddComponent<PetBrowserTableViewController>();
        table.view = Scroller(browser.gameObject, 1600f);
        // The loading mask starts inactive.
        table.TableViewLoadingMask = Child(browser.gameObject, "LoadingMask", false);
        var card = Cell<PetInfoCardCellView>("PetCard", 400f);
        // The card keeps a direct link to the browser controller.
        card.vc = browser;
        card.UserProfileButton = Add<Button>(card.gameObject, "UserProfileButton");
        card.AvatarImg = Avatar(card.gameObject, "AvatarImg", card.UserProfileButton);
        card.OwnerText = Add<Text>(card.gameObject, "OwnerText");
        // The owner text gets its own Button, so the name can take clicks apart from the avatar
        // button.
        card.OwnerText.gameObject.AddComponent<Button>();
        table.cellViewPrefabs = new TableViewCell[] { card };
    }

    static void PetInfo3D()
    {
        var page = new GameObject("PetInfo3D").AddComponent<PetInfo3DViewController>();
        var root = page.gameObject;
        page.BackButton = Add<Button>(root, "BackButton", "BACK");
        page.CommentInput = Add<InputField>(root, "CommentInput");
        page.SendButton = Add<Button>(root, "SendButton", "SEND");
        var pet = Child(root, "Pet");
        page.PetView = pet.AddComponent<PetImage3DView>();
        // Each key among the holders Pet returns is used as a field name on PetImage3DView. A key
        // with no matching public field makes GetField return null, and SetValue then throws.
        var holders = Pet(pet, Texture2D.blackTexture);
        foreach (var holder in holders) typeof(PetImage3DView).GetField(holder.Key).SetValue(page.PetView, holder.Value);
        // The eyes are found by name under their holders; Find returns null if that child is
        // missing, and the cast passes the null through.
        page.PetView.eyeL = (RectTransform)holders["EyeballLHolder"].Find("eyeL");
        page.PetView.eyeR = (RectTransform)holders["EyeballRHolder"].Find("eyeR");

        var table = root.AddComponent<PetInfoTableViewController>();
        table.view = Scroller(root, 1600f);
        var picture = Cell<PetProfileView>("PetPic", 600f);
        var description = Cell<PetPageDescription>("Description", 120f);
        description.gameObject.AddComponent<HorizontalLayoutGroup>();
        description.gameObject.AddComponent<LayoutElement>().preferredHeight = 120f;
        // The order matters: entries 2 and 3 are read back right after as the comment and reply
        // prefabs for the measuring copies.
        table.cellViewPrefabs = new TableViewCell[] { picture, description, CommentCell("Comment", true), CommentCell("Reply", false) };
        // Three measuring copies are made under the root and scaled to zero, so they never show on
        // screen.
        table.CellSizeCal = Object.Instantiate(table.cellViewPrefabs[2] as CommentMessageCellView, root.transform);
        table.indentCellSizeCal = Object.Instantiate(table.cellViewPrefabs[3] as CommentMessageCellView, root.transform);
        table.DescriptionSizeCal = Object.Instantiate(description, root.transform);
        foreach (var measure in new TableViewCell[] { table.CellSizeCal, table.indentCellSizeCal, table.DescriptionSizeCal })
            measure.transform.localScale = Vector3.zero;
    }

    /// <summary>A comment row; a top comment shows how many replies it has and opens them, a reply does not.</summary>
    static CommentMessageCellView CommentCell(string name, bool topComment)
    {
        // The row height of 150 is set both on the cell and as the LayoutElement's preferred
        // height.
        var cell = Cell<CommentMessageCellView>(name, 150f);
        cell.gameObject.AddComponent<LayoutElement>().preferredHeight = 150f;
        cell.UserIcon = Add<Button>(cell.gameObject, "UserIcon");
        // The avatar goes under its own AvatarButton, separate from the UserIcon button.
        cell.UserAvatar = Avatar(cell.gameObject, "UserAvatar", Add<Button>(cell.gameObject, "AvatarButton"));
        cell.FlashAnimator = Child(cell.gameObject, "Flash").AddComponent<Animator>();
        // Reply cells pass ViewReplies and RepliesCount to Engine.LeaveEmpty; top comments do not.
        if (!topComment) Engine.LeaveEmpty(cell, "ViewReplies", "RepliesCount");
        return cell;
    }

    static void UserProfile()
    {
        var profile = new GameObject("UserProfile").AddComponent<UserProfileViewController>();
        var root = profile.gameObject;
        profile.UserName = Add<Text>(root, "UserName");
        profile.BackButton = Add<Button>(root, "BackButton", "BACK");
        var table = root.AddComponent<UserProfileTableViewController>();
        table.view = Scroller(root, 1600f);
        table.TableViewLoadingMask = Child(root, "LoadingMask", false);
        var info = Cell<ProfileUserInfoView>("UserInfo", 400f);
        info.EditProfile = Add<Button>(info.gameObject, "EditProfile", "EDIT PROFILE");
        // Only the image is stored; it sits as a child of a button named IconButton.
        info.UserIcon = Add<Image>(Add<Button>(info.gameObject, "IconButton").gameObject, "UserIcon");
        // The table's prefabs in order: the user info, an empty 40-tall spacer, and a 300-tall pet
        // row.
        table.cellViewPrefabs = new TableViewCell[] { info, Cell<TableViewCell>("Empty", 40f), Cell<PetIconParentView>("PetRow", 300f) };
    }

    static void Notifications()
    {
        var screen = new GameObject("Notification").AddComponent<NotificationViewController>();
        var root = screen.gameObject;
        screen.BackButton = Add<Button>(root, "BackButton", "BACK");
        screen.TradeToggle = Add<Toggle>(root, "TradeToggle", "TRADES");
        var table = root.AddComponent<NotificationTableViewController>();
        table.view = Scroller(root, 1600f);
        table.NoNotificationText = Add<Text>(root, "NoNotificationText", "Nothing new yet.").gameObject;
        // There are six slots indexed by InfoCardCellViewType; only the Separator and Notification
        // slots are filled here, and the rest stay null.
        table.cellViewPrefabs = new TableViewCell[6];
        table.cellViewPrefabs[(int)InfoCardCellViewType.Separator] = Cell<SeparatorLineCellView>("Separator", 60f);
        var item = Cell<NotificationItemView>("NotificationItem", 120f);
        // string.Empty is not null, so Add sets the button's text to empty instead of keeping the
        // default label.
        item.ItemButton = Add<Button>(item.gameObject, "ItemButton", string.Empty);
        table.cellViewPrefabs[(int)InfoCardCellViewType.Notification] = item;
    }

    static TradePetCollectionView TradeSide(GameObject parent, string name)
    {
        // A side is a TradePetCollectionView with a CollectionView on a Grid child. Its one cell
        // prefab carries both a CollectionViewCell and a TradePetView, and the TradePetView links
        // back to the side through listController.
        var side = Child(parent, name).AddComponent<TradePetCollectionView>();
        side.view = Child(side.gameObject, "Grid").AddComponent<CollectionView>();
        var cell = Engine.Prefab(new GameObject("TradePet"));
        cell.AddComponent<CollectionViewCell>();
        var pet = cell.AddComponent<TradePetView>();
        pet.listController = side;
        pet.ButtonPetImage = Add<Button>(cell, "ButtonPetImage");
        pet.ButtonRemove = Add<Button>(cell, "ButtonRemove", "X");
        // The gender icons start inactive.
        pet.IconMale = Child(cell, "IconMale", false);
        pet.IconFamale = Child(cell, "IconFamale", false);
        // The prefab list holds the cell's CollectionViewCell component, not the TradePetView.
        side.cellPrefabs = new[] { cell.GetComponent<CollectionViewCell>() };
        return side;
    }

    static void Trade()
    {
        var trade = new GameObject("Trade").AddComponent<TradeViewController>();
        var root = trade.gameObject;
        trade.TitleText = Add<Text>(root, "TitleText");
        trade.StateText = Add<Text>(root, "StateText");
        // Both sides come from the same builder, each with its own grid and cell prefab.
        trade.MyPets = TradeSide(root, "MyPets");
        trade.TheirPets = TradeSide(root, "TheirPets");
        trade.AddMyPetButton = Add<Button>(root, "AddMyPetButton", "+ MY PETZ");
        trade.AddTheirPetButton = Add<Button>(root, "AddTheirPetButton", "+ THEIR PETZ");
        trade.SendButton = Add<Button>(root, "SendButton", "SEND");
        trade.AcceptButton = Add<Button>(root, "AcceptButton", "ACCEPT");
        trade.CounterButton = Add<Button>(root, "CounterButton", "COUNTER");
        trade.CancelButton = Add<Button>(root, "CancelButton", "CANCEL");
        trade.BackButton = Add<Button>(root, "BackButton", "BACK");
        // The chained assignment stores the same view in trade.SelectPets and in select; the panel
        // starts inactive.
        var select = trade.SelectPets = Child(root, "SelectPets", false).AddComponent<SelectPetListView>();
        select.ButtonBack = Add<Button>(select.gameObject, "ButtonBack", "DONE");
        select.Transform2SpawnPet = Child(select.gameObject, "PetList").transform;
        select.PetViewPrefab = SelectPetViewPrefab();
        var table = root.AddComponent<TradeAddPetTableViewController>();
        // The add-pet table uses a shorter, 900-tall scroller with a single pet-row prefab.
        table.view = Scroller(root, 900f);
        table.cellViewPrefabs = new TableViewCell[] { Cell<PetIconParentView>("PetRow", 300f) };
    }

    static void Option()
    {
        var option = new GameObject("Option").AddComponent<OptionViewController>();
        var root = option.gameObject;
        option.TradeView = Child(root, "TradeView").AddComponent<OptionTradeView>();
        option.PetView = Child(root, "PetView").AddComponent<OptionPetView>();
        option.ButtonHolder = Child(root, "Buttons").transform;
        option.CloseButton = Add<Button>(root, "CloseButton", "X");
        // One button prefab carries OptionButtonView, a Button and an Image; ButtonPrefab stores
        // its GameObject, and OptionButton stores the Button.
        var button = Engine.Prefab(new GameObject("OptionButton")).AddComponent<OptionButtonView>();
        button.OptionButton = button.gameObject.AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        option.ButtonPrefab = button.gameObject;
    }

    /// <summary>The home page's shell in the home: the bottom bar and the feed table beside its screen.</summary>
    static void HomePage()
    {
        // The page controller, the bar view and the feed table all sit on one root, and the bar's
        // buttons are children of that root.
        var page = new GameObject("HomePage").AddComponent<HomePageViewController>();
        var bar = page.gameObject.AddComponent<BottomPageBarView>();
        bar.HomeButton = Add<Button>(page.gameObject, "HomeButton", "HOME");
        bar.PetBrowserButton = Add<Button>(page.gameObject, "PetBrowserButton", "BROWSE");
        bar.NotificationButton = Add<Button>(page.gameObject, "NotificationButton", "NEWS");
        bar.UserProfileButton = Add<Button>(page.gameObject, "UserProfileButton", "ME");
        var feed = page.gameObject.AddComponent<HomePageNewFeedTableViewController>();
        // Unlike the other screens' tables, which use 1600, the feed's scroller is given zero
        // height here.
        feed.view = Scroller(page.gameObject, 0f);
        feed.cellViewPrefabs = new TableViewCell[] { Cell<HomePagePetProfileCellView>("FeedCell", 500f) };
    }
}
