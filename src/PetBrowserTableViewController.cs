/*
 * Shows a list of pet ids in an EnhancedScroller, one per row, sorted with the highest id first.
 * SetDataList sorts the list and reloads the scroller while showing a loading mask. The mask hides
 * at once, or only after a saved scroll position is applied at the end of the frame.
 * Pull-to-refresh and scroll-down requests go to the callbacks set by SetCellViewButtonListenrer.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class PetBrowserTableViewController : TableViewController
{
    #region Public Variables

    [HideInInspector]
    public List<int> PetList;

    #endregion

    #region Private Variables

    Action OnPullRefreshNewer;

    Action<int> OnScrollDownToRefreshOlderFeedOneByOne;

    public GameObject TableViewLoadingMask;

    #endregion

    #region PublicMethods

    public PetBrowserTableViewController()
    {
    }

    public void SetCellViewButtonListenrer(Action onPullRefreshNewer, Action<int> onScrollDownToRefreshOlderFeedOneByOne)
    {
        OnPullRefreshNewer = onPullRefreshNewer;
        OnScrollDownToRefreshOlderFeedOneByOne = onScrollDownToRefreshOlderFeedOneByOne;
    }

    public void SetDataList(List<int> petList, float lastScrollPosition = 0)
    {
        PetList = petList;
        // Sorts the caller's list in place by id, in descending order, because PetList refers to
        // that same object.
        PetList.Sort((x, y) => y.CompareTo(x));
        TableViewLoadingMask.SetActive(true);
        view.ReloadData();
        // Cancels any pending restore from an earlier call, so it cannot move the scroll or hide
        // the mask during this one.
        StopAllCoroutines();
        if (lastScrollPosition > Mathf.Epsilon)
        {
            StartCoroutine(WaitOneFrame(lastScrollPosition));
        }
        else
        {
            TableViewLoadingMask.SetActive(false);
        }
    }

    #endregion

    #region PrivateMethods

    IEnumerator WaitOneFrame(float lastPostion)
    {
        yield return new WaitForEndOfFrame();
        view.ScrollPosition = lastPostion;
        TableViewLoadingMask.SetActive(false);
    }

    public override int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller view)
    {
        if (PetList == null)
        {
            return 0;
        }
        else
        {
            return PetList.Count;
        }
    }

    public override EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller view, int dataIndex, int cellIndex)
    {
        var baseCell = view.GetCellView(GetCell(dataIndex));
        baseCell.gameObject.SetActive(true);
        baseCell.gameObject.transform.SetParent(view.ScrollRect.content);
        // A cell that lacks a PetInfoCardCellView gets one added, so every row can receive SetPet.
        var cell = baseCell.gameObject.GetComponent<PetInfoCardCellView>();
        if (cell == null)
        {
            cell = baseCell.gameObject.AddComponent<PetInfoCardCellView>();
        }

        cell.enabled = true;
        cell.SetPet(PetList[dataIndex]);
        return baseCell;
    }

    public override void RefreshingNewer()
    {
        if (OnPullRefreshNewer != null)
        {
            OnPullRefreshNewer.Invoke();
        }
    }

    public override void RefreshOlderFeedOneByOne(int refreshIndex)
    {
        // Requests the pet seven rows past the one reported: index 3 asks for PetList[10]. Nothing
        // is sent when that index passes the end of the list.
        refreshIndex += 7;
        if (OnScrollDownToRefreshOlderFeedOneByOne != null && PetList != null && refreshIndex < PetList.Count)
        {
            OnScrollDownToRefreshOlderFeedOneByOne.Invoke(PetList[refreshIndex]);
        }
    }

    #endregion
}
