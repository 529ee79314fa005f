// Replacement for the LoopScrollRect package: a scroll view that makes its items from a prefab as they come into
// view and removes those that leave it; a subclass says how items are measured and placed along its axis.

namespace UnityEngine.UI
{
    public abstract class LoopScrollRect : ScrollRect
    {
        public GameObject prefabSource;
        public int totalCount;
        /// <summary>
        /// threshold is never read, so items are added and removed at the very edges of the view.
        /// The package keeps an extra margin of this size filled beyond the view.
        /// </summary>
        public float threshold = 100f;
        protected float contentSpacing;
        protected GridLayoutGroup m_GridLayout;
        protected int directionSign = 1;
        protected int itemTypeStart, itemTypeEnd;
        float scrolled;

        protected abstract float GetSize(RectTransform item);
        protected abstract float GetDimension(Vector2 vector);
        protected abstract Vector2 GetVector(float value);
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected virtual void Awake()
        {
            m_GridLayout = content.GetComponent<GridLayoutGroup>();
            onValueChanged.AddListener(v =>
            {
                scrolled = GetDimension(new Vector2(0f, (1f - v.y) * ContentSize()));
                Refill();
            });
        }

        void Refill()
        {
            for (int guard = 0; guard < 1000 && UpdateItems(ViewBounds(), ContentBounds()); guard++) { }
        }

        float ContentSize()
        {
            float size = 0f;
            foreach (Transform child in content) size += GetSize((RectTransform)child);
            return size;
        }

        Bounds ViewBounds()
        {
            float height = ((RectTransform)(viewport != null ? viewport : transform)).rect.height;
            return new Bounds(new Vector3(0f, -scrolled - height / 2f, 0f), new Vector3(0f, height, 0f));
        }

        Bounds ContentBounds()
        {
            float before = 0f;
            for (int i = 0; i < itemTypeStart; i++) before += GetSize((RectTransform)prefabSource.transform);
            float size = ContentSize();
            return new Bounds(new Vector3(0f, -before - size / 2f, 0f), new Vector3(0f, size, 0f));
        }

        protected float NewItemAtEnd()
        {
            if (itemTypeEnd >= totalCount) return 0f;
            // Every item is a new instance and is destroyed with DestroyImmediate when it leaves
            // the view, while the package reuses items from a pool.
            var item = Instantiate(prefabSource, content);
            item.SetActive(true);
            item.SendMessage("ScrollCellIndex", itemTypeEnd, SendMessageOptions.DontRequireReceiver);
            itemTypeEnd++;
            return GetSize((RectTransform)item.transform);
        }

        protected float NewItemAtStart()
        {
            if (itemTypeStart <= 0) return 0f;
            itemTypeStart--;
            var item = Instantiate(prefabSource, content);
            item.transform.SetAsFirstSibling();
            item.SetActive(true);
            item.SendMessage("ScrollCellIndex", itemTypeStart, SendMessageOptions.DontRequireReceiver);
            return GetSize((RectTransform)item.transform);
        }

        protected float DeleteItemAtEnd()
        {
            if (content.childCount == 0) return 0f;
            var last = content.GetChild(content.childCount - 1);
            float size = GetSize((RectTransform)last);
            DestroyImmediate(last.gameObject);
            itemTypeEnd--;
            return size;
        }

        protected float DeleteItemAtStart()
        {
            if (content.childCount == 0) return 0f;
            var first = content.GetChild(0);
            float size = GetSize((RectTransform)first);
            DestroyImmediate(first.gameObject);
            itemTypeStart++;
            return size;
        }
    }
}
