/// <summary>
/// The kinds of rows the info tables hold, each an index into the table's cellViewPrefabs.
/// </summary>
public enum InfoCardCellViewType
{
    PetPic = 0,
    Description = 1,
    Comment = 2,
    Comment_Childreply = 3,
    Separator = 4,
    Notification = 5,
}
