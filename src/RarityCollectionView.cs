/*
 * Shows one cell per rarity point: SetRarity stores the value and reloads the view, which then
 * asks GetNumberOfCells, so a rarity of 3 yields three active cells.
 */
using UnityEngine;

public class RarityCollectionView : CollectionViewController {
    int rarity;

    public override CollectionViewCell GetCellView(CollectionView view, int dataIndex) {
        CollectionViewCell cell = view.GetCellView(this.GetCell(dataIndex));
        cell.gameObject.SetActive(true);
        return cell;
    }
    public override int GetNumberOfCells(CollectionView view) {
        return rarity;
    }

    public void SetRarity(int _rarity) {
        rarity = _rarity; 
        view.ReloadData();
    }
}
