/*
 * Builds a list of a user's pets to pick from for a trade and writes the picks back. SetData keeps
 * the caller's list and requests the owned pet ids; OnGetPetList then spawns one SelectPetView per
 * id, and each view is filled when its pet loads and marked selected if the caller's list already
 * holds its PetId. The back button gathers the selected pets and refuses more than six; otherwise
 * it replaces the caller's list contents in place, notifies the controller and destroys the
 * spawned views.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectPetListView : MonoBehaviour
{
    public GameObject PetViewPrefab;

    public Transform Transform2SpawnPet;
    public Button ButtonBack;
    List<PetInfo> petDataList;
    List<int> petIdList;
    TradePetCollectionView view;
    TradeViewController vc;

    void Start() {
        ButtonBack.onClick.AddListener(OnClickButtonBackAndVerify);
    }

    
    /// <summary>
    /// Getting a list of PetInfo where you want to insert the information into.
    /// </summary>
    /// <param name="_list"></param>
    public void SetData(TradeViewController _vc, TradePetCollectionView _view, List<PetInfo> _list, string userID) {
        vc = _vc;
        view = _view;
        petDataList = _list;
        DBPetMgr.Instance.GetOwnedPet(userID, OnGetPetList, false);
    }

    void OnGetPetList(List<int> _list) {
        petIdList = _list;
        SetUI();
    }

    void SetUI() {
        for (int a = 0; a < petIdList.Count; a++) {
            GameObject go = Instantiate(PetViewPrefab, Vector3.zero, Quaternion.identity, Transform2SpawnPet);
            // The shared selection count is cleared with the first view, before any pet fills in.
            if(a == 0) {
                go.GetComponent<SelectPetView>().resetTotalSelected();
            }
            DBPetMgr.Instance.GetOnePet(petIdList[a], (PetInfo pet) => {
                // Matches by PetId rather than by reference, so a freshly loaded PetInfo counts as
                // selected when the earlier list holds the same id.
                bool isSelected = petDataList.Exists((PetInfo each) => {
                    return each.PetId == pet.PetId;
                });
                
                var comp = go.GetComponent<SelectPetView>();
                CacheAllView.Add(comp);
                comp.SetPet(pet, isSelected);
                comp.SetMode(SelectPetView.SelectMode.Multiple);
            }, false);
        }
    }

    List<SelectPetView> CacheAllView = new List<SelectPetView>();

    void OnClickButtonBackAndVerify() {
        List<PetInfo> toUpdate = new List<PetInfo>();
        for (int i = 0; i < CacheAllView.Count; i++) {
            if (CacheAllView[i].IsSelected) {
                toUpdate.Add(CacheAllView[i].CachedPet);
            }
        }

        // Example: seven selected pets log a message and return, leaving the list and the open
        // panel unchanged.
        if(toUpdate.Count > 6) {
            Debug.Log("Cannot Select more than 6 pet");
            return;
        }

        // Clear and AddRange edit the list object received in SetData, so the caller sees the new
        // selection without getting a new reference.
        petDataList.Clear();
        petDataList.AddRange(toUpdate);
        CacheAllView.Clear();

        vc.AddedPet(view);
        this.gameObject.SetActive(false);
        foreach (Transform t in Tools.GetChilds(Transform2SpawnPet)) {
            Destroy(t.gameObject);
        }
    }
}
