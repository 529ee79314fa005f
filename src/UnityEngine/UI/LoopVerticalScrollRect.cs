/*
 * Vertical form of LoopScrollRect. It supplies the base class with sizes, the y axis and a
 * direction sign. UpdateItems compares the visible area with the content bounds at both ends. It
 * adds items where the view reaches past the content, and removes them where the content overhangs
 * the view by more than threshold. Items are created and removed through the base class's
 * NewItemAt/DeleteItemAt methods, which return the height they added or removed.
 */
using UnityEngine;
namespace UnityEngine.UI
{
    /// <summary>
    /// Infinity Vertical ScrollRect
    /// </summary>
    [AddComponentMenu("UI/Loop Vertical Scroll Rect", 51)]
    [DisallowMultipleComponent]
    public class LoopVerticalScrollRect : LoopScrollRect
    {

        /// <summary>
        /// Item height includes the spacing. For example, with spacing 10 and no grid, a row whose
        /// preferred height is 90 counts as 100.
        /// </summary>
        protected override float GetSize(RectTransform item)
        {
            float size = contentSpacing;
            // With a GridLayoutGroup every row uses the grid's cell height, and the item's own
            // layout is ignored.
            if (m_GridLayout != null)
            {
                size += m_GridLayout.cellSize.y;
            }
            else
            {
                size += LayoutUtility.GetPreferredHeight(item);
            }
            return size;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return vector.y;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(0, value);
        }

        protected override void Awake()
        {
            base.Awake();

            // Vertical scrolling passes -1 as directionSign to the base class.
            directionSign = -1;
            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            // Only a grid with a fixed column count is accepted. Any other constraint is logged,
            // but setup still goes on.
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
            {
                Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }

        /// <summary>
        /// Returns true if any item was added or removed; the two ends are handled on their own, so
        /// both can change in one call.
        /// </summary>
        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            // The view's bottom is below the content's bottom, so rows are appended until the gap
            // is covered.
            if (viewBounds.min.y < contentBounds.min.y)
            {
                float size = NewItemAtEnd();
                float totalSize = size;
                // contentBounds is not recalculated inside the loop, so totalSize stands in for
                // the growth. Example: view min -500, content min -300, rows of 100: after two
                // rows -500 < -500 is false and the loop stops. A returned size of 0 ends the loop
                // when no row can be added.
                while (size > 0 && viewBounds.min.y < contentBounds.min.y - totalSize)
                {
                    size = NewItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            else if (viewBounds.min.y > contentBounds.min.y + threshold)
            {
                float size = DeleteItemAtEnd();
                float totalSize = size;
                // Keeps removing while the overhang minus the height already removed still exceeds
                // threshold.
                while (size > 0 && viewBounds.min.y > contentBounds.min.y + threshold + totalSize)
                {
                    size = DeleteItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }

            // Same as the bottom edge, mirrored: when the view's top rises above the content, rows
            // are prepended.
            if (viewBounds.max.y > contentBounds.max.y)
            {
                float size = NewItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.max.y > contentBounds.max.y + totalSize)
                {
                    size = NewItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            else if (viewBounds.max.y < contentBounds.max.y - threshold)
            {
                float size = DeleteItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.max.y < contentBounds.max.y - threshold - totalSize)
                {
                    size = DeleteItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    changed = true;
                }
            }
            // Lets the base class know whether the content changed this call.
            return changed;
        }
    }
}
