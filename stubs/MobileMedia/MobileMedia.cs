// Stand-in for the gallery-save plug-in (a device feature): saving is recorded and answered with the path it
// would have; FilePathName reads the recorder's saved files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public static class MobileMedia
{
    public static readonly List<string> SavedPaths = new List<string>();

    public static string SaveBytes(byte[] bytes, string folderName, string fileNameWithoutExtension, string extension, bool isImage)
    {
        var path = "Gallery/" + folderName + "/" + fileNameWithoutExtension + extension;
        SavedPaths.Add(path);
        return path;
    }
}

public class FilePathName
{
    string lastPath;

    public IEnumerator LoadFileWWW(string path, Action<byte[]> onLoaded)
    {
        lastPath = path;
        yield return null;
        ProGifManager.Saved.TryGetValue(path, out var bytes);
        onLoaded(bytes);
    }

    public string GeFileNameWithoutExt(bool withDate)
    {
        var name = Path.GetFileNameWithoutExtension(lastPath ?? "file");
        return withDate ? name + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") : name;
    }
}
