using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A grid that asks its controller for its cells; reloading recycles the cells it had.
/// </summary>
public class CollectionView : MonoBehaviour
{
    internal CollectionViewController controller;
    readonly List<CollectionViewCell> shown = new List<CollectionViewCell>();
    readonly List<(CollectionViewCell prefab, CollectionViewCell cell)> made = new List<(CollectionViewCell, CollectionViewCell)>();

    public void ReloadData()
    {
        shown.ForEach(cell => cell.gameObject.SetActive(false));
        shown.Clear();
        int count = controller.GetNumberOfCells(this);
        for (int i = 0; i < count; i++)
        {
            shown.Add(controller.GetCellView(this, i));
        }
    }

    /// <summary>A cell of the prefab that is not in use, or a new one in this grid.</summary>
    public CollectionViewCell GetCellView(CollectionViewCell cellPrefab)
    {
        CollectionViewCell cell = made.Where(m => m.prefab == cellPrefab && !shown.Contains(m.cell)).Select(m => m.cell).FirstOrDefault();
        if (cell == null)
        {
            cell = Instantiate(cellPrefab, transform);
            made.Add((cellPrefab, cell));
        }
        return cell;
    }
}
