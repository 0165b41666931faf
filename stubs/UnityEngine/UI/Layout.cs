// Stand-in for UnityEngine.UI's ScrollRect, GridLayoutGroup, AspectRatioFitter and LayoutUtility: held layout settings and plain scroll maths.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Content is taken as anchored at the view's top-left: position 0 shows its top-left corner.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;

        private Vector2 Hidden()
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            if (content == null || view == null) return Vector2.zero;
            return new Vector2(Mathf.Max(0f, content.rect.width - view.rect.width), Mathf.Max(0f, content.rect.height - view.rect.height));
        }

        public Vector2 normalizedPosition
        {
            get
            {
                Vector2 hidden = Hidden();
                Vector2 pos = content != null ? content.anchoredPosition : Vector2.zero;
                return new Vector2(hidden.x > 0f ? Mathf.Clamp01(-pos.x / hidden.x) : 0f, hidden.y > 0f ? Mathf.Clamp01(1f - pos.y / hidden.y) : 0f);
            }
            set
            {
                if (content == null) return;
                Vector2 hidden = Hidden();
                content.anchoredPosition = new Vector2(-Mathf.Clamp01(value.x) * hidden.x, (1f - Mathf.Clamp01(value.y)) * hidden.y);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Constraint constraint;
        public int constraintCount = 2;
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] private float m_AspectRatio = 1f;
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
    }

    public static class LayoutUtility
    {
        // No layout pass runs here, so an element's preferred height is its current height.
        public static float GetPreferredHeight(RectTransform rect) { return rect.rect.height; }
    }
}
