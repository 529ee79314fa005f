// Stand-in for the GIF recorder plug-in (a device feature): a stopped recording is "saved" as a small file it keeps
// and answers with its path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProGifManager
{
    static ProGifManager instance;
    public static ProGifManager Instance { get { return instance ?? (instance = new ProGifManager()); } }

    /// <summary>The files saved so far, by path.</summary>
    public static readonly Dictionary<string, byte[]> Saved = new Dictionary<string, byte[]>();
    float length;

    public static void Reset() { instance = null; Saved.Clear(); }

    public void SetRecordSettings(bool autoAspect, int width, int height, float duration, int fps, int loop, int quality) { length = duration; }

    public void StartRecord(Camera camera, Action<float> onRecordProgress, Action onRecordDurationMax, bool autoClear)
    {
        onRecordProgress?.Invoke(0f);
    }

    public void StopAndSaveRecord(Action onStartSave, Action<int, float> onSaveProgress, Action<int, string> onFileSaved, string filename)
    {
        onStartSave?.Invoke();
        var id = Saved.Count + 1;
        var path = "ProGif/" + (string.IsNullOrEmpty(filename) ? "recording_" + id : filename) + ".gif";
        Saved[path] = System.Text.Encoding.ASCII.GetBytes("GIF89a " + length + "s");
        onSaveProgress?.Invoke(id, 1f);
        onFileSaved?.Invoke(id, path);
    }

    public void Clear() { }

    public void PlayGif(string gifPath, Image targetImage, Action<float> onLoading, bool optimizeMemory)
    {
        onLoading?.Invoke(1f);
    }
}
