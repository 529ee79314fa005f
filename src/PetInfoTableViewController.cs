/*
 * Lays out a pet's page as scroller rows: the pet picture at row 0, the description at row 1 when
 * it is non-empty, then one row per comment. dataOffset holds the row where comments start.
 * SetPetData and SetCommentList must run before Reload, which first measures every row height by
 * filling hidden template views and forcing a layout rebuild. It then reloads in the way the
 * ReloadType asks. GetCellViewSize and GetCell read those heights and the offset, and GetCellView
 * fills the cells and keeps the first flash-reply comment cell for a later highlight.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class PetInfoTableViewController : TableViewController
{
    #region private variables

    /// <summary>
    /// Measured height of the description row; it is set only when the description is shown.
    /// </summary>
    private float DescriptionCellSize;

    #endregion

    #region private variable

    /// <summary>
    /// Heights of the comment rows in comment order, so index i matches comments[i].
    /// </summary>
    List<float> cellViewSize = new List<float>();
    List<Comment> comments;

    Action RefreshOlderComment;

    /// <summary>
    /// Template views used here only for measuring; the indented one measures replies.
    /// </summary>
    public CommentMessageCellView CellSizeCal;

    public CommentMessageCellView indentCellSizeCal;

    public PetPageDescription DescriptionSizeCal;

    public enum ReloadType
    {
        None,
        Normal,
        PostComment,
        Reply,
        ShowRelatedComment
    }

    /// <summary>
    /// The first cell that showed a comment with IsFlashReply; the ShowRelatedComment jump flashes
    /// it when it holds the target comment.
    /// </summary>
    private CommentMessageCellView FlashCellView;

    /// <summary>
    /// Number of rows before the first comment: 1 for the picture, or 2 when the description is
    /// also shown.
    /// </summary>
    int dataOffset = 1;

    #endregion

    #region PublicMethods

    PetInfo PetData;

    private bool showDescription;

    public PetInfoTableViewController()
    {
    }

    public void SetPetData(PetInfo petData)
    {
        PetData = petData;
        // A non-empty description adds a row, which shifts every comment down by one.
        if (!string.IsNullOrEmpty(PetData.Description))
        {
            showDescription = true;
            dataOffset = 2;
        }
    }

    public void Reload(ReloadType reloadType, int showCommentIdx = -1)
    {
        ScrollDownRefreshIndexOffset = 16;
        // Heights are rebuilt before any reload, because the scroller asks for row sizes while it
        // reloads.
        CalculateCellSize();

        // Normal and Reply keep the visible item in place. PostComment does the same and then
        // scrolls to the top over one second. None only remeasures.
        if (reloadType == ReloadType.Normal)
        {
            view.ReloadDataAndMaintainItemPosition();
        }
        else if (reloadType == ReloadType.PostComment)
        {
            view.ReloadDataAndMaintainItemPosition();
            StartCoroutine(LeapToTop(1f));
        }
        else if (reloadType == ReloadType.Reply)
        {
            view.ReloadDataAndMaintainItemPosition();
        }
        else if (reloadType == ReloadType.ShowRelatedComment && showCommentIdx > -1)
        {
            // Does a full reload, then a tweened jump lasting half a second. When the jump ends,
            // the flash runs only if the remembered cell shows that same comment.
            view.ReloadData();
            // The comments start after the pet pic and, when there is one, the description.
            view.JumpToDataIndex(showCommentIdx + dataOffset,  .5f, 0, true,
                EnhancedUI.EnhancedScroller.EnhancedScroller.TweenType.easeInOutExpo, .5f, () =>
                {
                    if (FlashCellView.CommentCache.CommentId == comments[showCommentIdx].CommentId)
                    {
                        FlashCellView.FlashForRelatedComent();
                    }
                });
        }
    }

    private void CalculateCellSize()
    {
        // Cleared first so the list holds exactly one height for each current comment.
        cellViewSize.Clear();
        if (showDescription)
        {
            DescriptionCellSize = DescriptionSizeCal.SetDescription(PetData.Description);
        }

        for (int i = 0; i < comments.Count; i++)
        {
            var comment = comments[i];
            RectTransform cellRectTransform = null;
            if (comment.IsRepliesComment)
            {
                indentCellSizeCal.Message.text = comment.Message;
                // The elapsed-time text is filled as well, since it is part of the measured
                // layout.
                indentCellSizeCal.PassedSendTime.text = Utility.FormatTimeSpan(DateTime.Now - comment.MessageSendTime);
                cellRectTransform = indentCellSizeCal.transform as RectTransform;
            }
            else
            {
                CellSizeCal.Message.text = comment.Message;
                CellSizeCal.PassedSendTime.text = Utility.FormatTimeSpan(DateTime.Now - comment.MessageSendTime);
                cellRectTransform = CellSizeCal.transform as RectTransform;
            }

            // Forces the layout to update now, so that sizeDelta.y reflects this comment's text
            // rather than the previous one's.
            LayoutRebuilder.ForceRebuildLayoutImmediate(cellRectTransform);
            cellViewSize.Add(cellRectTransform.sizeDelta.y);
        }
    }

    public override float GetCellViewSize(EnhancedUI.EnhancedScroller.EnhancedScroller view, int dataIndex)
    {
        // The picture row keeps the prefab's aspect ratio across the width of the scroll view: a
        // width of 1080 with a ratio of 1.5 gives 720. A ratio at or near zero falls back to the
        // prefab's fixed height.
        if (dataIndex == 0)
        {
            var rt = GetCell(dataIndex);
            if (rt.aspectRatio > Mathf.Epsilon)
            {
                return view.ScrollRect.GetComponent<RectTransform>().rect.width / rt.aspectRatio;
            }
            else
            {
                return rt.height;
            }
        }
        else if (dataIndex == 1 && showDescription)
        {
            return DescriptionCellSize;
        }

        // With the description shown, row 2 reads cellViewSize[0].
        return cellViewSize[dataIndex - dataOffset];
    }

    #endregion

    #region PrivateMethods

    protected override TableViewCell GetCell(int dataIndex)
    {
        if (dataIndex == 0)
        {
            return cellViewPrefabs[(int)InfoCardCellViewType.PetPic];
        }
        else if (dataIndex == 1 && showDescription)
        {
            return cellViewPrefabs[(int)InfoCardCellViewType.Description];
        }
        // Replies use the indented comment prefab, which matches the template used to measure
        // them.
        var comment = comments[dataIndex - dataOffset];

        if (comment.IsRepliesComment)
        {
            return cellViewPrefabs[(int)InfoCardCellViewType.Comment_Childreply];
        }
        else
        {
            return cellViewPrefabs[(int)InfoCardCellViewType.Comment];
        }
    }

    public override int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller view)
    {
        // There are no rows until both the pet and the comments are set.
        if (comments == null || PetData == null)
        {
            return 0;
        }
        return comments.Count + dataOffset;
    }

    public override EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller view, int dataIndex, int cellIndex)
    {
        var baseCell = view.GetCellView(GetCell(dataIndex));
        baseCell.gameObject.SetActive(true);
        baseCell.enabled = true;
        if (dataIndex == 0 && baseCell is PetProfileView)
        {
            var cell = (PetProfileView)baseCell;
            cell.SetPet(PetData);
        }
        else if (dataIndex == 1 && showDescription && baseCell is PetPageDescription)
        {
            var cell = (PetPageDescription)baseCell;
            cell.SetDescription(PetData.Description);
        }
        else if (baseCell is CommentMessageCellView)
        {
            var cell = (CommentMessageCellView)baseCell;
            // The comment index is taken from cellIndex, not from dataIndex.
            var commentIdx = cellIndex - dataOffset;
            var comment = comments[commentIdx];
            cell.SetComment(comment);
            if (FlashCellView == null)
            {
                if (comment.IsFlashReply)
                {
                    FlashCellView = cell;
                }
            }
        }

        return baseCell;
    }

    public override void RefreshOlderFeed()
    {
        if (RefreshOlderComment != null)
        {
            RefreshOlderComment.Invoke();
        }
    }

    /// <summary>
    /// Eases the scroll view to its top, where verticalNormalizedPosition is 1, over the given
    /// number of seconds. LeapedTime is a fraction from 0 to 1 that grows each frame by deltaTime
    /// divided by the duration. The final assignment lands exactly on 1, because the last lerp
    /// inside the loop uses a fraction below 1.
    /// </summary>
    private IEnumerator LeapToTop(float timeDurationInSecond)
    {
        float LeapedTime = 0f;
        float startPos = view.ScrollRect.verticalNormalizedPosition;
        while (LeapedTime < 1f)
        {
            view.ScrollRect.verticalNormalizedPosition = Mathf.Lerp(startPos, 1f, LeapedTime);
            LeapedTime += Time.deltaTime * (1f / timeDurationInSecond);
            yield return null;
        }
        view.ScrollRect.verticalNormalizedPosition = 1f;
    }

    public void SetCommentList(List<Comment> _comments)
    {
        // Keeps a reference to the caller's list, so later changes to that list show up at the
        // next Reload.
        comments = _comments;
    }

    public void SetRefreshDelegate(Action refreshOldComment)
    {
        RefreshOlderComment = refreshOldComment;
    }

    #endregion
}
