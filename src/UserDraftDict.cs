/// <summary>
/// A user's drafts of pet bases, as the base chooser and its cards hold them.
/// </summary>
public class UserDraftDict
{
}
