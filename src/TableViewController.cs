using EnhancedUI.EnhancedScroller;
using UnityEngine;

/// <summary>
/// Base of the scrolling tables: feeds its EnhancedScroller (view) with cells made from cellViewPrefabs. Pulling
/// the list down past its top asks for newer rows; scrolling down asks, ScrollDownRefreshIndexOffset rows before
/// the end, for older ones, and for each row that comes into view, one by one.
/// </summary>
public class TableViewController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller view;
    public TableViewCell[] cellViewPrefabs;

    protected int ScrollDownRefreshIndexOffset = 4;

    void Awake()
    {
        view.Delegate = this;
        view.scrollerScrolled = OnScrolled;
    }

    void OnScrolled(EnhancedScroller scroller, Vector2 value, float scrollPosition)
    {
        if (value.y > 1f)
        {
            RefreshingNewer();
            return;
        }
        int count = GetNumberOfCells(scroller);
        float top = 0f;
        int firstShown = 0;
        while (firstShown < count - 1 && top + GetCellViewSize(scroller, firstShown) <= scrollPosition)
        {
            top += GetCellViewSize(scroller, firstShown);
            firstShown++;
        }
        RefreshOlderFeedOneByOne(firstShown);
        if (firstShown >= count - ScrollDownRefreshIndexOffset)
        {
            RefreshOlderFeed();
        }
    }

    protected virtual TableViewCell GetCell(int dataIndex)
    {
        return cellViewPrefabs[0];
    }

    public virtual int GetNumberOfCells(EnhancedScroller scroller)
    {
        return 0;
    }

    public virtual float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        TableViewCell cell = GetCell(dataIndex);
        return cell.aspectRatio > Mathf.Epsilon
            ? scroller.ScrollRect.GetComponent<RectTransform>().rect.width / cell.aspectRatio
            : cell.height;
    }

    public virtual EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        EnhancedScrollerCellView cell = scroller.GetCellView(GetCell(dataIndex));
        cell.gameObject.SetActive(true);
        return cell;
    }

    public virtual void RefreshingNewer()
    {
    }

    public virtual void RefreshOlderFeed()
    {
    }

    public virtual void RefreshOlderFeedOneByOne(int refreshIndex)
    {
    }
}
