/*
 * Moves the target to wherever a press lands on this element by turning the screen point into
 * parentRect's local space and using it as the target's anchored position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace FenteRel.VPExtensions
{
    public class TouchSteerControlDynamic : MonoBehaviour, IPointerDownHandler
    {
        public RectTransform parentRect;
        public RectTransform target;
        public SwipeSteerControl steering;

        public void Start()
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, eventData.position, eventData.pressEventCamera, out Vector2 localPoint);
            target.anchoredPosition = localPoint;
        }
    }
}
