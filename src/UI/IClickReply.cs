namespace UI
{
    /// <summary>A screen that answers a comment.</summary>
    public interface IClickReply
    {
        void OnClickButtonReply(UserProfile user, Comment comment);
    }
}
