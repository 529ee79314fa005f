/// <summary>
/// The home page's feed table.
/// </summary>
public class HomePageNewFeedTableViewController : TableViewController
{
}
