/*
 * Turns a flat list of notifications into a grouped, scrolling list for an EnhancedScroller, in
 * either trade mode or normal mode. SetDataList stores the mode, PrepareList splits the input into
 * groups sorted by newest update first, and CalTotalItem lays the groups out as one row sequence.
 * In that sequence each non-empty group is a separator row followed by its items. The scroller
 * then calls GetNumberOfCells and GetCellView, which use the stored separator indexes to map each
 * row back to a group and a position inside it.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class NotificationTableViewController : TableViewController
{
    #region Private Variables

    /// <summary>
    /// Chooses which group lists are filled and read; the layout and cell methods branch on it, so
    /// it must match the lists last built by PrepareList.
    /// </summary>
    private bool IsTrade;

    /// <summary>
    /// Trade notifications already seen whose reply status is Pending or Waiting; shown under the
    /// PENDING separator.
    /// </summary>
    private List<TradeNotification> PendingTradeNotification;

    /// <summary>
    /// Seen trade notifications with any other reply status; shown under the COMPLETED separator.
    /// </summary>
    private List<TradeNotification> EndedTradeNotification;

    /// <summary>
    /// Trade notifications never seen, meaning TimestampLastSeen is at or below -1; shown under
    /// NEW.
    /// </summary>
    private List<TradeNotification> UnseenTradeNotification;

    private List<Notification> UnseenNotification;

    private List<Notification> SeenNotification;

    /// <summary>
    /// Row index of each group's separator, or -1 when that group is empty. seenSeparatorIdx serves
    /// the pending group in trade mode and the seen group otherwise.
    /// </summary>
    private int unseenSeparatorIdx = -1;
    private int seenSeparatorIdx = -1;
    private int endedTradeIdx = -1;

    /// <summary>
    /// Rows the scroller shows: every item plus one separator row for each non-empty group.
    /// </summary>
    private int totalItemCount;

    public GameObject NoNotificationText;

    #endregion

    #region PublicMethods

    public NotificationTableViewController()
    {
    }

    /// <summary>
    /// IsTrade is set first because PrepareList branches on it, and the reload comes last so the
    /// scroller reads the new counts. Returns itself for chaining.
    /// </summary>
    public NotificationTableViewController SetDataList(List<Notification> notifications, bool isTrade)
    {
        IsTrade = isTrade;
        PrepareList(notifications);
        view.ReloadData();
        return this;
    }

    void PrepareList(List<Notification> allNotifications)
    {
        // The empty-state text shows only when the input holds no notifications at all.
        NoNotificationText.SetActive(allNotifications.Count == 0);

        if (IsTrade)
        {
            // Every element must be a TradeNotification, otherwise the cast throws
            // InvalidCastException.
            List<TradeNotification> tradeNotificationList = allNotifications.ConvertAll(each => (TradeNotification) each);
            UnseenTradeNotification = new List<TradeNotification>();
            PendingTradeNotification = new List<TradeNotification>();
            EndedTradeNotification = new List<TradeNotification>();

            for (int idx = 0; idx < tradeNotificationList.Count; idx++)
            {
                var tn = tradeNotificationList[idx];
                // Unseen takes precedence over reply status: an unseen trade goes under NEW even
                // when it is still pending.
                if (tn.TimestampLastSeen <= -1)
                {
                    UnseenTradeNotification.Add(tn);
                }
                else if (tn.ReplyStatus == TradeReplyStatus.Pending || tn.ReplyStatus == TradeReplyStatus.Waiting)
                {
                    PendingTradeNotification.Add(tn);
                }
                else
                {
                    EndedTradeNotification.Add(tn);
                }
            }

            // Comparing y to x sorts by TimestampLastUpdate in descending order, so the newest
            // comes first.
            UnseenTradeNotification.Sort((x, y) => { return y.TimestampLastUpdate.CompareTo(x.TimestampLastUpdate); });
            PendingTradeNotification.Sort((x, y) => { return y.TimestampLastUpdate.CompareTo(x.TimestampLastUpdate); });
            EndedTradeNotification.Sort((x, y) => { return y.TimestampLastUpdate.CompareTo(x.TimestampLastUpdate); });
        }
        else
        {
            UnseenNotification = new List<Notification>();
            SeenNotification = new List<Notification>();
            for (int idx = 0; idx < allNotifications.Count; idx++)
            {
                var tn = allNotifications[idx];
                if (tn.TimestampLastSeen <= -1)
                {
                    UnseenNotification.Add(tn);
                }
                else
                {
                    SeenNotification.Add(tn);
                }
            }

            UnseenNotification.Sort((x, y) => { return y.TimestampLastUpdate.CompareTo(x.TimestampLastUpdate); });
            SeenNotification.Sort((x, y) => { return y.TimestampLastUpdate.CompareTo(x.TimestampLastUpdate); });
        }

        // The separator indexes depend on the final group sizes, so they are computed only after
        // the lists are built.
        CalTotalItem();
    }

    /// <summary>
    /// Each non-empty group puts its separator at the current total, then adds its count plus one.
    /// In trade mode with 2 unseen, 3 pending and 1 ended: unseen separator 0, total 3; pending
    /// separator 3, total 7; ended separator 7, total 9. With no unseen items, the pending
    /// separator lands on 0.
    /// </summary>
    private void CalTotalItem()
    {
        totalItemCount = 0;
        // Reset here so that a group that is empty in this call never keeps an index left from an
        // earlier list.
        unseenSeparatorIdx = seenSeparatorIdx = endedTradeIdx = -1;
        if (IsTrade)
        {
            if (UnseenTradeNotification.Count > 0)
            {
                unseenSeparatorIdx = 0;
                totalItemCount += UnseenTradeNotification.Count + 1;
            }

            if (PendingTradeNotification.Count > 0)
            {
                seenSeparatorIdx = totalItemCount;
                totalItemCount += PendingTradeNotification.Count + 1;
            }

            if (EndedTradeNotification.Count > 0)
            {
                endedTradeIdx = totalItemCount;
                totalItemCount += EndedTradeNotification.Count + 1;
            }
        }
        else
        {
            if (UnseenNotification.Count > 0)
            {
                unseenSeparatorIdx = 0;
                totalItemCount += UnseenNotification.Count + 1;
            }

            if (SeenNotification.Count > 0)
            {
                seenSeparatorIdx = totalItemCount;
                totalItemCount += SeenNotification.Count + 1;
            }
        }
    }

    /// <summary>
    /// StopAllCoroutines cancels any scroll restore still waiting from a previous call. A position
    /// at or near zero leaves the scroller where the reload put it.
    /// </summary>
    public NotificationTableViewController ReloadData(float lastScrollPosition = 0)
    {
        view.ReloadData();
        StopAllCoroutines();
        if (lastScrollPosition > Mathf.Epsilon)
        {
            StartCoroutine(WaitOneFrame(lastScrollPosition));
        }

        return this;
    }

    #endregion

    #region PrivateMethods

    protected override TableViewCell GetCell(int dataIndex)
    {
        if (IsTrade)
        {
            // Row 0 is always a separator, because the first non-empty group starts there,
            // whichever group that is.
            if (dataIndex == 0 || dataIndex == seenSeparatorIdx || dataIndex == endedTradeIdx)
            {
                return cellViewPrefabs[(int) InfoCardCellViewType.Separator];
            }

            return cellViewPrefabs[(int) InfoCardCellViewType.Notification];
        }

        if (dataIndex == 0 || dataIndex == seenSeparatorIdx)
        {
            return cellViewPrefabs[(int) InfoCardCellViewType.Separator];
        }

        return cellViewPrefabs[(int) InfoCardCellViewType.Notification];
    }

    public override int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller view)
    {
        return totalItemCount;
    }

    public override EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller view, int dataIndex, int cellIndex)
    {
        // Gets a cell view for the prefab chosen by GetCell, then activates it and parents it to
        // the scroll content before filling it.
        var baseCell = view.GetCellView(GetCell(dataIndex));
        baseCell.gameObject.SetActive(true);
        baseCell.gameObject.transform.SetParent(view.ScrollRect.content);
        if (IsTrade)
        {
            SetTradeNotificationItem(baseCell, dataIndex);
        }
        else
        {
            SetNormalNotificationItem(baseCell, dataIndex);
        }

        return baseCell;
    }

    private void SetTradeNotificationItem(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView, int dataIndex)
    {
        if (cellView is SeparatorLineCellView)
        {
            var separatorCell = (SeparatorLineCellView) cellView;
            if (dataIndex == unseenSeparatorIdx)
            {
                separatorCell.SetSeparatorText("NEW");
            }
            else if (dataIndex == seenSeparatorIdx)
            {
                separatorCell.SetSeparatorText("PENDING");
            }
            else if (dataIndex == endedTradeIdx)
            {
                separatorCell.SetSeparatorText("COMPLETED");
            }
        }
        else if (cellView is NotificationItemView)
        {
            var notificationCell = (NotificationItemView) cellView;
            int idx = -1;
            List<TradeNotification> logList = null;
            // Finds the group holding the row by checking the groups in order and subtracting that
            // group's separator index plus one. With group sizes 2, 3 and 1, row 5 fails the
            // unseen test (4 is not below 2) and becomes pending item 5 - 3 - 1 = 1.
            if (unseenSeparatorIdx > -1 && dataIndex - 1 < UnseenTradeNotification.Count)
            {
                idx = dataIndex - 1;
                logList = UnseenTradeNotification;
            }
            else if (seenSeparatorIdx > -1 && dataIndex - seenSeparatorIdx - 1 < PendingTradeNotification.Count)
            {
                idx = dataIndex - seenSeparatorIdx - 1;
                logList = PendingTradeNotification;
            }
            else if (endedTradeIdx > -1 && dataIndex - endedTradeIdx - 1 < EndedTradeNotification.Count)
            {
                idx = dataIndex - endedTradeIdx - 1;
                logList = EndedTradeNotification;
            }

            var notification = logList[idx];
            notificationCell.SetNotificaion(notification);
            // The last item of each group hides its inner line.
            if (idx == logList.Count - 1)
            {
                notificationCell.DisableInnerLineSeparator();
            }
        }
    }

    private void SetNormalNotificationItem(EnhancedUI.EnhancedScroller.EnhancedScrollerCellView cellView, int dataIndex)
    {
        if (cellView is SeparatorLineCellView)
        {
            var separatorCell = (SeparatorLineCellView) cellView;
            // Normal mode has only two separators, so any separator not at seenSeparatorIdx is
            // labeled NEW.
            separatorCell.SetSeparatorText(dataIndex == seenSeparatorIdx ? "SEEN" : "NEW");
        }
        else if (cellView is NotificationItemView)
        {
            var notificationCell = (NotificationItemView) cellView;
            Notification notification = null;
            // Uses the same mapping as the trade method with two groups: unseen items fill rows 1
            // up to the unseen count, and seen items follow their own separator.
            if (unseenSeparatorIdx == 0 && dataIndex - 1 < UnseenNotification.Count)
            {
                notification = UnseenNotification[dataIndex - 1];
            }
            else if (seenSeparatorIdx > -1 && dataIndex - seenSeparatorIdx - 1 < SeenNotification.Count)
            {
                notification = SeenNotification[dataIndex - seenSeparatorIdx - 1];
            }

            notificationCell.SetNotificaion(notification);
            // Only the row directly before the SEEN separator, which holds the last unseen item,
            // hides its inner line.
            if (seenSeparatorIdx - 1 == dataIndex)
            {
                notificationCell.DisableInnerLineSeparator();
            }
        }
    }

    /// <summary>
    /// Applies the saved scroll position only at the end of the frame that follows the reload.
    /// </summary>
    IEnumerator WaitOneFrame(float lastPostion)
    {
        yield return new WaitForEndOfFrame();
        view.ScrollPosition = lastPostion;
    }

    #endregion

    /// <summary>
    /// Adapts a Comparison delegate to IComparer&lt;T&gt; by forwarding each call to it.
    /// </summary>
    private sealed class Compare<T> : IComparer<T>
    {
        private Comparison<T> comparison;

        public Compare(Comparison<T> _comparison)
        {
            comparison = _comparison;
        }

        int IComparer<T>.Compare(T x, T y)
        {
            return comparison(x, y);
        }
    }
}
