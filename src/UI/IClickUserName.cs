namespace UI
{
    /// <summary>A screen that opens a user's profile when a user's name or icon is clicked.</summary>
    public interface IClickUserName
    {
        void OnClickUserName(string userId);
    }
}
