/*
 * Builds a user's profile page as scroller rows: a profile info row, an empty row, then a grid of
 * the user's pets, three per row. SetDataList stores the user id and the parallel pet and id
 * lists, then reloads. When given a saved scroll position, it restores that position at the end of
 * the frame behind a loading mask. The profile row fills its text from a profile fetched by id,
 * and it locks editing unless the id equals SelfUserId. Grid rows fetch pets by id, and scrolling
 * down forwards ids two rows ahead to a callback.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class UserProfileTableViewController : TableViewController
{
    #region Private Variables

    private List<int> PetIdList;

    private List<PetInfo_old> PetList;

    Action OnPullRefreshNewer;

    Action<int, List<PetInfo_old>, int> OnScrollDownToRefreshOlderFeedOneByOne;

    public GameObject TableViewLoadingMask;

    /// <summary>
    /// The user whose profile is shown; it is compared with SelfUserId to decide whether editing
    /// stays enabled.
    /// </summary>
    private string UserId;

    #endregion

    #region PublicMethods

    public UserProfileTableViewController()
    {
    }

    public void SetDataList(string userId, List<PetInfo_old> petList, List<int> petIdList, float lastScrollPosition = 0)
    {
        PetList = petList;
        PetIdList = petIdList;
        UserId = userId;
        view.ReloadData();
        // A position at or near zero skips both the restore and the mask.
        if (lastScrollPosition > Mathf.Epsilon)
        {
            StartCoroutine(WaitOneFrame(lastScrollPosition));
        }
    }

    IEnumerator WaitOneFrame(float lastPostion)
    {
        // The mask appears only once the coroutine starts, after the reload, and hides once the
        // position is set.
        TableViewLoadingMask.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        view.ScrollPosition = lastPostion;
        TableViewLoadingMask.gameObject.SetActive(false);
    }

    public void SetCellViewButtonListenrer(Action onPullRefreshNewer, Action<int, List<PetInfo_old>, int> onScrollDownToRefreshOlderFeedOneByOne)
    {
        OnPullRefreshNewer = onPullRefreshNewer;
        OnScrollDownToRefreshOlderFeedOneByOne = onScrollDownToRefreshOlderFeedOneByOne;
    }

    #endregion

    #region PrivateMethods

    /// <summary>
    /// Row 0 is the profile info, row 1 is the empty cell, and every later row is a row of the pet
    /// grid.
    /// </summary>
    protected override TableViewCell GetCell(int dataIndex)
    {
        if (dataIndex == 0)
        {
            return cellViewPrefabs[(int)ProfileCellType.ProfileUserInfoView];
        }

        if (dataIndex == 1)
        {
            return cellViewPrefabs[(int)ProfileCellType.EmptyCell];
        }

        return cellViewPrefabs[(int)ProfileCellType.ProfileParentView];
    }

    public override int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller view)
    {
        if (PetList == null)
        {
            // Without a pet list, only the profile row is shown.
            return 1;
        }
        else
        {
            // For example, 5 pets make 2 grid rows, so 4 rows in all.
            var countItem = Mathf.CeilToInt(PetList.Count / 3f);
            // The first cell is ProfileUserInfoView .... no pet shows here
            countItem +=2;
            return countItem;
        }
    }

    public override EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller view, int dataIndex, int cellIndex)
    {
        var baseCell = view.GetCellView(GetCell(dataIndex));
        baseCell.gameObject.SetActive(true);
        baseCell.gameObject.transform.SetParent(view.ScrollRect.content);
        if (dataIndex == 0 && baseCell is ProfileUserInfoView)
        {
            var profileView = (ProfileUserInfoView)baseCell;
            // The pet count comes from the local list, and shows 0 when the list is null.
            profileView.UserCreationCount.text = PetList == null ? "0" : PetList.Count.ToString();

            if (!string.IsNullOrEmpty(UserId))
            {
                // The profile arrives through a callback that writes into this profileView. An
                // empty or null about text gets a default message, and the avatar is replaced only
                // when the user has one.
                DBUserMgr.Instance.GetUserProfileWithUserId(UserId, (user) =>
                {
                    if (user.UserAbout != string.Empty && user.UserAbout != null)
                    {
                        profileView.UserDescription.text = user.UserAbout;
                    }
                    else
                    {
                        profileView.UserDescription.text = "Who is this mysterious Petzian? Nobody knows!"
                        + Environment.NewLine + "(Hint: update your profile to change this message)";
                    }

                    if (user.UserAvatar != string.Empty && user.UserAvatar != null)
                    {
                        profileView.UserIcon.sprite = user.AvatarImage;
                    }
                }, false);

                Debug.Log("userid is " + UserId + ", self is " + DBUserMgr.Instance.SelfUserId);
                // For any user other than SelfUserId, the edit button is relabeled and disabled,
                // and so is the avatar's button.
                if (UserId != DBUserMgr.Instance.SelfUserId)
                {
                    profileView.EditProfile.GetComponentInChildren<Text>().text =  "FOLLOW   (COMING SOON)";
                    profileView.EditProfile.interactable = false;
                    profileView.UserIcon.GetComponentInParent<Button>().interactable = false;
                }
            }
        }
        else
        {
            // Skips the profile row and the empty row, so grid row 0 is data row 2: cellIndex 3
            // becomes grid row 1, which holds pets 3 to 5.
            cellIndex -= 2;
            if (baseCell is PetIconParentView)
            {
                var cell = (PetIconParentView)baseCell;
                SetProfileParentPetIconView(cell, cellIndex);
            }
        }

        return baseCell;
    }

    /// <summary>
    /// Uses the same slot mapping as the trade grid: every slot is hidden first, and slots within
    /// PetList are filled by fetching PetIdList[idx].
    /// </summary>
    void SetProfileParentPetIconView(PetIconParentView itemView, int cellIndex)
    {
        itemView.CachePetList(PetList);
        for (int i = 0; i < itemView.ChildList.Count; i++)
        {
            var idx = cellIndex * itemView.ChildList.Count + i;
            itemView.ChildList[i].gameObject.SetActive(false);
            if (idx >= PetList.Count)
                continue;
            DBPetMgr.Instance.GetOnePet(PetIdList[idx], itemView.ChildList[i].SetPet, false);
        }
    }

    /// <summary>
    /// Pull-to-refresh is forwarded only when a callback has been set.
    /// </summary>
    public override void RefreshingNewer()
    {
        if (OnPullRefreshNewer != null)
        {
            OnPullRefreshNewer.Invoke();
        }
    }

    public override void RefreshOlderFeedOneByOne(int refreshIndex)
    {
        if (OnScrollDownToRefreshOlderFeedOneByOne != null && PetIdList != null)
        {
            // Same look-ahead as the trade grid: two rows ahead, three ids per row.
            refreshIndex += 2;
            // Each id goes to the callback together with the shared pet list and its index, and
            // ids past the end of the list are skipped.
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
