/*
 * Runs the account-creation screen. The player either fills in an email form or signs up as a
 * guest, then reaches a username panel where they also build an avatar from an icon and a
 * background colour. Start wires the button listeners, and PassDownObject supplies the callback
 * that reports back to the previous screen. Both exits from the name panel save the avatar as a
 * "hex;spriteName" string, call that callback with true and unload this scene. Back reports false
 * without saving.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using Firebase.Database;
using Newtonsoft.Json;

public class CreateAccountViewController : ViewController
{
    [Header("Create Account")]
    public GameObject CreateAccPanel;
    public InputField Email;
    public InputField Password;
    public InputField PasswordConfirm;
    public Button CreateAccountButton;
    public Text AccErrorMsg;
    public Button GuestButton;

    [Header("Create Account")]
    public GameObject NamePanel;
    public InputField Username;
    public Button SetName;
    public Button Later;
    public Text NameErrorMsg;

    [Header("AvatarArea")]

    public GameObject AvatarImg; //the real avatar image generated
    public GameObject AvatarArea;
    public Button[] avButtons; //different group ava option
    public Button BGColorButton;
    public GameObject SelectColorPalette;
    /// <summary>
    /// Buttons of the currently opened icon subset, fetched again each time a group is selected.
    /// </summary>
    private Button[] selectAvExtra; //ava in the subset
    private String hexString;



    [Header("Guest Need to Wait")]
    public GameObject GuestPanel;
    public Text GuestErrorMsg;

    [Space(8)]
    public Button BackButton;

    /// <summary>
    /// Stays null unless PassDownObject receives an Action&lt;bool&gt;.
    /// </summary>
    private Action<bool> rewind2LastScreenCallback;

    void Start ()
    {
        CreateAccountButton.onClick.AddListener(OnClickCreateAccount);
        SetName.onClick.AddListener(OnClickUpdateName);
        Later.onClick.AddListener(OnClickSetNameLater);

        BackButton.onClick.AddListener(OnClickBackButton);
        GuestButton.onClick.AddListener(OnClickCreateGuestAccount);

        ///setting avatar
        for (int i = 0; i < avButtons.Length; i++)
        {
            var idx = i;
            // Copying i into idx gives each lambda its own index; capturing i directly would make
            // every button use the value i holds after the loop ends.
            avButtons[idx].onClick.AddListener(() => selectAvIcon(idx));
        }
    }

    protected override void PassDownObject(object[] receiveObjects)
    {
        for (int i = 0; i < receiveObjects.Length; i++)
        {
            // If several Action<bool> objects arrive, the last one wins.
            if (receiveObjects[i] is Action<bool>)
            {
                rewind2LastScreenCallback = (Action<bool>)receiveObjects[i];
            }
        }
    }

    void OnClickCreateGuestAccount()
    {
        // Back is hidden while the guest request runs and is restored only on failure; on success
        // the guest panel stays up.
        BackButton.gameObject.SetActive(false);
        BackButton.interactable = false;
        CreateAccPanel.SetActive(false);
        GuestPanel.SetActive(true);

        DBUserMgr.Authentication.CreateAccountGuest((isSuccess, errorMsg) =>
        {
            Debug.Log("Guest Account " + isSuccess);
            if (isSuccess == false)
            {
                BackButton.gameObject.SetActive(true);
                BackButton.interactable = true;
                GuestErrorMsg.text = errorMsg;
            }
            else
            {
                rewind2LastScreenCallback(true);
            }
        });
    }

    void OnClickCreateAccount()
    {
        // On failure the error text is shown and the form stays; on success the player goes
        // straight to the name panel.
        DBUserMgr.Authentication.CreateAccount(Email.text, Password.text, PasswordConfirm.text, (isSuccess, errorMsg) =>
       {
           if (isSuccess == false)
           {
               AccErrorMsg.text = errorMsg;
           }
           else
           {
               ShowUserNamePanel();
           }
       });

    }


    private static String colorToHex(Color32 color)
    {
        // The Color is converted implicitly to Color32 bytes and alpha is dropped, so (255, 128,
        // 0) yields "FF8000".
        String hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    private void doUpdateUserAvatar()
    {
        Color mCurrentColor = AvatarImg.GetComponent<Image>().color;
        hexString = colorToHex(mCurrentColor);
        string avatarIconName = AvatarImg.transform.Find("Image").gameObject.GetComponent<Image>().sprite.name;
        // This produces, for example, "FF8000;" followed by the child sprite's name.
        string avatarString = hexString + ";" + avatarIconName;
        updateDatabaseUserAvatar(avatarString);
    }

    private void updateDatabaseUserAvatar(string avatarString)
    {
        DBRef.UserProfileReference.Child(DBUserMgr.Instance.SelfUserId).Child("avatar").SetValueAsync(avatarString).ContinueWith(task =>
            {
                // On failure only the exception is logged; the local profile copy changes only
                // after a completed write.
                if (task.IsFaulted || task.IsCanceled)
                {
                    Debug.LogError(task.Exception);
                }
                else if (task.IsCompleted)
                {
                    //self
                    DBUserMgr.Instance.SelfUserProfile.UserAvatar = avatarString;
                }
            });
    }

    private void selectAvIcon(int idx)
    {
        AvatarImg.transform.Find("Image").gameObject.GetComponent<Image>().sprite = avButtons[idx].transform.Find("Image").gameObject.GetComponent<Image>().sprite;
        // The scene must name each subset container "Scroll" plus the group index, for example
        // Scroll2 for avButtons[2].
        AvatarArea.transform.Find("Scroll" + idx).gameObject.SetActive(true);
        selectAvExtra = AvatarArea.transform.Find("Scroll" + idx).transform.Find("Viewport").gameObject.GetComponentsInChildren<Button>();
        Debug.Log("selectavextra num " + selectAvExtra.Length);
        // The same buttons are rewired every time a group is chosen, so old listeners are cleared
        // first to stop handlers from stacking.
        for (int i = 0; i < selectAvExtra.Length; i++)
            selectAvExtra[i].onClick.RemoveAllListeners();

        for (int i2 = 0; i2 < selectAvExtra.Length; i2++)
        {
            var idxx = i2;
            // extraButton is captured per iteration, and its sprite is read when the button is
            // clicked, not now.
            var extraButton = selectAvExtra[idxx];
            Debug.Log("i2 is  " + i2 + ", idxx " + idxx);
            selectAvExtra[idxx].onClick.AddListener(() => changeSelectedIcon(extraButton.gameObject.transform.Find("Image").gameObject.GetComponent<Image>().sprite));
        }
    }

    private void changeSelectedIcon(Sprite selectedIcon)
    {
        AvatarImg.transform.Find("Image").gameObject.GetComponent<Image>().sprite = selectedIcon;

    }

    public void openColorMenu()
    {
        Vector3 pos = new Vector3(1f, 1f, 1f);
        // Tweens only the y scale to 1 over 0.35 s; closeColorMenu collapses it back to y 0.
        iTween.ScaleTo(SelectColorPalette, iTween.Hash("y", pos.y, "time", 0.35f, "easetype", iTween.EaseType.easeInOutCirc));

    }

    public void closeColorMenu()
    {
        Vector3 pos = new Vector3(1f, 0f, 1f);
        iTween.ScaleTo(SelectColorPalette, pos, 0.35f);
    }

    // Callback from clicking a Color Palette
    public void changeSelectedColor(Image color)
    {
        // The colour is applied only if the primary mouse button is down when this runs;
        // AvatarImg's colour later becomes the hex part of the saved avatar.
        if (Input.GetMouseButton(0))
        {
            BGColorButton.GetComponent<Image>().color = color.color;
            AvatarImg.GetComponent<Image>().color = color.color;
        }
    }

    public void TurnOffAvatarExtraSelect(GameObject ExtraSelect)
    {
        ExtraSelect.SetActive(false);
    }

    ///setting name 
    private void OnClickUpdateName()
    {
        // The callback comes first and the name second. On success the avatar is saved, the
        // previous screen gets true and the scene unloads.
        DBUserMgr.Instance.UpdateUsername((isSuccess, errorMsg) =>
        {
            if (isSuccess == true)
            {
                doUpdateUserAvatar();
                rewind2LastScreenCallback(true);
                UnloadSelfScene();
            }
            else
            {
                NameErrorMsg.text = errorMsg;
            }
        }, Username.text);
    }

    private void ShowUserNamePanel()
    {
        BackButton.gameObject.SetActive(false);
        CreateAccPanel.SetActive(false);
        NamePanel.SetActive(true);
    }

    private void OnClickSetNameLater()
    {
        // The avatar is saved even when naming is skipped.
        doUpdateUserAvatar();
        if (rewind2LastScreenCallback != null)
        {
            rewind2LastScreenCallback(true);
        }
        UnloadSelfScene();
    }

    private void OnClickBackButton()
    {
        if (rewind2LastScreenCallback != null)
        {
            // False is reported and the avatar is not saved.
            rewind2LastScreenCallback(false);
        }
        UnloadSelfScene();
    }

}
