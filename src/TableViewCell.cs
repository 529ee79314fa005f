using EnhancedUI.EnhancedScroller;

/// <summary>
/// A row of a TableViewController: its height, or the ratio that fits it to the table's width.
/// </summary>
public class TableViewCell : EnhancedScrollerCellView
{
    public float aspectRatio;
    public float height = 100f;
}
