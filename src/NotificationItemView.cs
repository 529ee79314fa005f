/*
 * A table cell that shows one notification. SetNotificaion stores it, fills the age text at once
 * and fetches the sender's profile to build the sentence. Start wires the button to the
 * NotificationViewController on the root object and passes the notification the cell holds when it
 * is tapped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A notification row: what happened, who did it and how long ago; a tap opens it.
/// </summary>
public class NotificationItemView : TableViewCell
{
    public Text MessageText;
    public Text TimeText;
    public GameObject InnerLineSeparator;
    public Button ItemButton;

    Notification notification;

    void Start()
    {
        // The lambda reads the field at tap time, so a reused cell opens its current notification,
        // not the first one it showed.
        ItemButton.onClick.AddListener(() => transform.root.GetComponent<NotificationViewController>().OnClickNotification(notification));
    }

    public void SetNotificaion(Notification shown)
    {
        notification = shown;
        InnerLineSeparator.SetActive(true);
        // Age is now minus lastUpdate milliseconds after the epoch; LargestUnit keeps only the
        // first part, e.g. 2 days 3 hours shows as 2d.
        TimeText.text = Utility.FormatTimeSpan(DateTime.UtcNow - Utility.EpochStart.AddMilliseconds(shown.TimestampLastUpdate), TimeSpanFormat.LargestUnit);
        DBUserMgr.Instance.GetUserProfileWithUserId(shown.FromUserId, user =>
        {
            // Cells are reused, so a profile arriving after the cell was given another
            // notification is dropped.
            if (notification == shown)
            {
                MessageText.text = Describe(shown, user.Username);
            }
        }, false);
    }

    static string Describe(Notification shown, string user)
    {
        // Trade notifications are worded by their reply status; MessageType is used only for the
        // others.
        var trade = shown as TradeNotification;
        if (trade != null)
        {
            switch (trade.ReplyStatus)
            {
                case TradeReplyStatus.Pending: return user + " offers you a trade";
                case TradeReplyStatus.Waiting: return "Waiting for " + user + " to answer your trade";
                case TradeReplyStatus.Accepted: return "Your trade with " + user + " is done";
                default: return "Your trade with " + user + " was canceled";
            }
        }
        switch (shown.MessageType)
        {
            case eUserNotificationMessageType.NewLikePet: return user + " likes " + shown.PetName;
            case eUserNotificationMessageType.NewComment: return user + " commented on " + shown.PetName + ": " + shown.Message;
            case eUserNotificationMessageType.NewReplyComment: return user + " answered you on " + shown.PetName + ": " + shown.Message;
            // Every type not listed above gets this wording.
            default: return user + " likes your comment on " + shown.PetName;
        }
    }

    public void DisableInnerLineSeparator()
    {
        InnerLineSeparator.SetActive(false);
    }
}
