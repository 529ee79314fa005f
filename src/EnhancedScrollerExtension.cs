/*
 * Reloads a scroller's data but keeps its scroll offset, by saving ScrollPosition before
 * ReloadData and restoring it afterwards.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
public static class EnhancedScrollerExtension
{
    public static void ReloadDataAndMaintainItemPosition(this EnhancedScroller view)
    {
        float pos = view.ScrollPosition;
        view.ReloadData();
        view.ScrollPosition = pos;
    }
}
