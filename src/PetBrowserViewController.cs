using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine.UI;

/// <summary>
/// The pet browser: every published pet (pet/petAvailability), newest first. The first pets' data is read ahead,
/// and each row coming into view has the pet seven rows further read; pulling down starts again from the newest.
/// </summary>
public class PetBrowserViewController : ViewController, IClickPetInfo, IClickUser
{
    public enum eBrowserMode
    {
        New,
    }

    const int PetsReadAhead = 8;

    public Button BackButton;

    PetBrowserTableViewController table;

    void Start()
    {
        table = GetComponent<PetBrowserTableViewController>();
        table.SetCellViewButtonListenrer(Refresh, petId => DBPetMgr.Instance.GetOnePet(petId, pet => { }, false));
        BackButton.onClick.AddListener(Back);
        SceneRecord = new PetBrowserScene { CurrentMode = eBrowserMode.New };
        Refresh();
    }

    protected override void PassDownObject(object[] receiveObjects)
    {
        if (receiveObjects.OfType<PetBrowserScene>().Any())
        {
            Refresh();
        }
    }

    void Refresh()
    {
        DBRef.PetReference.Child("petAvailability").GetValueAsync().ContinueWith(task =>
        {
            List<int> petIds = task.Result.Children.Select(each => int.Parse(each.Key)).OrderByDescending(id => id).ToList();
            foreach (int petId in petIds.Take(PetsReadAhead))
            {
                DBPetMgr.Instance.GetOnePet(petId, pet => { }, false);
            }
            table.SetDataList(petIds, ((PetBrowserScene)SceneRecord).LastScrollPosition);
        });
    }

    public void OnClickPet(PetInfo pet)
    {
        ((PetBrowserScene)SceneRecord).LastScrollPosition = table.view.ScrollPosition;
        LoadScene(eScene.PetInfo3D, new PetInfoScene(pet));
    }

    public void OnClickUser(string userId)
    {
        ((PetBrowserScene)SceneRecord).LastScrollPosition = table.view.ScrollPosition;
        LoadScene(eScene.UserProfile, new UserProfileScene(userId));
    }
}
