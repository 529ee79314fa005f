/*
 * Runs the top menu. A hamburger button toggles a scaled menu panel, a form changes the username
 * through DBUserMgr, and a support button opens a prefilled feedback email with device details.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TopMenuControl : MonoBehaviour
{
    public Button ButtonHamburger, ButtonSupport, SetName;
    public GameObject HamburgerMenu;

    /// <summary>
    /// Flipped on every hamburger click and decides whether that click opens or closes the panel.
    /// </summary>
    bool isHamburgerOpen = false;

    public InputField Username;
    public Text NameErrorMsg;

    public Text welcomeUser;

    void Start()
    {
        ButtonHamburger.onClick.AddListener(delegate { onClickHamburgerButton(); });
        SetName.onClick.AddListener(delegate { OnClickUpdateName(); });
        ButtonSupport.onClick.AddListener(delegate{emailUs();});
    }

    public void onClickHamburgerButton()
    {
        if (!isHamburgerOpen)
        {
            isHamburgerOpen = true;
            iTween.ScaleTo(HamburgerMenu, new Vector3(1, 1, 1), 0.5f);
            ButtonHamburger.GetComponent<Animator>().Play("hamburgeropen");
        }
        else
        {
            isHamburgerOpen = false;
            iTween.ScaleTo(HamburgerMenu, new Vector3(1, 0, 1), 0.5f);
            ButtonHamburger.GetComponent<Animator>().Play("hamburgerclose");
            // Closing clears the message and the typed name, so the form opens empty next time.
            NameErrorMsg.text = string.Empty;
            Username.text = string.Empty;
        }
    }

    void OnClickUpdateName()
    {
        // Accounts whose email reads "NotSet" count as guests and are refused before any request
        // is sent.
        if (DBUserMgr.Instance.SelfUserProfile.UserEmailAddress == "NotSet")
        {
            NameErrorMsg.text = "Guests can not set username.";
            return;
        }
        // The callback reports success or an error message. On success the welcome text is rebuilt
        // from the name stored in the profile.
        DBUserMgr.Instance.UpdateUsername((isSuccess, errorMsg) =>
        {
            if (isSuccess)
            {
                NameErrorMsg.text = "Successfully updated!";
                welcomeUser.text = "Welcome home, "+DBUserMgr.Instance.SelfUserProfile.Username+"!";
            }
            else
            {
                NameErrorMsg.text = errorMsg;
            }
        }, Username.text, null);
    }

    void emailUs()
    {
        string email = "beta@mail.example";
        string subject = MyEscapeURL("TalroTix: Feedback, Suggestions & Bugs");
        string user = "Not logged in";

        // The username is read only when a user id exists; otherwise the email says "Not logged
        // in".
        if(!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
        {
            user = DBUserMgr.Instance.SelfUserProfile.Username;
        }

        // Adds the build, device model and OS below a divider to help answer the report.
        string body = MyEscapeURL("Enter your message here\n\n\n\n________\n\nPlease Do Not Modify This\n\nPixer: "+user+"\n\nBuild: "+Application.version+"\n\nModel: "+SystemInfo.deviceModel+"\n\nOS: "+SystemInfo.operatingSystem+"\n\n________");

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

    string MyEscapeURL (string url)
	{
		// EscapeURL turns spaces into "+", which mailto links leave as literal plus signs;
		// replacing them gives "a b" → "a+b" → "a%20b".
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
