/// <summary>
/// The kinds of rows of a user's profile, each an index into its table's cellViewPrefabs.
/// </summary>
public enum ProfileCellType
{
    ProfileUserInfoView = 0,
    EmptyCell = 1,
    ProfileParentView = 2,
}
