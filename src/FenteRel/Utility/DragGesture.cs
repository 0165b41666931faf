using UnityEngine.EventSystems;
using UnityEngine;

namespace FenteRel.Utility
{
    /// <summary>
    /// Detect drag gesture on image input
    /// </summary>
	public class DragGesture : MonoBehaviour, IPointerDownHandler,IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

        /// <summary>
        /// Instance of this gameObject
        /// </summary>
		public static DragGesture Instance;

        /// <summary>
        /// Unity event raised when a pointer is down.
        /// This event pass the PointerEventData as argument.
        /// </summary>
		internal CSD.Utility.UnityEventPointerData OnPointerDownEvent = new CSD.Utility.UnityEventPointerData();

        /// <summary>
        /// Unity event raised when a pointer up.
        /// This event pass the PointerEventData as argument.
        /// </summary>
		internal CSD.Utility.UnityEventPointerData OnPointerUpEvent = new CSD.Utility.UnityEventPointerData();

        /// <summary>
        /// Unity event raised when a drag begin.
        /// This event pass the PointerEventData as argument.
        /// </summary>
		internal CSD.Utility.UnityEventPointerData OnBeginDragEvent = new CSD.Utility.UnityEventPointerData();

        /// <summary>
        /// Unity event raised when the mouse is dragging.
        /// This event pass the Vector3 as argument
        /// </summary>
		internal CSD.Utility.UnityEventVector3 OnDragEvent = new CSD.Utility.UnityEventVector3();

        /// <summary>
        /// Unity event raised when the drag end.
        /// This event pass the PointerEventData as argument.
        /// </summary>
		internal CSD.Utility.UnityEventPointerData OnEndDragEvent = new CSD.Utility.UnityEventPointerData();

		void Awake()
		{
			// The last instance to wake becomes Instance, and OnDestroy clears it whichever
			// instance is current.
			Instance = this;
		}

		void OnDestroy()
		{
			Instance = null;
		}

        /// <summary>
        /// The method that raises just when pointer is down
        /// </summary>
        /// <param name="eventData"></param>
		public void OnPointerDown(PointerEventData eventData)
		{
			// A press raises this even when no drag follows, so listeners can get down and up with
			// no drag events between them.
			OnPointerDownEvent.Invoke(eventData);
		}

        /// <summary>
        /// The method that raises when drag begin
        /// </summary>
        /// <param name="eventData"></param>
		public void OnBeginDrag(PointerEventData eventData)
		{
			// Raised only once the pointer has moved past the EventSystem drag threshold.
			OnBeginDragEvent.Invoke(eventData);
		}

        /// <summary>
        /// The method that raises when the pointer is dragging
        /// </summary>
        /// <param name="eventData"></param>
		public void OnDrag(PointerEventData eventData)
		{
			// Only this frame's screen-space delta is passed on, as a Vector3 with z at 0.
			// Listeners that need the pointer position must use the other events.
			OnDragEvent.Invoke(eventData.delta);
		}

        /// <summary>
        /// The method that raises when drag end
        /// </summary>
        /// <param name="eventData"></param>
		public void OnEndDrag(PointerEventData eventData)
		{
			// On release the EventSystem raises pointer up before end drag.
			OnEndDragEvent.Invoke(eventData);
		}

        /// <summary>
        /// The method that raises when the pointer up
        /// </summary>
        /// <param name="eventData"></param>
		public void OnPointerUp(PointerEventData eventData)
		{
			OnPointerUpEvent.Invoke(eventData);
		}
	}
}
