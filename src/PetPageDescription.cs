/*
 * Puts the description into the cell, rebuilds the cell's layout at once and returns its resulting
 * height from sizeDelta.
 */
using UnityEngine;
using UnityEngine.UI;

public class PetPageDescription : TableViewCell
{
    public Text PetDescription;
    private HorizontalLayoutGroup layoutGroup;

    private void Start()
    {
        layoutGroup = GetComponent<HorizontalLayoutGroup>();
    }

    public float SetDescription(string description)
    {
        PetDescription.text = description;
        var cell = (transform as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(cell);
        return cell.sizeDelta.y;
    }
}
