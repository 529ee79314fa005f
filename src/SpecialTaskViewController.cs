/*
 * Keeps one persistent server-status listener that reloads the splash scene during maintenance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Networking;
using Firebase.Database;


public class SpecialTaskViewController : ViewController
{
    public void Set()
    {
        var firstInstance = FindObjectOfType<SpecialTaskViewController>();
        // Any other instance returns here, so only one listener survives scene loads.
        if (firstInstance.gameObject != this.gameObject)
        {
            return;
        }
        DontDestroyOnLoad(this);

        SettingMgr.Instance.KeepSyncServerStatus(OnServerStatusChange);


    }

    private void OnServerStatusChange(SettingMgr.ServerStatus serverStatus)
    {
        if (serverStatus.ServerOnlineStatus == ServerStatusType.Maintanence)
        {
            // Single mode replaces all loaded scenes.
            SceneManager.LoadSceneAsync("Assets/Resources/Scenes/0SplashScene.unity", LoadSceneMode.Single);
        }
    }

}
