/// <summary>
/// The table of pet bases the base chooser pages through.
/// </summary>
public class ChooseBaseTableViewController : TableViewController
{
}
