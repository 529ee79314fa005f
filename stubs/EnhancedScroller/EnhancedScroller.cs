// Replacement for the EnhancedScroller package: a vertical list that asks its delegate for the number, size and
// views of its cells, keeps only the cells in view, and recycles the others.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        [NonSerialized] public int dataIndex;
        internal EnhancedScrollerCellView prefab;
    }

    [RequireComponent(typeof(ScrollRect))]
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType { immediate, easeInOutExpo }

        public IEnhancedScrollerDelegate Delegate { get; set; }
        public ScrollerScrolledDelegate scrollerScrolled;

        readonly List<EnhancedScrollerCellView> shown = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> recycled = new List<EnhancedScrollerCellView>();
        readonly List<float> offsets = new List<float>();
        bool refreshing;

        public ScrollRect ScrollRect { get { return GetComponent<ScrollRect>(); } }
        float ViewSize { get { return ((RectTransform)ScrollRect.transform).rect.height; } }
        public float ScrollSize { get { return Mathf.Max(0f, (offsets.Count == 0 ? 0f : offsets[offsets.Count - 1]) - ViewSize); } }
        public int NumberOfCells { get { return offsets.Count - 1; } }

        /// <summary>Pixels from the top of the list to the top of the view.</summary>
        public float ScrollPosition
        {
            get { return ScrollSize <= 0f ? 0f : (1f - ScrollRect.verticalNormalizedPosition) * ScrollSize; }
            set { ScrollRect.verticalNormalizedPosition = ScrollSize <= 0f ? 1f : 1f - Mathf.Clamp(value, 0f, ScrollSize) / ScrollSize; }
        }

        void Awake()
        {
            ScrollRect.onValueChanged.AddListener(OnScrolled);
        }

        void OnScrolled(Vector2 value)
        {
            if (refreshing) return;
            RefreshShown();
            scrollerScrolled?.Invoke(this, value, ScrollPosition);
        }

        public void ReloadData()
        {
            foreach (var cell in shown) Recycle(cell);
            shown.Clear();
            offsets.Clear();
            offsets.Add(0f);
            int count = Delegate == null ? 0 : Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++) offsets.Add(offsets[i] + Delegate.GetCellViewSize(this, i));
            refreshing = true;
            ScrollRect.verticalNormalizedPosition = 1f;
            refreshing = false;
            RefreshShown();
        }

        /// <summary>Shows the cells in view, in order, and recycles the rest.</summary>
        void RefreshShown()
        {
            if (Delegate == null || offsets.Count == 0) return;
            float top = ScrollPosition, bottom = top + ViewSize;
            var wanted = Enumerable.Range(0, NumberOfCells).Where(i => offsets[i + 1] > top && offsets[i] < bottom || (i == 0 && NumberOfCells > 0 && ViewSize <= 0f)).ToList();
            foreach (var cell in shown.Where(c => !wanted.Contains(c.dataIndex)).ToList())
            {
                shown.Remove(cell);
                Recycle(cell);
            }
            foreach (var index in wanted)
            {
                if (shown.Any(c => c.dataIndex == index)) continue;
                // The cell index passed is always the data index, so the delegate never gets a
                // cell index that differs from the data index, as the package can give when it
                // loops.
                var cell = Delegate.GetCellView(this, index, index);
                cell.dataIndex = index;
                shown.Add(cell);
            }
            foreach (var cell in shown.OrderBy(c => c.dataIndex)) cell.transform.SetAsLastSibling();
        }

        void Recycle(EnhancedScrollerCellView cell)
        {
            cell.gameObject.SetActive(false);
            recycled.Add(cell);
        }

        /// <summary>A cell made from the prefab: a recycled one of the same prefab, or a new one under the content.</summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cell = recycled.FirstOrDefault(c => c.prefab == cellPrefab && c != null);
            if (cell != null)
            {
                recycled.Remove(cell);
                return cell;
            }
            cell = Instantiate(cellPrefab, ScrollRect.content);
            cell.prefab = cellPrefab;
            return cell;
        }

        /// <summary>
        /// useSpacing is ignored in this stub. Any tween type other than immediate waits tweenTime
        /// and then jumps at once, while the package eases the scroll position over that time.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0f, Action jumpComplete = null)
        {
            dataIndex = Mathf.Clamp(dataIndex, 0, Mathf.Max(0, NumberOfCells - 1));
            float size = offsets.Count > dataIndex + 1 ? offsets[dataIndex + 1] - offsets[dataIndex] : 0f;
            float target = (offsets.Count > dataIndex ? offsets[dataIndex] : 0f) - scrollerOffset * ViewSize + cellOffset * size;
            StartCoroutine(Jump(target, tweenType == TweenType.immediate ? 0f : tweenTime, jumpComplete));
        }

        IEnumerator Jump(float target, float time, Action jumpComplete)
        {
            if (time > 0f) yield return new WaitForSeconds(time);
            ScrollPosition = target;
            jumpComplete?.Invoke();
        }
    }
}
