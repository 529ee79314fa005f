// Stand-in for the engine's web requests (UnityWebRequest, DownloadHandlerTexture, WWW): a download URL of the
// storage replacement answers with the stored file's bytes, or HTTP 404 where no file is stored; any other URL fails
// with a network error.
using System;
using System.Net;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(2, 2);
                if (data != null) texture.LoadImage(data);
                return texture;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public UnityWebRequest(string url) { this.url = url; }
        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url) { downloadHandler = new DownloadHandler() }; }

        /// <summary>
        /// The request finishes before this method returns, with isDone already true and the
        /// operation already finished; in Unity it runs in the background and completes on a later
        /// frame.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var bytes = Firebase.Backend.Download(url);
            if (bytes == null && Firebase.Backend.StoragePathOf(url) != null)
            {
                isHttpError = true;
                error = "HTTP/1.1 404 Not Found";
            }
            else if (bytes == null)
            {
                isNetworkError = true;
                error = "Cannot resolve destination host";
            }
            else
            {
                if (downloadHandler == null) downloadHandler = new DownloadHandler();
                downloadHandler.data = bytes;
            }
            isDone = true;
            var op = new UnityWebRequestAsyncOperation();
            op.Finish();
            return op;
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;
        public WWW(string url)
        {
            request = new Networking.UnityWebRequest(url) { downloadHandler = new Networking.DownloadHandlerTexture() };
            request.SendWebRequest();
        }
        public override bool keepWaiting { get { return !request.isDone; } }
        public Texture2D texture { get { return ((Networking.DownloadHandlerTexture)request.downloadHandler).texture; } }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        public void Dispose() { }
    }
}
