/*
 * Keeps this object above and behind a randomly chosen pet, records a short GIF through
 * ProGifManager when the save-GIF button is pressed, and shows the result in a popup. takeGif
 * shrinks the viewport and starts recording. The stopRecord coroutine restores the viewport after
 * recordLength seconds, encodes the file and passes its path to _Play, which plays it in
 * resultImage and calls openPopup. openPopup resets the buttons and clears startRecord, which ends
 * one capture cycle. gifPathSaved is shared by the gallery save and the upload. The upload is
 * tagged with ownerName from the username polling and petzName from the followed pet, and its URL
 * fills the two copyable link buttons.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class TakeGifShot : MonoBehaviour {

    public RenderTexture renderTexture;

    public UnityEngine.UI.Button SaveGifButton, ShareButton, SaveButton, closeButton;
    public UnityEngine.UI.Image resultImage;
    public GameObject resultPopup;
    public Camera mCamera;
    public GameObject pet2follow;
    public UnityEngine.UI.Toggle checkTransparent, checkAnimated;

    public GameObject LinkArea;
    public UnityEngine.UI.Button BBCodeArea, DirectCodeArea;

    /// <summary>
    /// Length of the recording in seconds. takeGif resets it to 2, and the same value sets how long
    /// stopRecord waits before stopping.
    /// </summary>
    float recordLength = 2.0f;
    /// <summary>
    /// True from the start of takeGif until openPopup clears it. While true, a second press of the
    /// save-GIF button does nothing, and only then does takePng run.
    /// </summary>
    bool startRecord = false;

    /// <summary>
    /// The "petz_" and "owner_" prefixes are extended with the pet's name and the username once
    /// known, and both go into the upload's tag list.
    /// </summary>
    string petzName = "petz_";
    string ownerName = "owner_";
    /// <summary>
    /// Both links are replaced with the uploaded GIF's URL; the link buttons copy whatever value
    /// these hold at click time.
    /// </summary>
    string forumLink = "https://";
    string directLink = "https://";
    /// <summary>
    /// Set only by _Play. While it is null or empty, SaveToGallery returns without doing anything.
    /// </summary>
    string gifPathSaved;

    /// <summary>
    /// Offset from the followed pet's position to this object. LateUpdate picks it again every
    /// frame from the pet's pose.
    /// </summary>
    Vector3 offset = Vector3.zero;

    Rect camRect = new Rect(0, 0, 300, 300);

    /// <summary>
    /// Polls every second until a username exists, and tags use an empty owner meanwhile.
    /// </summary>
    IEnumerator setUsername(float time2wait)
    {

        yield return new WaitForSeconds(time2wait);

        // Each link in the chain may still be null early on, so all three are checked. If any is
        // missing, the name is blanked and the check is retried.
        if (DBUserMgr.Instance != null && DBUserMgr.Instance.SelfUserProfile!=null && DBUserMgr.Instance.SelfUserProfile.Username != null)
        {
            ownerName = "owner_" + DBUserMgr.Instance.SelfUserProfile.Username;
            yield break;
        }
        else
        {
            ownerName = string.Empty;
            // Starts a fresh coroutine with a one-second delay and lets this one end, so only one
            // poll is pending at a time.
            StartCoroutine(setUsername(1.0f));
        }
    }

    void Start()
    {

        StartCoroutine(setUsername(0.5f));

        // Same standing-pose offset that LateUpdate uses in its default branch.
        offset = new Vector3(0, 15.9f, -16);

        SaveGifButton.onClick.AddListener(takeGif);
        ShareButton.onClick.AddListener(shareGif);
        SaveButton.onClick.AddListener(SaveToGallery);
        closeButton.onClick.AddListener(closePopup);

        // The delegates read forumLink and directLink when clicked, not when registered, so they
        // copy the links filled in after an upload.
        BBCodeArea.onClick.AddListener(delegate {
            copyLink(forumLink);
        });

        DirectCodeArea.onClick.AddListener(delegate {
            copyLink(directLink);
        });
    }

    private void shareGif()
    {
        // Stays disabled until the next openPopup, so a captured GIF can be uploaded only once.
        ShareButton.interactable = false;
        UploadApi(gifPathSaved);
    }

    void copyLink(string link)
    {
        UniClipboard.SetText(link);
        Debug.Log("copied link "+link);
        // Finds the label by the child name "DescText"; renaming that child makes this lookup
        // fail.
        LinkArea.transform.Find("DescText").GetComponent<UnityEngine.UI.Text>().text = "Copied to Clipboard!";
    }

    void UploadApi(string gifFilePath)
    {
        Debug.Log("uploadAPi called");

        // Tags the upload with the fixed app tag, the owner and the pet. The returned id is then
        // used to fetch the hosted GIF's details.
        GiphyManager.Instance.Upload(gifFilePath, new List<string>() { "TalroTix",ownerName,petzName}, (uploadResult) => {

            Debug.Log("Upload response, Unique Gif Id: " + uploadResult.data.id);

            GiphyManager.Instance.GetById(uploadResult.data.id, (getByIdResult) => {

                // Both links come from the same original URL; the forum form wraps it as "[img]" +
                // url + "[/img]".
                directLink = getByIdResult.data.images.original.url;
                forumLink = "[img]" + getByIdResult.data.images.original.url + "[/img]";

                DirectCodeArea.GetComponentInChildren<UnityEngine.UI.Text>().text = directLink;
                BBCodeArea.GetComponentInChildren<UnityEngine.UI.Text>().text = forumLink;

                // The link area appears only once the URL is known; openPopup hides it again for
                // the next capture.
                LinkArea.SetActive(true);

            }, null);

        }, (progress) =>
        {

            // Progress is a fraction; 0.347 becomes Mathf.Round(34.7) = 35 and shows "35%". At 1
            // the text switches to "WAIT..." until the id lookup finishes.
            if (progress < 1)
            {
                var progressPercent = Mathf.Round(progress * 100);
                ShareButton.GetComponentInChildren<UnityEngine.UI.Text>().text = progressPercent+"%";
            }
            else
            {
                ShareButton.GetComponentInChildren<UnityEngine.UI.Text>().text = "WAIT...";
            }

        }, null);

        Debug.Log("uploadAPi finish call");
    }

    void SaveToGallery()
    {
        if (string.IsNullOrEmpty(gifPathSaved))
        {
            return;
        }

        FilePathName fp = new FilePathName();

        // Reads the saved file's bytes in a coroutine and writes them to the device gallery with a
        // .gif extension. If no data comes back, nothing is saved.
        StartCoroutine(fp.LoadFileWWW(gifPathSaved, (data) =>
        {
            if (data != null)
            {
                string savePath = MobileMedia.SaveBytes(data, "TalroTix", fp.GeFileNameWithoutExt(true), ".gif", true);
            }
        }));
        // Runs at once, so the popup starts closing before the file has finished loading.
        closePopup();
    }

    void takePng()
    {
        if (startRecord)
        {
            // Renders one 300x300 frame into a temporary render texture. The target must be set
            // before Render and the texture made active before ReadPixels; both are reset
            // afterwards and the texture destroyed.
            mCamera.pixelRect = new Rect(0, 0, Screen.width, Screen.height);

            int resWidth = 300;
            int resHeight = 300;

            RenderTexture rt = new RenderTexture(resWidth, resHeight, 32);
            mCamera.targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.ARGB32, false);

            mCamera.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);

            screenShot.filterMode = FilterMode.Point;
            // Apply uploads the read pixels to the texture before it is wrapped in a sprite.
            screenShot.Apply();

            Sprite s = Sprite.Create(screenShot, new Rect(0, 0, resWidth, resWidth), new Vector2(0f, 0f));

            resultImage.sprite = s;

            mCamera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);

            openPopup();
        }
    }

    void takeGif()
    {
        if (!startRecord)
        {
            SaveGifButton.interactable = false;
            closePopup();

            startRecord = true;

            ProGifManager gifMgr = ProGifManager.Instance;

            // ORs the "Water" layer bit into the culling mask, so that layer is drawn in the
            // recording.
            mCamera.cullingMask = mCamera.cullingMask | 1 << LayerMask.NameToLayer("Water");

            recordLength = 2.0f;

            gifMgr.SetRecordSettings(false, 150, 150, recordLength, 12, 0, 1);

            // Shrinks the viewport to 300x300 starting at screen centre for recording. stopRecord
            // sets it back to full screen.
            mCamera.pixelRect = new Rect(Screen.width / 2, Screen.height / 2, 300, 300);

            if (pet2follow!=null)
            {
                // Names the pet in the upload tags; without a followed pet, the previous name or
                // the bare prefix stays.
                petzName = "petz_"+pet2follow.name;
            }

            // Tints the button while recording; openPopup restores its idle colour.
            SaveGifButton.GetComponent<UnityEngine.UI.Image>().color = new Color(0.08627451f, 0.59607846f, 0.6039216f);

            // Uses Camera.main only when mCamera is null.
            gifMgr.StartRecord(mCamera != null ? mCamera : Camera.main,
                (progress) =>
                {
                }, () =>
                {
                }, true);

            // Recording runs for recordLength seconds before stopRecord takes over.
            StartCoroutine(stopRecord(recordLength));
        }
    }

    void closePopup()
    {
        // Hides the popup by scaling its height to 0 over half a second; openPopup scales it back
        // to 1.
        iTween.ScaleTo(resultPopup, new Vector3(1, 0, 1), 0.5f);
    }

    IEnumerator stopRecord(float time2wait)
    {

        yield return new WaitForSeconds(time2wait);
        mCamera.pixelRect = new Rect(0, 0, Screen.width, Screen.height);

        // Swaps the button's icon for a percentage label while the GIF is encoded; openPopup
        // restores the icon and clears the text.
        SaveGifButton.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().enabled = false;
        SaveGifButton.GetComponentInChildren<UnityEngine.UI.Text>().text = "0%";

        ProGifManager gifMgr = ProGifManager.Instance;

        gifMgr.StopAndSaveRecord(() =>
        {
        },
       (id, progress) =>
       {
           if (progress < 1)
           {
               var progressPercent = Mathf.Round(progress * 100);

               SaveGifButton.GetComponentInChildren<UnityEngine.UI.Text>().text = progressPercent + "%";
           }
           else
           {

           }
       },
       (id, path) =>
       {

           // Clears the recorder once the file is saved, before playback starts.
           gifMgr.Clear();

           _Play(path, resultImage);
       }, string.Empty);

    }

    private void _Play(string gifPath, UnityEngine.UI.Image targetImage)
    {
        ProGifManager.Instance.PlayGif(gifPath, targetImage, (progress) =>
        {

        }, false);

        // Stores the path for SaveToGallery and shareGif.
        gifPathSaved = gifPath;
        openPopup();
    }

    void openPopup()
    {
        // Resets the popup for a new GIF: hides the old links, restores the upload label and the
        // status text.
        LinkArea.SetActive(false);
        ShareButton.GetComponentInChildren<UnityEngine.UI.Text>().text = "UPLOAD";
        LinkArea.transform.Find("DescText").GetComponent<UnityEngine.UI.Text>().text = "Success!";
        iTween.ScaleTo(resultPopup, new Vector3(1, 1, 1), 0.5f);
        SaveGifButton.GetComponent<UnityEngine.UI.Image>().color = new Color(0.49019608f, 0.7882353f, 0.7254902f);
        SaveGifButton.GetComponentInChildren<UnityEngine.UI.Text>().text = string.Empty;
        SaveGifButton.transform.Find("Image").GetComponent<UnityEngine.UI.Image>().enabled = true;
        SaveGifButton.interactable = true;
        startRecord = false;
        ShareButton.interactable = true;

        List<string> messages = new List<string>(){
            "Nice Shot!", "Super Cute!", "Super Cutie!", "Awesome!", "Great Take!",
            "Beautiful!", "Say Cheese!", "Wow!", "Ridiculously Photogenic!", "Lovely!",
            "Wonderful!", "Magical!"
        };

        // The integer Random.Range excludes its upper bound, so each of the twelve messages can be
        // picked.
        resultPopup.GetComponentInChildren<UnityEngine.UI.Text>().text = messages[Random.Range(0, messages.Count)];
    }

    void LateUpdate()
    {
        // A pet tagged "Petz" is chosen at random only when none is followed; the choice is kept
        // until that object is gone.
        if (pet2follow==null)
        {
            GameObject[] gos;
            gos = GameObject.FindGameObjectsWithTag("Petz"); 
            if(gos.Length>0)
            {
                pet2follow = gos[Random.Range(0,gos.Length)];
            }
        }

        if (pet2follow != null)
        {
            // Needs a PetAI component on the pet. The height offset is 14.3 when picked up, 15
            // when lying down and 15.9 otherwise, always 16 units back.
            if(pet2follow.GetComponent<PetAI>().didPickUp)
            {
                offset = new Vector3(0, 14.3f, -16);
            }
            else if(pet2follow.GetComponent<PetAI>().isLyingDown)
            {
                offset = new Vector3(0, 15f, -16);
            }
            else
            {
                offset = new Vector3(0, 15.9f, -16);
            }

            // Done in LateUpdate, so the position follows the pet after it has moved that frame.
            transform.position = pet2follow.transform.position + offset;
        }
    }
}
