namespace UI
{
    /// <summary>A screen that shows or hides a comment's replies.</summary>
    public interface ILoadCommentReplies
    {
        void OnClickToggleReplies(Comment comment);
    }
}
