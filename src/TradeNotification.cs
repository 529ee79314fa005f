using Newtonsoft.Json;

/// <summary>
/// A trade in a user's trade list (user-data/tradeNotification/{userId}/{tradeId}), with where it stands for them.
/// </summary>
public class TradeNotification : Notification
{
    [JsonProperty(PropertyName = "tradeId")]
    public string TradeId;
    [JsonProperty(PropertyName = "replyStatus")]
    public TradeReplyStatus ReplyStatus;
}
