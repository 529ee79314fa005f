/// <summary>
/// What a notification tells its user about.
/// </summary>
public enum eUserNotificationMessageType
{
    NewLikePet,
    NewComment,
    NewReplyComment,
    NewLikeComment,
}
