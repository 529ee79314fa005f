using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Header cell showing the user's counts and description.
/// </summary>
public class ProfileUserInfoView : TableViewCell {
    public Text UserCreationCount;
    public Text UserFollowerCount;
    public Text UserFollowingCount;
    public Text UserDescription;
    public Button EditProfile;
    public Image UserIcon;

    void Start() {
        EditProfile.onClick.AddListener(OnClickButtonEditProfile);
        // Tapping the user icon opens the same profile editing as the edit button, so the icon
        // needs a Button on it or a parent.
        UserIcon.GetComponentInParent<Button>().onClick.AddListener(OnClickButtonEditProfile);
        // no need to worry about the image, the name and the decription, since it just change the panel only, the rest should be done in sceneview.
    }
    void OnClickButtonEditProfile() {
        IClickEditProfile[] comps = transform.root.GetComponents<IClickEditProfile>();

        foreach (IClickEditProfile each in comps) {
            each.OnClickEditProfile();
        }
    }
}
