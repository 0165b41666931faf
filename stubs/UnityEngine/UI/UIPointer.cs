// Host-side stand-in for the EventSystem's input module: sends UI pointer events (press, drag, release, click) to GameObjects.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.Hosting
{
    // One pointer. Events bubble up the hierarchy to the first object with a handler, as in Unity.
    // Nothing is sent without a current EventSystem, to an inactive object, or under a CanvasGroup that blocks raycasts.
    public static class UIPointer
    {
        private const float DragThreshold = 10f;
        private static PointerEventData s_Data;
        private static GameObject s_Over;

        public static bool Click(GameObject target)
        {
            if (target == null) return false;
            Vector2 at = RectTransformUtility.WorldToScreenPoint(null, target.transform.position);
            if (!Down(target, at)) return false;
            Up();
            return true;
        }

        public static bool Down(GameObject target, Vector2 position)
        {
            if (s_Data != null) Up();
            EventSystem system = EventSystem.current;
            if (system == null || !Reachable(target)) return false;
            s_Over = target;
            s_Data = new PointerEventData(system) { position = position, pressPosition = position };
            Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(s_Data));
            GameObject selectable = Handler<UI.Selectable>(target);
            if (system.currentSelectedGameObject != selectable) system.SetSelectedGameObject(null);
            s_Data.pointerPress = Execute<IPointerDownHandler>(target, h => h.OnPointerDown(s_Data)) ?? Handler<IPointerClickHandler>(target);
            s_Data.pointerDrag = Handler<IDragHandler>(target);
            return true;
        }

        public static void Move(Vector2 position)
        {
            if (s_Data == null) return;
            s_Data.delta = position - s_Data.position;
            s_Data.position = position;
            if (s_Data.pointerDrag == null) return;
            if (!s_Data.dragging)
            {
                if ((position - s_Data.pressPosition).magnitude < DragThreshold) return;
                Execute<IBeginDragHandler>(s_Data.pointerDrag, h => h.OnBeginDrag(s_Data));
                s_Data.dragging = true;
                // A drag handled elsewhere ends the press without a click.
                if (s_Data.pointerPress != s_Data.pointerDrag)
                {
                    Execute<IPointerUpHandler>(s_Data.pointerPress, h => h.OnPointerUp(s_Data));
                    s_Data.pointerPress = null;
                }
            }
            Execute<IDragHandler>(s_Data.pointerDrag, h => h.OnDrag(s_Data));
        }

        public static void Up()
        {
            if (s_Data == null) return;
            PointerEventData data = s_Data;
            s_Data = null;
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (!data.dragging && data.pointerPress != null && data.pointerPress == Handler<IPointerClickHandler>(s_Over))
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            if (data.dragging) Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            Execute<IPointerExitHandler>(s_Over, h => h.OnPointerExit(data));
            s_Over = null;
        }

        private static bool Reachable(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return false;
            }
            return true;
        }

        private static GameObject Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                foreach (MonoBehaviour c in t.gameObject.GetComponents<MonoBehaviour>())
                    if (c is T && c.isActiveAndEnabled) return t.gameObject;
            return null;
        }

        private static GameObject Execute<T>(GameObject go, Action<T> call) where T : class
        {
            GameObject handler = Handler<T>(go);
            if (handler == null) return null;
            foreach (MonoBehaviour c in handler.GetComponents<MonoBehaviour>())
                if (c is T && c.isActiveAndEnabled) call(c as T);
            return handler;
        }
    }
}
