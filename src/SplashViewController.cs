using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start of the game, on the splash scene: makes the managers that live across scenes, starts the server
/// status watch, shows the loading screen while the game settings load (and while the server is in maintenance),
/// then opens the home.
/// </summary>
public class SplashViewController : ViewController
{
    public SpecialTaskViewController SpecialTask;

    IEnumerator Start()
    {
        CreateManager<DBUserMgr>(DBUserMgr.Instance);
        CreateManager<SettingMgr>(SettingMgr.Instance);
        CreateManager<DBPetMgr>(DBPetMgr.Instance);
        CreateManager<AudioManager>(AudioManager.Instance);
        SceneManager.LoadScene("Loading", LoadSceneMode.Additive);
        LoadingViewController loading = null;
        while (loading == null)
        {
            yield return null;
            loading = FindObjectOfType<LoadingViewController>();
        }
        loading.UpdateProgressBar(1, 3);
        yield return new WaitForSeconds(0.5f);

        SpecialTask.Set();
        loading.UpdateProgressBar(2, 3);
        bool settingsLoaded = false;
        SettingMgr.Instance.LoadGameSettings(() => settingsLoaded = true);
        // During maintenance the boot holds here until the server is back online.
        while (!settingsLoaded || (SettingMgr.Instance.LastServerStatus != null && SettingMgr.Instance.LastServerStatus.ServerOnlineStatus == ServerStatusType.Maintanence))
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        loading.UpdateProgressBar(3, 3);
        yield return new WaitForSeconds(0.5f);
        yield return null;
        SceneManager.LoadScene("1MyHomeScene3D", LoadSceneMode.Single);
    }

    /// <summary>A manager is made once; coming back to the splash finds it still there.</summary>
    static void CreateManager<T>(T existing) where T : MonoBehaviour
    {
        if (existing == null)
        {
            var manager = new GameObject(typeof(T).Name);
            manager.AddComponent<T>();
            DontDestroyOnLoad(manager);
        }
    }
}
