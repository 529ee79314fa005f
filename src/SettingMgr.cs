using System;
using System.Collections.Generic;
using Firebase.Database;
using Newtonsoft.Json;
using UnityEngine;

public enum ServerStatusType
{
    Online,
    Maintanence,
}

/// <summary>
/// Keeps the game settings the server holds under game-setting: the server status, which it watches, and the
/// prices of the editor's parts.
/// </summary>
public class SettingMgr : MonoBehaviour
{
    public class ServerStatus
    {
        [JsonProperty(PropertyName = "onlineStatus")]
        public ServerStatusType ServerOnlineStatus;
    }

    public static SettingMgr Instance { get; private set; }

    /// <summary>The server status last heard from the watch; null until it is heard.</summary>
    public ServerStatus LastServerStatus;

    /// <summary>Price of each part id; over 1000000 means the rest in gems.</summary>
    public Dictionary<string, int> PartsPrices = new Dictionary<string, int>();

    void Awake()
    {
        Instance = this;
    }

    public void KeepSyncServerStatus(Action<ServerStatus> onServerStatusChange)
    {
        DBRef.GameSettingReference.Child("serverStatus").ValueChanged += (sender, args) =>
        {
            if (args.DatabaseError != null || !args.Snapshot.Exists)
            {
                return;
            }
            LastServerStatus = JsonConvert.DeserializeObject<ServerStatus>(args.Snapshot.GetRawJsonValue());
            onServerStatusChange(LastServerStatus);
        };
    }

    public void LoadGameSettings(Action onLoaded)
    {
        DBRef.GameSettingReference.Child("partsPrices").GetValueAsync().ContinueWith(task =>
        {
            if (!task.IsFaulted && !task.IsCanceled && task.Result.Exists)
            {
                PartsPrices = JsonConvert.DeserializeObject<Dictionary<string, int>>(task.Result.GetRawJsonValue());
            }
            onLoaded();
        });
    }
}
