/*
 * Covers start-up and sign-in: the loading bar, the title panels and Escape handling, login by
 * email or user name, failed logins, the password reset flow, and the maintenance switch that
 * holds the game on the splash scene. Tests that need an existing account call CreateAccount in
 * one session, then GameHost.Restart(false) and a second Boot, and log in from the title screen
 * through the LogIn helper.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    const string Login = "StartGame/LoginPanel/";

    [Fact]
    public void BootCountsTheLoadingBarUpToFullThenOpensTheHomeWithTheTitleOverIt()
    {
        // Runs before Boot, so the loading scene is watched from its first frames.
        Until(() => SceneLoaded("Loading"));
        var bar = Find<Image>("Loading/ProgressBar");
        var number = Find<Text>("Loading/ProgressNum");
        var seen = new List<float>();
        // Samples the bar once per frame until the loading scene unloads.
        while (SceneLoaded("Loading"))
        {
            seen.Add(bar.fillAmount);
            GameHost.Frames(1);
        }
        Assert.True(seen.Distinct().Count() > 10, "the bar counts up in steps");
        // The samples must already be in ascending order, so the bar never moves backwards.
        Assert.Equal(seen.OrderBy(f => f).ToList(), seen);
        Assert.Equal("100%", number.text);
        Boot();
        Assert.True(SceneLoaded("1MyHomeScene3D"));
        Assert.True(Active("StartGame/StartOrLoginPanel/StartButton"));
        Assert.NotNull(DBUserMgr.Instance);
        // After boot no one is signed in, so the title overlay with its start button covers the
        // home scene.
        Assert.Null(DBUserMgr.Instance.SelfUserId);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TitlePanelsOpenCloseAndEscapeGoesBackThenQuits()
    {
        Boot();
        GameHost.Click("StartGame/StartOrLoginPanel/FakeStartButton");
        Assert.True(Active("StartGame/RulesPanel") && !Active("StartGame/StartOrLoginPanel"));
        GameHost.Click("StartGame/RulesPanel/CloseRulesButton");
        Assert.True(Active("StartGame/StartOrLoginPanel") && !Active("StartGame/RulesPanel"));
        GameHost.Click("StartGame/StartOrLoginPanel/ShowLoginButton");
        // The forgot-password link stays hidden until a login has failed.
        Assert.True(Active(Login + "Input1") && !Active(Login + "ForgetPWButton"));
        GameHost.Click(Login + "BackButton");
        Assert.True(Active("StartGame/StartOrLoginPanel") && !Active("StartGame/LoginPanel"));
        GameHost.Click("StartGame/StartOrLoginPanel/ShowLoginButton");
        // The first Escape closes the login panel without quitting. Only a second Escape at the
        // top panel requests a quit.
        GameHost.Key("Escape");
        Assert.True(Active("StartGame/StartOrLoginPanel") && !Active("StartGame/LoginPanel"));
        Assert.False(Application.QuitRequested);
        GameHost.Key("Escape");
        Assert.True(Application.QuitRequested);
    }

    /// <summary>
    /// Opens the login panel and submits the given name and password. It does not wait for the
    /// result.
    /// </summary>
    void LogIn(string user, string password)
    {
        GameHost.Click("StartGame/StartOrLoginPanel/ShowLoginButton");
        GameHost.Type(Login + "Input1", user);
        GameHost.Type(Login + "Password", password);
        GameHost.Click(Login + "LoginButton");
    }

    [Theory]
    [InlineData("pip@example.com")]
    [InlineData("Pip")]
    public void LoginWithEmailOrUserNameTellsTheHomeAndClosesTheTitle(string user)
    {
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        GameHost.Restart(false);
        Boot();
        LogIn(user, "secret1");
        // A successful login unloads the title scene, and the home greets the player by user name.
        Until(() => !SceneLoaded("StartGame"));
        Assert.Equal("pip@example.com", DBUserMgr.Instance.SelfUserProfile.UserEmailAddress);
        Assert.Equal("Welcome home, Pip!", Text("TopMenu/welcomeUser"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("pip@example.com", "wrong12", "The password is invalid.")]
    [InlineData("Nobody", "secret1", "No account has this username.")]
    public void FailedLoginShowsTheErrorAndTheForgotLink(string user, string password, string error)
    {
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        GameHost.Restart(false);
        Boot();
        LogIn(user, password);
        Until(() => Find<Text>(Login + "LoginErrorMessage").text.Length > 0);
        Assert.Equal(error, Find<Text>(Login + "LoginErrorMessage").text);
        Assert.True(Active(Login + "ForgetPWButton"));
        // After a failure the login button is enabled again and the title scene stays, so the
        // player can retry.
        Assert.True(Find<Button>(Login + "LoginButton").interactable);
        Assert.True(SceneLoaded("StartGame"));
    }

    [Fact]
    public void ForgotPasswordAnswersAValidEmailReturnsAfterASecondAndRefusesAnInvalidOne()
    {
        Boot();
        CreateAccount("pip@example.com", "secret1");
        GameHost.Restart(false);
        Boot();
        LogIn("pip@example.com", "wrong12");
        Until(() => Active(Login + "ForgetPWButton"));
        // In forgot mode the login button submits the reset request, and its label reads "Reset
        // Password".
        GameHost.Click(Login + "ForgetPWButton");
        GameHost.Type(Login + "Input1", "not-an-email");
        GameHost.Click(Login + "LoginButton");
        // A malformed email is refused at once, before any backend call, so no wait is needed.
        Assert.Equal("Email invalid", Find<Text>(Login + "LoginErrorMessage").text);
        GameHost.Type(Login + "Input1", "pip@example.com");
        GameHost.Click(Login + "LoginButton");
        Until(() => Active("StartGame/SuccessPanel/SuccessText") && !Active(Login + "Input1"));
        Assert.Contains("pip@example.com", Find<Text>("StartGame/SuccessPanel/SuccessText").text);
        Assert.Contains("pip@example.com", Firebase.Backend.SentResetMails);
        // The success panel stays up about a second. At 0.9 s the input is still hidden; by 1.1 s
        // the form is back.
        GameHost.Wait(0.9f);
        Assert.False(Active(Login + "Input1"));
        GameHost.Wait(0.2f);
        Assert.True(Active(Login + "Input1"));
        Assert.False(Active("StartGame/SuccessPanel"));
        Assert.Equal("Reset Password", Find<Text>(Login + "LoginButton/Text").text);
        GameHost.Type(Login + "Input1", "pip@example.com");
        GameHost.Click(Login + "LoginButton");
        Until(() => Active("StartGame/SuccessPanel/SuccessText"));
        // Escape during the success panel returns to the start panel, and neither the success
        // panel nor the form reappears afterwards.
        GameHost.Key("Escape");
        GameHost.Wait(1.2f);
        Assert.True(Active("StartGame/StartOrLoginPanel/StartButton"));
        Assert.False(Active("StartGame/SuccessPanel") || Active(Login + "Input1"));
    }

    [Fact]
    public void MaintenanceStatusSendsTheGameBackToTheSplash()
    {
        Boot();
        // Setting the server status away from "Online" sends the game to the splash scene within
        // two frames.
        Engine.Run(() => FirebaseDatabase.DefaultInstance.GetReference("game-setting/serverStatus/onlineStatus").SetValueAsync("Maintanence"));
        GameHost.Frames(2);
        Assert.Equal("0SplashScene", SceneManager.GetActiveScene().name);
        // Ten seconds later it must still be on the splash scene, with neither home nor title
        // loaded.
        GameHost.Wait(10f);
        Assert.Equal("0SplashScene", SceneManager.GetActiveScene().name);
        Assert.False(SceneLoaded("1MyHomeScene3D") || SceneLoaded("StartGame"));
        // Setting the status back to "Online" lets Boot finish normally.
        Engine.Run(() => FirebaseDatabase.DefaultInstance.GetReference("game-setting/serverStatus/onlineStatus").SetValueAsync("Online"));
        Boot();
        Assert.Empty(Engine.Errors);
    }
}
