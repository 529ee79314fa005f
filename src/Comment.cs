using System;
using Newtonsoft.Json;

/// <summary>
/// A comment on a pet, stored under comment/{petId}/{commentId}; a reply names the comment it answers.
/// </summary>
public class Comment
{
    [JsonIgnore]
    public string CommentId;
    [JsonProperty(PropertyName = "userId")]
    public string UserId;
    [JsonProperty(PropertyName = "message")]
    public string Message;
    [JsonProperty(PropertyName = "time")]
    public long Timestamp;
    [JsonProperty(PropertyName = "likeCount")]
    public int TotalLikeCount;
    [JsonProperty(PropertyName = "replyTo")]
    public string ReplyToCommentId;

    [JsonIgnore]
    public int ReplyCount;
    [JsonIgnore]
    public bool IsLiked;
    [JsonIgnore]
    public bool IsReplyShow;
    [JsonIgnore]
    public bool IsFlashReply;

    [JsonIgnore]
    public bool IsRepliesComment
    {
        get { return ReplyToCommentId != null; }
    }

    /// <summary>When it was sent, in local time.</summary>
    [JsonIgnore]
    public DateTime MessageSendTime
    {
        get { return Utility.EpochStart.AddMilliseconds(Timestamp).ToLocalTime(); }
    }
}
