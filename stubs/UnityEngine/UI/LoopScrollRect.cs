// Stand-in for the LoopScrollRect asset (base of src's LoopVerticalScrollRect): keeps the cells in view as children of its content, from a prefab source, filled by a data source.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Gives cells: clones of the prefab (by default the content's first child), reused once returned.
    [Serializable]
    public class LoopScrollPrefabSource
    {
        public GameObject prefab;
        [NonSerialized] private Stack<GameObject> m_Pool;

        private Stack<GameObject> Pool { get { return m_Pool ?? (m_Pool = new Stack<GameObject>()); } }

        public virtual GameObject GetObject(Transform parent)
        {
            while (Pool.Count > 0)
            {
                GameObject pooled = Pool.Pop();
                if (pooled != null) { pooled.SetActive(true); return pooled; }
            }
            GameObject cell = Object.Instantiate(prefab, parent);
            cell.SetActive(true);
            return cell;
        }

        public virtual void ReturnObject(Transform cell)
        {
            cell.gameObject.SetActive(false);
            Pool.Push(cell.gameObject);
        }
    }

    // Tells a cell which item it shows: sends it the named message with the item index.
    [Serializable]
    public class LoopScrollDataSource
    {
        public string message = "ScrollCellIndex";

        public virtual void ProvideData(Transform cell, int index)
        {
            cell.SendMessage(message, index, SendMessageOptions.DontRequireReceiver);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LoopScrollRect : UIBehaviour, IDragHandler
    {
        public LoopScrollPrefabSource prefabSource = new LoopScrollPrefabSource();
        public LoopScrollDataSource dataSource = new LoopScrollDataSource();
        public int totalCount;
        public RectTransform content;

        protected float threshold = 0;
        protected int directionSign = 0;
        protected float contentSpacing = 0;
        protected GridLayoutGroup m_GridLayout = null;
        protected int itemTypeStart = 0;
        protected int itemTypeEnd = 0;

        private readonly List<RectTransform> m_Cells = new List<RectTransform>();
        private int m_Constraint = 1;
        // How far the content's start edge lies before the view's start edge, along the growth direction.
        private float m_Scroll;

        protected abstract float GetSize(RectTransform item);
        protected abstract float GetDimension(Vector2 vector);
        protected abstract Vector2 GetVector(float value);
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected override void Awake()
        {
            base.Awake();
            if (content == null)
            {
                // No content was assigned: make one, anchored at the view's top-left.
                content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
                content.SetParent(transform, false);
                content.anchorMin = new Vector2(0f, 1f);
                content.anchorMax = new Vector2(1f, 1f);
                content.pivot = new Vector2(0f, 1f);
                content.sizeDelta = Vector2.zero;
            }
            m_GridLayout = content.GetComponent<GridLayoutGroup>();
            if (m_GridLayout != null)
            {
                m_Constraint = Mathf.Max(1, m_GridLayout.constraintCount);
                contentSpacing = Mathf.Abs(GetDimension(m_GridLayout.spacing));
            }
            if (prefabSource.prefab == null && content.childCount > 0)
            {
                prefabSource.prefab = content.GetChild(0).gameObject;
                prefabSource.prefab.SetActive(false);
            }
        }

        // Drops cells past totalCount, gives the others their data again, and fills the view.
        public void RefreshCells()
        {
            while (m_Cells.Count > 0 && itemTypeEnd > totalCount) RemoveCellAt(m_Cells.Count - 1);
            if (m_Cells.Count == 0) { itemTypeStart = itemTypeEnd = 0; m_Scroll = 0; }
            for (int i = 0; i < m_Cells.Count; i++) dataSource.ProvideData(m_Cells[i], itemTypeStart + i);
            Fill();
        }

        private void LateUpdate() { Fill(); }

        /// <summary>
        /// The drag moves the content at once, and Fill clamps it at the ends. The real
        /// LoopScrollRect also handles the start and end of a drag, keeps inertia and can overshoot
        /// elastically.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            m_Scroll -= directionSign * GetDimension(eventData.delta);
            Fill();
        }

        protected float NewItemAtStart()
        {
            if (itemTypeStart <= 0 || prefabSource.prefab == null) return 0;
            float size = 0;
            for (int i = 0; i < m_Constraint && itemTypeStart > 0; i++)
            {
                RectTransform cell = NewCell(--itemTypeStart);
                m_Cells.Insert(0, cell);
                size = Mathf.Max(GetSize(cell), size);
            }
            m_Scroll += size; // the cells already shown keep their place
            return size;
        }

        protected float NewItemAtEnd()
        {
            if (itemTypeEnd >= totalCount || prefabSource.prefab == null) return 0;
            float size = 0;
            int count = m_Constraint - m_Cells.Count % m_Constraint;
            for (int i = 0; i < count && itemTypeEnd < totalCount; i++)
            {
                RectTransform cell = NewCell(itemTypeEnd++);
                m_Cells.Add(cell);
                size = Mathf.Max(GetSize(cell), size);
            }
            return size;
        }

        protected float DeleteItemAtStart()
        {
            if (m_Cells.Count <= m_Constraint) return 0;
            float size = GetSize(m_Cells[0]);
            for (int i = 0; i < m_Constraint; i++) { RemoveCellAt(0); itemTypeStart++; itemTypeEnd++; }
            m_Scroll -= size;
            return size;
        }

        protected float DeleteItemAtEnd()
        {
            if (m_Cells.Count <= m_Constraint) return 0;
            int rowStart = (m_Cells.Count - 1) / m_Constraint * m_Constraint;
            float size = GetSize(m_Cells[rowStart]);
            while (m_Cells.Count > rowStart) RemoveCellAt(m_Cells.Count - 1);
            return size;
        }

        private RectTransform NewCell(int index)
        {
            GameObject go = prefabSource.GetObject(content);
            RectTransform cell = go.transform as RectTransform;
            if (cell != null) cell.anchorMin = cell.anchorMax = cell.pivot = new Vector2(0f, 1f); // placed from the content's top-left
            dataSource.ProvideData(go.transform, index);
            return cell;
        }

        // Removing keeps itemTypeStart; itemTypeEnd follows the cell count.
        private void RemoveCellAt(int i)
        {
            prefabSource.ReturnObject(m_Cells[i]);
            m_Cells.RemoveAt(i);
            itemTypeEnd--;
        }

        private float ContentSize()
        {
            float size = 0;
            for (int i = 0; i < m_Cells.Count; i += m_Constraint) size += GetSize(m_Cells[i]);
            return size;
        }

        private float ViewSize()
        {
            RectTransform view = transform as RectTransform;
            return view == null ? 0f : Mathf.Abs(GetDimension(new Vector2(view.rect.width, view.rect.height)));
        }

        // Bounds on the scroll axis in the view's frame, from growth-direction distances.
        private Bounds AxisBounds(float from, float to)
        {
            float a = directionSign * from, b = directionSign * to;
            return new Bounds(GetVector((a + b) / 2f), GetVector(Mathf.Abs(b - a)));
        }

        private void ClampScroll()
        {
            if (itemTypeEnd >= totalCount) m_Scroll = Mathf.Min(m_Scroll, Mathf.Max(0f, ContentSize() - ViewSize()));
            if (itemTypeStart <= 0) m_Scroll = Mathf.Max(m_Scroll, 0f);
        }

        private void Fill()
        {
            if (content == null || directionSign == 0) return;
            ClampScroll();
            for (int i = 0; i < 1000 && UpdateItems(AxisBounds(0f, ViewSize()), AxisBounds(-m_Scroll, ContentSize() - m_Scroll)); i++) { }
            ClampScroll();
            Layout();
        }

        // Places the content at the scroll offset and the cells row after row inside it.
        private void Layout()
        {
            Vector2 pos = content.anchoredPosition;
            content.anchoredPosition = pos - GetVector(GetDimension(pos)) + GetVector(-directionSign * m_Scroll);
            Vector2 sizeDelta = content.sizeDelta;
            content.sizeDelta = sizeDelta - GetVector(GetDimension(sizeDelta)) + GetVector(ContentSize());
            Vector2 step = m_GridLayout != null ? m_GridLayout.cellSize + m_GridLayout.spacing : Vector2.zero;
            Vector2 cross = step - GetVector(GetDimension(step));
            float offset = 0;
            for (int i = 0; i < m_Cells.Count; i++)
            {
                if (i > 0 && i % m_Constraint == 0) offset += GetSize(m_Cells[i - m_Constraint]);
                m_Cells[i].anchoredPosition = GetVector(directionSign * offset) + cross * (i % m_Constraint);
            }
        }
    }
}
