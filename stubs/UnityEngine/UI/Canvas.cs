// Stand-in for UnityEngine's Canvas, CanvasGroup and RectTransformUtility: held canvas settings and plain screen/rect maths.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }

    // Without a camera, screen space is the canvas's world x/y (an overlay canvas).
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 screen = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }

        // Solves screenPoint = o + a*ex + b*ey, where o, ex, ey are the screen images of the rect's
        // local origin and unit axes; (a, b) is the local point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 o = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.zero));
            Vector2 ex = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.right)) - o;
            Vector2 ey = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.up)) - o;
            float det = ex.x * ey.y - ex.y * ey.x;
            if (Mathf.Abs(det) < 1e-8f)
            {
                localPoint = Vector2.zero;
                return false;
            }
            Vector2 d = screenPoint - o;
            localPoint = new Vector2((d.x * ey.y - d.y * ey.x) / det, (ex.x * d.y - ex.y * d.x) / det);
            return true;
        }
    }
}
