/*
 * Holds one notification as Newtonsoft.Json reads or writes it, each field mapped to the JSON key
 * named in its attribute.
 */
using Newtonsoft.Json;

/// <summary>
/// A notification in a user's list (user-data/notification/{userId}); unseen while lastSeen is -1.
/// </summary>
public class Notification
{
    /// <summary>
    /// Not part of the JSON; filled from the database key after deserializing.
    /// </summary>
    [JsonIgnore]
    public string Id;
    [JsonProperty(PropertyName = "type")]
    public eUserNotificationMessageType MessageType;
    [JsonProperty(PropertyName = "petId")]
    public int PetId;
    [JsonProperty(PropertyName = "petName")]
    public string PetName;
    [JsonProperty(PropertyName = "fromUserId")]
    public string FromUserId;
    [JsonProperty(PropertyName = "message")]
    public string Message;
    [JsonProperty(PropertyName = "commentId")]
    public string CommentId;
    /// <summary>
    /// Keeps -1 when the JSON has no lastSeen key.
    /// </summary>
    [JsonProperty(PropertyName = "lastSeen")]
    public long TimestampLastSeen = -1;
    [JsonProperty(PropertyName = "lastUpdate")]
    public long TimestampLastUpdate;
}
