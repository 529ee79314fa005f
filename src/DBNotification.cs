using System.Collections.Generic;
using Firebase.Database;

/// <summary>
/// A notification about a pet (and a comment on it, when CommentId is set), written to a user's list under
/// user-data/notification/{userId}; it stays unseen (lastSeen -1) until the user looks at it.
/// </summary>
public class DBNotification
{
    public string CommentId;

    readonly PetInfo pet;
    readonly eUserNotificationMessageType messageType;
    readonly string message;

    public DBNotification(PetInfo pet, eUserNotificationMessageType messageType, string message)
    {
        this.pet = pet;
        this.messageType = messageType;
        this.message = message;
    }

    public void Upload2User(string userId)
    {
        DBRef.UserDataReference.Child("notification/" + userId).Push().SetValueAsync(new Dictionary<string, object>
        {
            { "type", messageType.ToString() },
            { "petId", pet.PetId },
            { "petName", pet.Name },
            { "fromUserId", DBUserMgr.Instance.SelfUserId },
            { "message", message },
            { "commentId", CommentId },
            { "lastSeen", -1 },
            { "lastUpdate", ServerValue.Timestamp },
        });
    }
}
