/*
 * Opens the device's mail client with a feedback message already filled in. The body names the
 * logged-in user, the app version, the device model and the OS.
 */
using UnityEngine;

public class SendMail : MonoBehaviour {

	public void EmailUs()
	{
		string email = "beta@support.example";
		string subject = MyEscapeURL("Pixel Petz: Feedback, Suggestions & Bugs");
		string p = "Not logged in";
		// A user id that is null or empty leaves the "Not logged in" placeholder in place.
		if(!string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
		{
			p = DBUserMgr.Instance.SelfUserProfile.Username;
		}
		string body = MyEscapeURL("Enter your message here\n\n\n\n________\n\nPlease Do Not Modify This\n\nPixer: "+p+"\n\nBuild: " + Application.version+ "\n\nModel: " + SystemInfo.deviceModel  + "\n\nOS: " + SystemInfo.operatingSystem + "\n\n________");    
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}
	private string MyEscapeURL (string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
