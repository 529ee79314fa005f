using System.Linq;
using UnityEngine.UI;

/// <summary>
/// A user's profile: the name, and the table with the profile row and the user's pets, three a row. Opened without
/// a record, it shows the signed-in user.
/// </summary>
public class UserProfileViewController : ViewController
{
    public Text UserName;
    public Button BackButton;

    void Start()
    {
        BackButton.onClick.AddListener(Back);
    }

    protected override void PassDownObject(object[] receiveObjects)
    {
        UserProfileScene scene = receiveObjects.OfType<UserProfileScene>().FirstOrDefault();
        Show(scene == null ? DBUserMgr.Instance.SelfUserId : scene.UserId);
    }

    void Show(string userId)
    {
        var table = GetComponent<UserProfileTableViewController>();
        DBUserMgr.Instance.GetUserProfileWithUserId(userId, user => UserName.text = user.Username, false);
        DBPetMgr.Instance.GetOwnedPet(userId, petIds =>
        {
            table.SetDataList(userId, petIds.Select(id => new PetInfo_old()).ToList(), petIds);
        }, true);
    }
}
