namespace UI
{
    /// <summary>A screen that edits the user's own profile.</summary>
    public interface IClickEditProfile
    {
        void OnClickEditProfile();
    }
}
