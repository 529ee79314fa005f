using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows up to six pets of one user in a trade.
/// </summary>
public class TradePetCollectionView : CollectionViewController
{
    // for recording the picked pet from others.
    // which is going to apply for the choice pet.
    List<PetInfo> list;
    string ListUserId;
    bool IsEditMode;
    public void SetPetList(List<PetInfo> _list, string ListOwner, bool isEditMode) {
        list = _list;
        ListUserId = ListOwner;
        IsEditMode = isEditMode;
        view.ReloadData();
    }

    public override int GetNumberOfCells(CollectionView view) {
        if (list == null) { return 0; }
        int count = list.Count;
        // Capped at six, e.g. eight pets give six cells.
        return count > 6 ? 6 : count;
    }

    public override CollectionViewCell GetCellView(CollectionView view, int dataIndex) {
        CollectionViewCell cell = view.GetCellView(this.GetCell(dataIndex));
        cell.gameObject.SetActive(true);
        TradePetView comp = cell.GetComponent<TradePetView>();
        // for cases where the size mismatch.

        if (dataIndex < list.Count) {
            comp.SetPet(list[dataIndex], ListUserId, IsEditMode);
        } else {
            comp.SetPet(null, ListUserId, IsEditMode);
        }

        return cell;
    }
}
