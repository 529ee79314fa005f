/*
 * Shows pets in a grid of three per row for adding pets to a trade. SetDataList stores parallel
 * lists of pet records and pet ids, then reloads. Each row view fetches its pets by id through
 * DBPetMgr. Scrolling down forwards the ids of pets two rows ahead to a callback, together with
 * the pet list and each index.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class TradeAddPetTableViewController : TableViewController
{
    #region Private Variables

    /// <summary>
    /// Pet ids in display order. PetIdList[i] is fetched for grid slot i, so this list must be at
    /// least as long as PetList.
    /// </summary>
    private List<int> PetIdList;

    private List<PetInfo_old> PetList;

    Action<int, List<PetInfo_old>, int> OnScrollDownToRefreshOlderFeedOneByOne;

    #endregion

    #region PublicMethods

    public TradeAddPetTableViewController()
    {
    }

    public void SetDataList(List<PetInfo_old> petList, List<int> petIdList)
    {
        PetList = petList;
        PetIdList = petIdList;
        view.ReloadData();
    }

    public void SetCellViewButtonListenrer(Action<int, List<PetInfo_old>, int> onScrollDownToRefreshOlderFeedOneByOne)
    {
        OnScrollDownToRefreshOlderFeedOneByOne = onScrollDownToRefreshOlderFeedOneByOne;
    }

    #endregion

    #region PrivateMethods

    public override int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller view)
    {
        if (PetList == null)
        {
            return 0;
        }
        else
        {
            // Rows are rounded up: 7 pets make 3 rows, and the last row holds one pet.
            return Mathf.CeilToInt(PetList.Count / 3f);
        }
    }

    public override EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller view, int dataIndex, int cellIndex)
    {
        var baseCell = view.GetCellView(GetCell(dataIndex));
        baseCell.gameObject.SetActive(true);
        baseCell.gameObject.transform.SetParent(view.ScrollRect.content);
        if (baseCell is PetIconParentView)
        {
            var cell = (PetIconParentView)baseCell;
            SetProfileParentPetIconView(cell, cellIndex);
        }

        return baseCell;
    }

    void SetProfileParentPetIconView(PetIconParentView itemView, int cellIndex)
    {
        itemView.CachePetList(PetList);
        for (int i = 0; i < itemView.ChildList.Count; i++)
        {
            // The slot index is the row times the slots per row, plus the column: with three
            // slots, row 2 column 1 is pet 7. The row count assumes three, so each row view should
            // have three children.
            var idx = cellIndex * itemView.ChildList.Count + i;
            // Every slot is hidden first. Slots past the end stay hidden, and the others go to
            // GetOnePet with that slot's SetPet as the callback.
            itemView.ChildList[i].gameObject.SetActive(false);
            if (idx >= PetList.Count)
                continue;
            DBPetMgr.Instance.GetOnePet(PetIdList[idx], itemView.ChildList[i].SetPet, false);
        }
    }

    public override void RefreshOlderFeedOneByOne(int refreshIndex)
    {
        if (OnScrollDownToRefreshOlderFeedOneByOne != null && PetIdList != null)
        {
            // Looks two rows ahead and requests three ids per row: index 3 becomes 5, covering ids
            // 15 to 17.
            refreshIndex += 2;
            for (int i = 0; i < 3; i++)
            {
                var idx = refreshIndex * 3 + i;
                if (idx < PetIdList.Count)
                {
                    OnScrollDownToRefreshOlderFeedOneByOne.Invoke(PetIdList[idx], PetList, idx);
                }
            }
        }
    }

    #endregion
}
