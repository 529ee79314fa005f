using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bar at the bottom of a page: each button tells the page's screen (BottomBarLoadScene) which screen to open.
/// </summary>
public class BottomPageBarView : MonoBehaviour
{
    public Button HomeButton;
    public Button PetBrowserButton;
    public Button NotificationButton;
    public Button UserProfileButton;

    void Start()
    {
        Tell(HomeButton, eScene.Home);
        Tell(PetBrowserButton, eScene.PetBrowser);
        Tell(NotificationButton, eScene.Notification);
        Tell(UserProfileButton, eScene.UserProfile);
    }

    void Tell(Button button, eScene scene)
    {
        button.onClick.AddListener(() => SendMessage("BottomBarLoadScene", scene, SendMessageOptions.DontRequireReceiver));
    }
}
