using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The home, the 3D room. Nobody signed in: the title screen opens over it, and tells it when a login succeeds.
/// </summary>
public class MyHomeViewController : ViewController
{
    void Start()
    {
        if (string.IsNullOrEmpty(DBUserMgr.Instance.SelfUserId))
        {
            SceneManager.LoadScene("StartGame", LoadSceneMode.Additive);
        }
        else
        {
            LoginSuccess();
        }
    }

    public void LoginSuccess()
    {
        Debug.Log("Welcome home, " + DBUserMgr.Instance.SelfUserProfile.Username + "!");
    }
}
