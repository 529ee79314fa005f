/*
 * A table cell that shows a single line of separator text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeparatorLineCellView : TableViewCell {
    public Text SeparatorText;
    public void SetSeparatorText(string separatorText) {
        SeparatorText.text = separatorText;
    }
}
