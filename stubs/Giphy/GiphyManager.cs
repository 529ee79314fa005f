// Stand-in for the GIF upload service client (a server that can't be had): an upload is recorded and answered
// with an id made from the file; a lookup by id answers with a link under an example host.
using System;
using System.Collections.Generic;
using System.IO;

public class GiphyManager
{
    public class Original { public string url; }
    public class Images { public Original original; }
    public class GifData { public string id; public Images images; }
    public class Response { public GifData data; }

    static GiphyManager instance;
    public static GiphyManager Instance { get { return instance ?? (instance = new GiphyManager()); } }
    public static readonly List<string> Uploads = new List<string>();

    public static void Reset() { instance = null; Uploads.Clear(); }

    public void Upload(string filePath, List<string> tags, Action<Response> onComplete, Action<float> onProgress, Action<string> onFail)
    {
        Uploads.Add(filePath + " [" + string.Join(",", tags) + "]");
        onProgress?.Invoke(0.5f);
        onProgress?.Invoke(1f);
        onComplete(new Response { data = new GifData { id = Path.GetFileNameWithoutExtension(filePath) } });
    }

    public void GetById(string id, Action<Response> onComplete, Action<string> onFail)
    {
        onComplete(new Response { data = new GifData { id = id, images = new Images { original = new Original { url = "https://gifs.example/" + id + ".gif" } } } });
    }
}
