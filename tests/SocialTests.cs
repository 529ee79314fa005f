/*
 * Drives the social screens end to end: the pet browser, likes, the pet page with comments and
 * replies, notifications, user profiles, the home banner and the reuse of list cells. Most tests
 * start from TwoPlayers, which returns both user ids and leaves Pip signed in with Biscuit and
 * Mochi, while Kit owns Pickle. Elements are reached by hierarchy path. Until waits out each
 * asynchronous backend round trip. Frames or Wait then give a freshly loaded scene time to lay out
 * before the UI text and the raw JSON in Backend are checked. Engine.Run executes presses and
 * database writes on the engine's own loop.
 */
using System.Linq;
using Firebase;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SocialTests : GameTest
{
    /// <summary>
    /// Path of the browser's scroll content. Every use trims the trailing slash so that Cells gets
    /// the container itself, whose children are the pet cards.
    /// </summary>
    const string Cards = "PetBrowser/Scroller/Content/";


    [Fact]
    public void BrowserListsPublishedPetsNewestFirstWithTheirCardsAndOpensAPetOrItsOwner()
    {
        TwoPlayers();
        GameHost.Click("HomePage/PetBrowserButton");
        // Cards arrive before their data, so waiting for exactly three cells is not enough. Each
        // name must also have left the "Loading..." placeholder, or the next assertions would read
        // placeholders.
        Until(() => Cells(Cards.TrimEnd('/')).Length == 3 && Cells(Cards.TrimEnd('/')).All(c => c.transform.Find("petName").GetComponent<Text>().text != "Loading..."));
        var cards = Cells(Cards.TrimEnd('/'));
        // Newest first: Pickle (id 1003) was published last, so it leads, and Biscuit (1001) comes
        // last.
        Assert.Equal(new[] { "Pickle", "Mochi", "Biscuit" }, cards.Select(c => c.transform.Find("petName").GetComponent<Text>().text));
        Assert.Equal("Kit", cards[0].transform.Find("OwnerText").GetComponent<Text>().text);
        Assert.Equal("Petz ID#1003", cards[0].transform.Find("PetID").GetComponent<Text>().text);
        Assert.Equal("0", cards[0].transform.Find("LikeCount").GetComponent<Text>().text);
        // The elapsed time depends on how fast the run goes, so any count with an s, m, h or d
        // unit is accepted.
        Assert.Matches(@"^Pixed \d+[smhd] ago$", cards[0].transform.Find("PixedOn").GetComponent<Text>().text);
        // Pooled cards have no unique path, so the owner button is pressed on the card object
        // rather than clicked by path.
        Engine.Run(cards[0].transform.Find("OwnerText").GetComponent<Button>().Press);
        Until(() => SceneLoaded("UserProfile"));
        GameHost.Frames(3);
        Assert.Equal("Kit", Text("UserProfile/UserName"));
        GameHost.Click("UserProfile/BackButton");
        // Going back must rebuild the browser with all three cards before the second card is used.
        Until(() => SceneLoaded("PetBrowser") && Cells(Cards.TrimEnd('/')).Length == 3);
        GameHost.Frames(3);
        // Card 1 is Mochi, so the pet page must open with Mochi's display name.
        Engine.Run(Cells(Cards.TrimEnd('/'))[1].transform.Find("PetButton").GetComponent<Button>().Press);
        Until(() => SceneLoaded("PetInfo3D"));
        GameHost.Frames(3);
        Assert.Equal("Mochi", Text("PetInfo3D/Mochi/Displayname"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LikesCountOncePerUserAreUndoneByUnlikeAndOnlyAnotherOwnerIsNotified()
    {
        var (pip, kit) = TwoPlayers();
        GameHost.Click("HomePage/PetBrowserButton");
        // The like counts show "--" until loaded. Pressing before that could race the count
        // download.
        Until(() => Cells(Cards.TrimEnd('/')).Length == 3 && Cells(Cards.TrimEnd('/')).All(c => c.transform.Find("LikeCount").GetComponent<Text>().text != "--"));
        var pickle = Cells(Cards.TrimEnd('/'))[0];
        var like = pickle.transform.Find("LikeButton").GetComponent<Button>();
        // The same user likes Pickle twice: once from the card and once through a separately
        // loaded copy of the pet. The stored count must still end at one, not two.
        Engine.Run(like.Press);
        var cached = PublishedPet(1003);
        Engine.Run(() => cached.LikePet());
        // likedContent is keyed by user and then pet id, and holds "true" or "false".
        Until(() => Backend.Json("user-data/likedContent/" + pip + "/1003") == "true");
        GameHost.Frames(2);
        Assert.Equal("1", Backend.Json("pet/publishedPet/1003/likeCount"));
        Assert.Equal("1", pickle.transform.Find("LikeCount").GetComponent<Text>().text);
        // Pickle belongs to Kit, so the like adds a NewLikePet entry to Kit's notifications.
        Assert.Contains("\"type\":\"NewLikePet\"", Backend.Json("user-data/notification/" + kit));
        // A second press on the card's button undoes the like. It sets the flag to "false" and
        // brings the count back to zero.
        Engine.Run(like.Press);
        Until(() => Backend.Json("user-data/likedContent/" + pip + "/1003") == "false");
        Assert.Equal("0", Backend.Json("pet/publishedPet/1003/likeCount"));
        // Card 2 is Biscuit (1001), Pip's own pet. Its count still rises, but Pip gets no
        // notification about himself.
        Engine.Run(Cells(Cards.TrimEnd('/'))[2].transform.Find("LikeButton").GetComponent<Button>().Press);
        Until(() => Backend.Json("pet/publishedPet/1001/likeCount") == "1");
        Assert.Null(Backend.Json("user-data/notification/" + pip));
    }

    [Fact]
    public void PetPageShowsLikesAndCommentsAndPostsRepliesAndLikesThem()
    {
        var (pip, kit) = TwoPlayers();
        // Opens the pet page directly, without going through the browser.
        Open(eScene.PetInfo3D, new PetInfoScene(PublishedPet(1003)));
        Assert.Equal("0 Favorites", Text("PetInfo3D/Scroller/Content/PetPic(Clone)/LikeCount"));
        // Trade is enabled because the signed-in player does not own Pickle.
        Assert.True(Find<Button>("PetInfo3D/Scroller/Content/PetPic(Clone)/Trade").interactable);
        Assert.Equal("A good pet.", Text("PetInfo3D/Scroller/Content/Description(Clone)/PetDescription"));
        GameHost.Click("PetInfo3D/Scroller/Content/PetPic(Clone)/LikeButton");
        // Zero reads "Favorites" and one reads "Favorite", so the label follows the count's
        // number.
        Until(() => Text("PetInfo3D/Scroller/Content/PetPic(Clone)/LikeCount") == "1 Favorite");

        GameHost.Type("PetInfo3D/CommentInput", "So cute!");
        GameHost.Click("PetInfo3D/SendButton");
        Until(() => Active("PetInfo3D/Scroller/Content/Comment(Clone)/Message"));
        Assert.Equal("So cute!", Text("PetInfo3D/Scroller/Content/Comment(Clone)/Message"));
        Assert.Equal("Pip", Text("PetInfo3D/Scroller/Content/Comment(Clone)/MessageSender"));
        Assert.Matches("^[0-9]+s$", Text("PetInfo3D/Scroller/Content/Comment(Clone)/PassedSendTime"));
        // A comment by Pip on Kit's pet notifies Kit with a NewComment entry.
        Assert.Contains("\"type\":\"NewComment\"", Backend.Json("user-data/notification/" + kit));
        GameHost.Click("PetInfo3D/Scroller/Content/Comment(Clone)/AvatarButton");
        Until(() => SceneLoaded("UserProfile"));
        GameHost.Frames(3);
        Assert.Equal("Pip", Text("UserProfile/UserName"));
        GameHost.Click("UserProfile/BackButton");
        // Coming back from the profile rebuilds the comment row, so the test waits for its like
        // button before clicking it.
        Until(() => Active("PetInfo3D/Scroller/Content/Comment(Clone)/LikeButton"));

        GameHost.Click("PetInfo3D/Scroller/Content/Comment(Clone)/LikeButton");
        Until(() => Text("PetInfo3D/Scroller/Content/Comment(Clone)/LikeCount") == "1 Like");
        GameHost.Click("PetInfo3D/Scroller/Content/Comment(Clone)/ReplyButton");
        // Reply seeds the input with "@", the sender's name and a trailing space, ready for the
        // message.
        Assert.Equal("@Pip ", Find<InputField>("PetInfo3D/CommentInput").text);
        GameHost.Type("PetInfo3D/CommentInput", "@Pip thanks");
        GameHost.Click("PetInfo3D/SendButton");
        Until(() => Active("PetInfo3D/Scroller/Content/Reply(Clone)/Message"));
        Assert.Equal("@Pip thanks", Text("PetInfo3D/Scroller/Content/Reply(Clone)/Message"));
        // Right after a reply is posted the replies are expanded, so the toggle offers to hide
        // them.
        Assert.Equal("Hide Reply", Text("PetInfo3D/Scroller/Content/Comment(Clone)/RepliesCount"));
        GameHost.Click("PetInfo3D/Scroller/Content/Comment(Clone)/ViewReplies");
        GameHost.Frames(2);
        Assert.False(Active("PetInfo3D/Scroller/Content/Reply(Clone)"));
        // Collapsing hides the reply row and shows the reply count in the label, here one.
        Assert.Equal("View Reply (1)", Text("PetInfo3D/Scroller/Content/Comment(Clone)/RepliesCount"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ANotificationAboutACommentOpensThePetPageAtItAndFlashesItAndBackReturnsToTheList()
    {
        TwoPlayers();
        Open(eScene.PetInfo3D, new PetInfoScene(PublishedPet(1003)));
        // Three comments are spaced more than a second apart, so each carries a later send time
        // than the one before and their order in the list is fixed.
        for (int i = 0; i < 3; i++)
        {
            GameHost.Type("PetInfo3D/CommentInput", "note " + i);
            GameHost.Click("PetInfo3D/SendButton");
            GameHost.Wait(1.1f);
        }
        // Kit, the pet's owner, is the one who receives the comment notifications.
        SignInAgain("kit@example.com");
        GameHost.Click("HomePage/NotificationButton");
        // Four rows: one separator plus the three comment notifications.
        Until(() => Cells("Notification/Scroller/Content").Length == 4);
        GameHost.Frames(2);
        // The last row holds the oldest notification, "note 0".
        var oldest = Cells("Notification/Scroller/Content").Last();
        Assert.Equal("Pip commented on Pickle: note 0", oldest.transform.Find("MessageText").GetComponent<Text>().text);
        Engine.Run(oldest.transform.Find("ItemButton").GetComponent<Button>().Press);
        Until(() => SceneLoaded("PetInfo3D"));
        GameHost.Wait(1f);
        // Exactly one visible comment cell must have received the flash trigger, and it must be
        // the comment the notification pointed to.
        var flashed = Engine.AllObjects().Select(g => g.GetComponent<CommentMessageCellView>()).Where(c => c != null && c.gameObject.activeInHierarchy && c.FlashAnimator.Triggers.Contains("IsSetAndPlay"));
        Assert.Equal("note 0", Assert.Single(flashed).Message.text);
        GameHost.Click("PetInfo3D/BackButton");
        Until(() => SceneLoaded("Notification"));
        GameHost.Frames(3);
        // Back lands on the comment list, not the trade list, and keeps all four rows.
        Assert.False(Find<Toggle>("Notification/TradeToggle").isOn);
        Assert.Equal(4, Cells("Notification/Scroller/Content").Length);
    }

    [Fact]
    public void ProfileShowsNameAboutAvatarAndPetsAndTellsOwnFromOthers()
    {
        var (pip, kit) = TwoPlayers();
        // The avatar value holds two parts joined by a semicolon. The part after it names the
        // sprite expected on the profile icon.
        Engine.Run(() => Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("users/" + kit + "/avatar").SetValueAsync("FFB3BA;usericon_1b"));
        Open(eScene.UserProfile, new UserProfileScene(kit));
        const string Info = "UserProfile/Scroller/Content/UserInfo(Clone)/";
        // The creation count is 1 for Kit (Pickle) and 2 for Pip (Biscuit and Mochi). Waiting on
        // it ensures the profile data has arrived.
        Until(() => Text(Info + "UserCreationCount") == "1");
        Assert.Equal("Kit", Text("UserProfile/UserName"));
        Assert.StartsWith("Who is this mysterious Petzian?", Text(Info + "UserDescription"));
        Assert.Equal("usericon_1b", Find<Image>(Info + "IconButton/UserIcon").sprite.name);
        // On another user's profile the edit button becomes a disabled follow button. On the
        // player's own profile it stays enabled.
        Assert.Equal("FOLLOW   (COMING SOON)", Text(Info + "EditProfile/Text"));
        Assert.False(Find<Button>(Info + "EditProfile").interactable);
        Assert.Equal("Pickle", Text("UserProfile/Scroller/Content/PetRow(Clone)/Child1/PetName"));
        // Pets fill Child slots in rows. With a single pet the second slot stays hidden.
        Assert.False(Active("UserProfile/Scroller/Content/PetRow(Clone)/Child2"));
        Open(eScene.UserProfile, new UserProfileScene(pip));
        Until(() => Text(Info + "UserCreationCount") == "2");
        Assert.True(Find<Button>(Info + "EditProfile").interactable);
        Assert.Equal("Mochi", Text("UserProfile/Scroller/Content/PetRow(Clone)/Child2/PetName"));
    }

    [Fact]
    public void NotificationsListNewThenSeen()
    {
        var (pip, kit) = TwoPlayers();
        // Pip likes Kit's Pickle without any UI, which queues one notification for Kit.
        Engine.Run(() => DBPetMgr.Instance.GetOnePet(1003, pet => pet.LikePet(), false));
        Until(() => Backend.Json("user-data/notification/" + kit) != null);
        SignInAgain("kit@example.com");
        GameHost.Click("HomePage/NotificationButton");
        Until(() => Active("Notification/Scroller/Content/NotificationItem(Clone)/MessageText"));
        GameHost.Frames(2);
        // On the first visit the item is grouped under NEW. Leaving and reopening the screen moves
        // it under SEEN.
        Assert.Equal("NEW", Text("Notification/Scroller/Content/Separator(Clone)/SeparatorText"));
        Assert.Equal("Pip likes Pickle", Text("Notification/Scroller/Content/NotificationItem(Clone)/MessageText"));
        GameHost.Click("Notification/BackButton");
        Until(() => SceneLoaded("1MyHomeScene3D"));
        GameHost.Frames(2);
        GameHost.Click("HomePage/NotificationButton");
        Until(() => Active("Notification/Scroller/Content/Separator(Clone)/SeparatorText"));
        GameHost.Frames(2);
        Assert.Equal("SEEN", Text("Notification/Scroller/Content/Separator(Clone)/SeparatorText"));
    }

    [Fact]
    public void HomePageBarOpensScreensAndBackRetracesTheHistory()
    {
        TwoPlayers();
        GameHost.Click("HomePage/PetBrowserButton");
        Until(() => Cells(Cards.TrimEnd('/')).Length == 3 && Cells(Cards.TrimEnd('/')).All(c => c.transform.Find("petName").GetComponent<Text>().text != "Loading..."));
        // First card is Pickle. Each Back step must return to the screen that opened the current
        // one.
        Engine.Run(Cells(Cards.TrimEnd('/'))[0].transform.Find("PetButton").GetComponent<Button>().Press);
        Until(() => SceneLoaded("PetInfo3D"));
        GameHost.Frames(3);
        GameHost.Click("PetInfo3D/BackButton");
        Until(() => SceneLoaded("PetBrowser"));
        GameHost.Frames(3);
        GameHost.Click("PetBrowser/BackButton");
        Until(() => SceneLoaded("1MyHomeScene3D"));
        GameHost.Frames(2);
        GameHost.Click("HomePage/UserProfileButton");
        Until(() => SceneLoaded("UserProfile"));
        GameHost.Frames(3);
        // The profile button on the home bar opens the signed-in player's own profile.
        Assert.Equal("Pip", Text("UserProfile/UserName"));
    }

    [Fact]
    public void BannerDownloadsItsImageFromStorage()
    {
        Boot();
        // The banner is downloaded from storage at boot, and its rect takes the 64 by 64 size of
        // the loaded texture.
        Assert.Equal(64, Find<Image>("HomeUI/Banner").sprite.texture.width);
        Assert.Equal(new Vector2(64, 64), ((RectTransform)GameHost.Find("HomeUI/Banner").transform).sizeDelta);
        // With the storage files gone, reloading home fails the download with a 404. The banner is
        // left without a sprite and the error is logged.
        Backend.Files.Clear();
        Engine.Run(() => SceneManager.LoadScene("1MyHomeScene3D"));
        GameHost.Frames(3);
        Assert.Null(Find<Image>("HomeUI/Banner").sprite);
        Assert.Contains("HTTP/1.1 404 Not Found", Engine.Log);
    }

    [Fact]
    public void ACardOrCommentRowGivenAnotherPetOrCommentIsNotOverwrittenByTheEarlierOwnerArrivingLate()
    {
        var (_, kit) = TwoPlayers();
        GameHost.Click("HomePage/PetBrowserButton");
        PetInfoCardCellView card = null;
        // Catches Pickle's card while its owner name is still loading, before Kit's name can
        // arrive.
        Until(() => (card = Cells(Cards.TrimEnd('/')).Select(c => c.GetComponent<PetInfoCardCellView>()).FirstOrDefault(c => c.PetInfoCache != null && c.PetInfoCache.PetId == 1003)) != null);
        Assert.Equal("Loading...", card.OwnerText.text);
        // Rebinding the card to Biscuit must win. When Kit's name for Pickle arrives late it must
        // not replace Pip, Biscuit's owner.
        Engine.Run(() => card.SetPet(1001));
        GameHost.Frames(3);
        Assert.Equal("Biscuit", card.petName.text);
        Assert.Equal("Pip", card.OwnerText.text);

        SignInAgain("pip@example.com");
        Open(eScene.PetInfo3D, new PetInfoScene(PublishedPet(1001)));
        GameHost.Type("PetInfo3D/CommentInput", "Mine");
        GameHost.Click("PetInfo3D/SendButton");
        Until(() => Active("PetInfo3D/Scroller/Content/Comment(Clone)/Message"));
        var row = Find<CommentMessageCellView>("PetInfo3D/Scroller/Content/Comment(Clone)");
        var own = row.CommentCache;
        Engine.Run(() =>
        {
            // Both calls run in one engine step, so the lookup for Kit's name is still pending
            // when the row is rebound to Pip's own comment. Its late answer must not replace
            // "Pip".
            row.SetComment(new Comment { UserId = kit, Message = "Hi" });
            row.SetComment(own);
        });
        GameHost.Frames(3);
        Assert.Equal("Pip", row.MessageSender.text);
        Assert.Empty(Engine.Errors);
    }
}
