namespace UI
{
    /// <summary>A screen that opens a user's profile when a user is clicked.</summary>
    public interface IClickUser
    {
        void OnClickUser(string userId);
    }
}
