/*
 * Start records a NotificationScene and shows the list the trade toggle selects; changing the
 * toggle shows the other list. PassDownObject restores the toggle from a scene record passed back.
 * Show reads every child of the chosen list and deserializes each as the matching type. It hands
 * them to the table, then stamps lastSeen with the server time on every unseen one. Tapping opens
 * the trade scene, or fetches the pet and opens its 3D page.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Database;
using Newtonsoft.Json;
using UnityEngine.UI;

/// <summary>
/// The user's notifications (user-data/notification), or their trades (user-data/tradeNotification): what arrived
/// since the last look shows as new, and is seen from then on. A notification opens its pet or its trade, and Back
/// from there returns here with the same list.
/// </summary>
public class NotificationViewController : ViewController
{
    public Toggle TradeToggle;
    public Button BackButton;

    void Start()
    {
        BackButton.onClick.AddListener(Back);
        TradeToggle.onValueChanged.AddListener(Show);
        // Assigned before Show, which casts SceneRecord to NotificationScene.
        SceneRecord = new NotificationScene();
        Show(TradeToggle.isOn);
    }

    protected override void PassDownObject(object[] receiveObjects)
    {
        foreach (NotificationScene scene in receiveObjects.OfType<NotificationScene>())
        {
            // Setting isOn runs Show through onValueChanged only when the value actually changes.
            TradeToggle.isOn = scene.IsTradeNotification;
        }
    }

    void Show(bool isTrade)
    {
        ((NotificationScene)SceneRecord).IsTradeNotification = isTrade;
        DatabaseReference list = DBRef.UserDataReference.Child((isTrade ? "tradeNotification/" : "notification/") + DBUserMgr.Instance.SelfUserId);
        list.GetValueAsync().ContinueWith(task =>
        {
            List<Notification> notifications = task.Result.Children.Select(each =>
            {
                Notification notification = isTrade
                    ? JsonConvert.DeserializeObject<TradeNotification>(each.GetRawJsonValue())
                    : JsonConvert.DeserializeObject<Notification>(each.GetRawJsonValue());
                // The child key is not in the JSON; it is needed to build the lastSeen paths
                // below.
                notification.Id = each.Key;
                return notification;
            }).ToList();
            // The table gets the list before lastSeen is written, so it still sees -1 on the ones
            // that just arrived.
            GetComponent<NotificationTableViewController>().SetDataList(notifications, isTrade);
            // One multi-path update, e.g. key "abc/lastSeen" mapped to the server timestamp, for
            // each item still at -1; items already seen keep their first seen time.
            var seen = notifications.Where(n => n.TimestampLastSeen <= -1).ToDictionary(n => n.Id + "/lastSeen", n => ServerValue.Timestamp);
            if (seen.Count > 0)
            {
                list.UpdateChildrenAsync(seen);
            }
        });
    }

    public void OnClickNotification(Notification notification)
    {
        var trade = notification as TradeNotification;
        if (trade != null)
        {
            LoadScene(eScene.Trade, new TradeScene(trade.TradeId));
            return;
        }
        DBPetMgr.Instance.GetOnePet(notification.PetId, pet =>
        {
            // Only notifications about a comment pass a CommentMeta, which the pet page uses to
            // jump to that comment.
            var meta = notification.CommentId == null ? null : new UserNotification.CommentMeta { PetId = pet.PetId, CommentId = notification.CommentId };
            LoadScene(eScene.PetInfo3D, new PetInfoScene(pet).SetLoadMessageMeta(meta));
        }, false);
    }
}
