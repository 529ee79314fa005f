/// <summary>
/// What a notification carries to the screen it opens.
/// </summary>
public static class UserNotification
{
    /// <summary>The comment a notification is about, for the pet page to jump to.</summary>
    public class CommentMeta
    {
        public int PetId;
        public string CommentId;
    }
}
