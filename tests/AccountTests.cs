/*
 * Checks account creation, username changes, guest sign-in and the coin bank against the in-memory
 * backend, driving the create-account popup and the top menu through GameHost by object path.
 * OpenCreateAccount boots the game and has the home screen open the popup with a callback that
 * stores its bool in rewound, so tests can see what the screen behind was told. FillAccount types
 * the email and both passwords and submits them. Profile reads one field of the signed-in user's
 * record as JSON text: strings come back quoted, and a field that was never written gives null.
 */
using System;
using System.Linq;
using Firebase;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class AccountTests : GameTest
{
    const string Popup = "CreateAccount/";
    /// <summary>
    /// Stays null until the popup calls back, then holds the bool it passed: true once an account
    /// exists, false when the flow is abandoned.
    /// </summary>
    bool? rewound;

    void OpenCreateAccount()
    {
        Boot();
        // Single throws unless exactly one MyHomeViewController is among the loaded pop-up scenes,
        // so Boot must leave the home screen loaded.
        Engine.Run(() => ViewController.LoadedPopUpScene.OfType<MyHomeViewController>().Single()
            .LoadPopUpScene(eScene.CreateAccount_PopUp, new Action<bool>(ok => rewound = ok)));
        GameHost.Frames(2);
    }

    void FillAccount(string email, string password, string confirm)
    {
        GameHost.Type(Popup + "CreateAccPanel/Email", email);
        GameHost.Type(Popup + "CreateAccPanel/Password", password);
        GameHost.Type(Popup + "CreateAccPanel/PasswordConfirm", confirm);
        GameHost.Click(Popup + "CreateAccPanel/CreateAccountButton");
        // The account request is answered over the next frames, so asserts on the name panel or
        // the error text come only after them.
        GameHost.Frames(2);
    }

    /// <summary>
    /// SelfUserId is only set once an account is signed in, so this is called only after one has
    /// been created.
    /// </summary>
    static string Profile(string field) { return Backend.Json("users/" + DBUserMgr.Instance.SelfUserId + "/" + field); }

    [Fact]
    public void EmailAccountWithNameAndAvatarIsSavedAndTellsTheScreenBehind()
    {
        OpenCreateAccount();
        FillAccount("pip@example.com", "secret1", "secret1");
        Assert.True(Active(Popup + "NamePanel/Username"));
        GameHost.Click(Popup + "NamePanel/AvatarArea/AvatarGroup1");
        GameHost.Click(Popup + "NamePanel/AvatarArea/Scroll1/Viewport/Icon1b");
        GameHost.Click(Popup + "NamePanel/AvatarArea/BGColorButton");
        GameHost.Down(Popup + "NamePanel/AvatarArea/SelectColorPalette/ColorFFB3BA");
        GameHost.Up();
        GameHost.Type(Popup + "NamePanel/Username", "Pip");
        GameHost.Click(Popup + "NamePanel/SetName");
        // Until polls frames until the popup has unloaded itself, which happens only after the
        // name is saved.
        Until(() => !SceneLoaded("CreateAccount_PopUp"));
        Assert.True(rewound);
        Assert.Equal("\"Pip\"", Profile("username"));
        Assert.Equal("\"pip@example.com\"", Profile("email"));
        // The avatar is stored as the palette colour's hex, a semicolon, then the chosen icon's
        // name, so picking ColorFFB3BA and Icon1b gives "FFB3BA;usericon_1b".
        Assert.Equal("\"FFB3BA;usericon_1b\"", Profile("avatar"));
        // A new account's bank starts with zero coins and zero gems.
        Assert.Equal("{\"coins\":0,\"gems\":0}", Backend.Json("user-data/bank/" + DBUserMgr.Instance.SelfUserId));
        GameHost.Click("HomePage/UserProfileButton");
        // The profile screen fills its user icon from the saved avatar, so this checks that the
        // icon chosen in the popup is what shows on the profile later.
        Until(() => Active("UserProfile/Scroller/Content/UserInfo(Clone)/IconButton/UserIcon"));
        GameHost.Frames(2);
        Assert.Equal("usericon_1b", Find<Image>("UserProfile/Scroller/Content/UserInfo(Clone)/IconButton/UserIcon").sprite.name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GuestAccountHasNoEmail()
    {
        OpenCreateAccount();
        GameHost.Click(Popup + "CreateAccPanel/GuestButton");
        Until(() => rewound != null);
        Assert.True(rewound);
        // A guest has no email, so the marker "NotSet" is stored on the server and in the local
        // profile alike.
        Assert.Equal("\"NotSet\"", Profile("email"));
        Assert.Equal("NotSet", DBUserMgr.Instance.SelfUserProfile.UserEmailAddress);
    }

    [Fact]
    public void LaterSkipsTheNameButKeepsTheAvatar()
    {
        OpenCreateAccount();
        FillAccount("pip@example.com", "secret1", "secret1");
        GameHost.Click(Popup + "NamePanel/Later");
        GameHost.Frames(2);
        Assert.True(rewound);
        Assert.False(SceneLoaded("CreateAccount_PopUp"));
        // Later still saves an avatar, here the default "D8EFEA;usericon_0a", but writes no
        // lower-cased username.
        Assert.Equal("\"D8EFEA;usericon_0a\"", Profile("avatar"));
        Assert.Null(Profile("usernameToLower"));
    }

    [Fact]
    public void BackAbandonsTheFlow()
    {
        OpenCreateAccount();
        GameHost.Click(Popup + "BackButton");
        GameHost.Frames(1);
        Assert.False(rewound);
        Assert.False(SceneLoaded("CreateAccount_PopUp"));
        // Backing out reports false and never signs anyone in.
        Assert.Null(DBUserMgr.Instance.SelfUserId);
    }

    [Theory]
    [InlineData("pip@example.com", "secret1", "secret2", "The passwords do not match.")]
    [InlineData("pip@example", "secret1", "secret1", "Email invalid")]
    [InlineData("pip@example.com", "short", "short", "A password has 6 characters at least.")]
    [InlineData("taken@example.com", "secret1", "secret1", "The email address is already in use by another account.")]
    public void CreateAccountRefusalsShowTheirMessage(string email, string password, string confirm, string message)
    {
        OpenCreateAccount();
        // The "taken" address is registered first so that the last case meets an email already in
        // use; before then counts accounts, and every refusal must leave that count unchanged.
        CreateAccount("taken@example.com", "secret1");
        var before = Backend.Accounts.Count;
        FillAccount(email, password, confirm);
        Assert.Equal(message, Find<Text>(Popup + "CreateAccPanel/AccErrorMsg").text);
        Assert.Equal(before, Backend.Accounts.Count);
        // On a refusal the popup stays on its first panel with the message shown, rather than
        // moving on to the name panel.
        Assert.True(Active(Popup + "CreateAccPanel/Email"));
    }

    [Fact]
    public void TopMenuRenamesTheUserAndOpensTheSupportMail()
    {
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        GameHost.Click("TopMenu/ButtonHamburger");
        Assert.Equal("hamburgeropen", Find<Animator>("TopMenu/ButtonHamburger").CurrentState());
        // The menu's open animation is given 0.6 seconds, after which its y scale is expected to
        // be exactly 1.
        GameHost.Wait(0.6f);
        Assert.Equal(1f, GameHost.Find("TopMenu/HamburgerMenu").transform.localScale.y);
        GameHost.Type("TopMenu/HamburgerMenu/Username", "Pippa");
        GameHost.Click("TopMenu/HamburgerMenu/SetName");
        Until(() => Find<Text>("TopMenu/HamburgerMenu/NameErrorMsg").text.Length > 0);
        Assert.Equal("Successfully updated!", Find<Text>("TopMenu/HamburgerMenu/NameErrorMsg").text);
        Assert.Equal("Welcome home, Pippa!", Find<Text>("TopMenu/welcomeUser").text);
        Assert.Equal("\"Pippa\"", Profile("username"));
        GameHost.Click("TopMenu/HamburgerMenu/ButtonSupport");
        var mail = Application.OpenedUrls.Single();
        Assert.StartsWith("mailto:beta@mail.example?subject=", mail);
        // The subject carries the user's name URL-encoded, colon and space included, so a rename
        // shows up in the support mail.
        Assert.Contains("Pixer%3A%20Pippa", mail);
        GameHost.Click("TopMenu/ButtonHamburger");
        GameHost.Wait(0.6f);
        Assert.Equal(0f, GameHost.Find("TopMenu/HamburgerMenu").transform.localScale.y);
        // Closing the menu empties the username field.
        Assert.Equal(string.Empty, Find<InputField>("TopMenu/HamburgerMenu/Username").text);
    }

    [Fact]
    public void TopMenuRefusesToRenameAGuest()
    {
        Boot();
        // Answer turns a callback-style call into its result tuple; Item1 is the success flag.
        var guest = Answer(done => DBUserMgr.Authentication.CreateAccountGuest(done));
        Assert.True(guest.Item1);
        GameHost.Click("TopMenu/ButtonHamburger");
        GameHost.Type("TopMenu/HamburgerMenu/Username", "Sneaky");
        GameHost.Click("TopMenu/HamburgerMenu/SetName");
        GameHost.Frames(2);
        Assert.Equal("Guests can not set username.", Find<Text>("TopMenu/HamburgerMenu/NameErrorMsg").text);
        Assert.Null(Profile("usernameToLower"));
    }

    [Theory]
    [InlineData("", "Please enter a username.")]
    [InlineData("pip", "This username is taken.")]
    public void UpdateUsernameRefusals(string name, string message)
    {
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        // The second account is the signed-in one, so renaming Kit to "pip" clashes with Pip's
        // name regardless of case, and an empty name is refused before any lookup.
        CreateAccount("kit@example.com", "secret1", "Kit");
        var renamed = Answer(done => DBUserMgr.Instance.UpdateUsername(done, name));
        Assert.Equal((false, message), renamed);
        // A refused rename leaves the local username as it was.
        Assert.Equal("Kit", DBUserMgr.Instance.SelfUserProfile.Username);
    }

    [Fact]
    public void BankBalanceChangesOnTheServerAndRefusesAnOverdraft()
    {
        Boot();
        CreateAccount("pip@example.com", "secret1");
        var bank = "user-data/bank/" + DBUserMgr.Instance.SelfUserId;
        // Bank applies a change and returns (coins, gems, ok). The first call takes 0/0 to 50/3.
        // The second would leave 40 coins but -1 gems, so the whole change is refused and the
        // balance stays at 50/3.
        Assert.Equal((50, 3, true), Bank(50, 3));
        Assert.Equal((50, 3, false), Bank(-10, -4));
        // The refused change never reached the server: the stored balance still matches the first
        // call.
        Assert.Equal("{\"coins\":50,\"gems\":3}", Backend.Json(bank));
    }
}
