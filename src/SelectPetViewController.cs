using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The SelectPet screen the editor's load button opens: one SelectPetView for each of the signed-in user's pets;
/// choosing one goes back to the editor with it.
/// </summary>
public class SelectPetViewController : ViewController, IClickPetInfo
{
    const string EditorScene = "1CreatePetzScene";

    public GameObject PetViewPrefab;
    public Transform Transform2SpawnPet;
    public Button ButtonBack;

    void Start()
    {
        ButtonBack.onClick.AddListener(() => LoadScene(EditorScene));
        DBPetMgr.Instance.GetOwnedPet(DBUserMgr.Instance.SelfUserId, petIds =>
        {
            foreach (int petId in petIds)
            {
                DBPetMgr.Instance.GetOnePet(petId, pet =>
                {
                    GameObject go = Instantiate(PetViewPrefab, Transform2SpawnPet);
                    go.SetActive(true);
                    var view = go.GetComponent<SelectPetView>();
                    view.SetNormalPet(pet);
                    view.SetMode(SelectPetView.SelectMode.Single);
                }, false);
            }
        }, true);
    }

    public void OnClickPet(PetInfo pet)
    {
        LoadScene(EditorScene, pet);
    }
}
