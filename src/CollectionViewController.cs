/*
 * Hands a CollectionView its cells. Awake registers this controller on the view, so view must be
 * assigned before Awake runs. The view then asks GetNumberOfCells how many cells there are, and
 * GetCellView for each one. GetCellView asks the view for an instance of the prefab that GetCell
 * picks, and activates it before returning it. GetCell always picks the first prefab unless a
 * subclass overrides it.
 */
using UnityEngine;

/// <summary>
/// Feeds a CollectionView its cells, made from cellPrefabs.
/// </summary>
public class CollectionViewController : MonoBehaviour
{
    public CollectionView view;
    public CollectionViewCell[] cellPrefabs;

    void Awake()
    {
        view.controller = this;
    }

    protected virtual CollectionViewCell GetCell(int dataIndex)
    {
        return cellPrefabs[0];
    }

    public virtual int GetNumberOfCells(CollectionView collectionView)
    {
        // Zero by default, so a view driven by this base controller shows no cells until a
        // subclass overrides the count.
        return 0;
    }

    public virtual CollectionViewCell GetCellView(CollectionView collectionView, int dataIndex)
    {
        // The view makes or reuses a cell from the chosen prefab; it is activated here because the
        // prefab itself may be inactive.
        CollectionViewCell cell = collectionView.GetCellView(GetCell(dataIndex));
        cell.gameObject.SetActive(true);
        return cell;
    }
}
