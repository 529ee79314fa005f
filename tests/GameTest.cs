using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh at the splash scene, on the seed's data, and drives it frame by frame.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        // Each test is a new run of the game: the statics the game keeps for the length of a run start empty.
        foreach (var name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(Purchaser).GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        GameHost.Start(echo: false);
    }

    /// <summary>Runs the boot until the home is open.</summary>
    protected static void Boot()
    {
        Until(() => SceneLoaded("1MyHomeScene3D") && !SceneLoaded("Loading"), 10f);
        GameHost.Frames(2);
    }

    protected static bool SceneLoaded(string name)
    {
        return Enumerable.Range(0, SceneManager.sceneCount).Any(i => SceneManager.GetSceneAt(i).name == name);
    }

    protected static void Until(Func<bool> condition, float seconds = 5f)
    {
        for (float waited = 0f; !condition(); waited += Time.frameDeltaTime)
        {
            Assert.True(waited < seconds, "Timed out waiting. Errors: " + string.Join("\n", Engine.Errors));
            GameHost.Frames(1);
        }
    }

    /// <summary>Calls the game and waits for its (success, message) answer.</summary>
    protected static (bool, string) Answer(Action<Action<bool, string>> call)
    {
        (bool, string)? answer = null;
        Engine.Run(() => call((success, message) => answer = (success, message)));
        Until(() => answer != null);
        return answer.Value;
    }

    protected static void CreateAccount(string email, string password, string username = null)
    {
        var created = Answer(done => DBUserMgr.Authentication.CreateAccount(email, password, password, done));
        Assert.True(created.Item1, created.Item2);
        if (username != null)
        {
            var named = Answer(done => DBUserMgr.Instance.UpdateUsername(done, username));
            Assert.True(named.Item1, named.Item2);
        }
    }

    /// <summary>Changes the signed-in user's bank through the game's own call; answers (coins, gems, went through).</summary>
    protected static (int, int, bool) Bank(int coinDelta, int gemDelta)
    {
        (int, int, bool)? result = null;
        Engine.Run(() => DBUserMgr.Instance.MutateServerBankBalance(coinDelta, gemDelta, (c, g, ok) => result = (c, g, ok)));
        Until(() => result != null);
        return result.Value;
    }

    /// <summary>Publishes a pet for the signed-in user through the game's own call, as the editor does.</summary>
    protected static int PublishPet(string name, bool male = true)
    {
        var holders = SceneTable.PetHolders.Keys.ToDictionary(key => key, key => (RectTransform)new GameObject(key).transform);
        var pet = OfflinePet.StartEditPet(name, male, "A good pet.", new Texture2D(512, 512), holders);
        bool? published = null;
        Engine.Run(() => PetInfo.PublicPet(pet, ok => published = ok));
        Until(() => published != null);
        Assert.True(published);
        return DBPetMgr.Instance.PetCacheWithId.Keys.Max();
    }

    /// <summary>
    /// Two players, each made in a run of their own: Pip (pets 1001 and 1002) and Kit (pet 1003). The game then starts again
    /// with Pip signed in, on the home.
    /// </summary>
    protected static (string pip, string kit) TwoPlayers()
    {
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        var pip = DBUserMgr.Instance.SelfUserId;
        PublishPet("Biscuit");
        PublishPet("Mochi", false);
        GameHost.Restart(false);
        Boot();
        CreateAccount("kit@example.com", "secret1", "Kit");
        var kit = DBUserMgr.Instance.SelfUserId;
        PublishPet("Pickle");
        SignInAgain("pip@example.com");
        return (pip, kit);
    }

    /// <summary>Starts the game again and signs in as the player, as a second session.</summary>
    protected static void SignInAgain(string email)
    {
        GameHost.Restart(false);
        Boot();
        var login = Answer(done => DBUserMgr.Authentication.Login(email, "secret1", done));
        Assert.True(login.Item1, login.Item2);
        GameHost.Frames(1);
    }

    /// <summary>Reads a published pet through the game's pet cache.</summary>
    protected static PetInfo PublishedPet(int petId)
    {
        PetInfo pet = null;
        Engine.Run(() => DBPetMgr.Instance.GetOnePet(petId, read => pet = read, false));
        Until(() => pet != null);
        return pet;
    }

    /// <summary>Opens a screen the way the game does, from the screen that is open.</summary>
    protected static void Open(eScene scene, params object[] records)
    {
        Engine.Run(() => ViewController.LoadedPopUpScene.Last().LoadScene(scene, records));
        Until(() => SceneLoaded(ViewController.SceneName(scene)));
        GameHost.Frames(3);
    }

    /// <summary>Boots, makes an account with the named pets, and opens the home signed in.</summary>
    protected static void HomeWithPets(params string[] pets)
    {
        Boot();
        CreateAccount("pip@example.com", "secret1", "Pip");
        foreach (var pet in pets) PublishPet(pet);
        Engine.Run(() => SceneManager.LoadScene("1MyHomeScene3D"));
        Until(() => GameObject.FindGameObjectsWithTag("Petz").Length == System.Math.Min(3, pets.Length));
        GameHost.Frames(2);
    }

    protected static T Find<T>(string path) where T : Component
    {
        return GameHost.Find<T>(path);
    }

    protected static string Text(string path)
    {
        return Find<Text>(path).text;
    }

    /// <summary>The active rows of a list.</summary>
    protected static GameObject[] Cells(string content)
    {
        return GameHost.Find(content).transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToArray();
    }

    protected static bool Active(string path)
    {
        return GameHost.Find(path) != null;
    }
}
