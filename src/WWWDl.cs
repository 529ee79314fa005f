/*
 * Downloads one image from a fixed URL and shows it on this object's UI Image as a 64×64 sprite
 * with point filtering. Start launches the UnityWebRequest coroutine by name, and OnDestroy stops
 * it if the object goes away first. DlCoroutine does the same through the WWW class, but nothing
 * here starts it.
 */
using UnityEngine;   
using System.Collections;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Networking;

public class WWWDl : MonoBehaviour {

    /// <summary>
    /// Both coroutines download this URL.
    /// </summary>
    private string url = "https://firebasestorage.googleapis.com/v0/b/YOUR_PROJECT_ID.appspot.com/o/images%2F-L-GNUA9TuWZCFGq0sZv.png?alt=media&token=YOUR_DOWNLOAD_TOKEN";


    IEnumerator DlCoroutine()
    {
        while (!Caching.ready) yield return null;

        int size = 64;

        WWW www = new WWW(url);
        yield return www;
        Texture2D tex = www.texture;
        tex.filterMode = FilterMode.Point;
        Image img = GetComponent<Image>();
        img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(size, size);

    }

    IEnumerator DlAndCacheCoroutine()
    {
        // A DownloadHandlerTexture decodes the response body into a Texture2D.
        DownloadHandlerTexture handler = new DownloadHandlerTexture();
        

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.downloadHandler = handler;
            // Suspends the coroutine until the request finishes.
            yield return request.Send();

            // On failure the error is only logged, and the Image keeps its current sprite.
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
            }

            else
            {
                int size = 64;

                Texture2D tex = handler.texture;
                // Point filtering keeps pixel edges sharp when the image is scaled to 64×64.
                tex.filterMode = FilterMode.Point;
                Image img = GetComponent<Image>();
                // The sprite spans the whole texture, with its pivot at the center.
                img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                RectTransform rect = GetComponent<RectTransform>();
                rect.sizeDelta = new Vector2(size, size);

            }
        }
    }

    void Start()
    {
        // Started by name, so StopAllCoroutines in OnDestroy can end it.
        StartCoroutine("DlAndCacheCoroutine");
    }

    void OnDestroy()
    {
        // Ends the download coroutine so it does not go on after the object is destroyed.
        StopAllCoroutines();
    }
}
