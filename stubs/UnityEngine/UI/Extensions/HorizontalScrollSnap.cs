// Stand-in for UnityEngine.UI.Extensions' HorizontalScrollSnap: pages are the children of its content, laid side by side; the content slides to the chosen page.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// This stub requires only a RectTransform and slides its own content, unlike the
    /// UnityEngine.UI.Extensions HorizontalScrollSnap, which requires a ScrollRect and pages
    /// through that ScrollRect's content.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class HorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }
        [Serializable] public class SelectionChangeEndEvent : UnityEvent<int> { }

        public RectTransform content;
        public float transitionSpeed = 7.5f;
        public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        private int m_Page;
        private bool m_Moving;

        private void Awake()
        {
            if (content != null) return;
            content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
            content.SetParent(transform, false);
        }

        private float PageWidth { get { RectTransform rt = transform as RectTransform; return rt != null ? rt.rect.width : 0f; } }

        public void AddChild(GameObject go)
        {
            go.transform.SetParent(content);
            LayoutPages();
        }

        public void RemoveAllChildren(out GameObject[] childrenRemoved)
        {
            List<GameObject> removed = new List<GameObject>();
            while (content.childCount > 0)
            {
                Transform child = content.GetChild(0);
                removed.Add(child.gameObject);
                child.SetParent(null);
            }
            childrenRemoved = removed.ToArray();
            m_Page = 0;
            m_Moving = false;
            content.anchoredPosition = new Vector2(0f, content.anchoredPosition.y);
        }

        // Selects the page at once (page-changed event) and slides to it; the end event fires on arrival.
        public void ChangePage(int page)
        {
            page = Mathf.Clamp(page, 0, Mathf.Max(0, content.childCount - 1));
            if (page != m_Page)
            {
                m_Page = page;
                OnSelectionPageChangedEvent.Invoke(page);
            }
            m_Moving = true;
        }

        private void LayoutPages()
        {
            for (int i = 0; i < content.childCount; i++)
            {
                RectTransform page = content.GetChild(i) as RectTransform;
                if (page != null) page.anchoredPosition = new Vector2(i * PageWidth, 0f);
            }
        }

        private void Update()
        {
            if (!m_Moving || content == null) return;
            float target = -m_Page * PageWidth;
            Vector2 pos = content.anchoredPosition;
            pos.x = Mathf.Lerp(pos.x, target, Mathf.Clamp01(transitionSpeed * Time.unscaledDeltaTime));
            if (Mathf.Abs(pos.x - target) < 0.5f)
            {
                pos.x = target;
                m_Moving = false;
            }
            content.anchoredPosition = pos;
            if (!m_Moving) OnSelectionChangeEndEvent.Invoke(m_Page);
        }

        public void OnBeginDrag(PointerEventData eventData) { m_Moving = false; }

        public void OnDrag(PointerEventData eventData)
        {
            content.anchoredPosition = new Vector2(content.anchoredPosition.x + eventData.delta.x, content.anchoredPosition.y);
        }

        // Snaps to the page nearest the dragged position.
        public void OnEndDrag(PointerEventData eventData)
        {
            float width = PageWidth;
            ChangePage(width > 0f ? Mathf.RoundToInt(-content.anchoredPosition.x / width) : m_Page);
        }
    }
}
