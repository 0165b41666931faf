/*
 * Turns a horizontal drag on a UI element into a steering input from -1 to 1 and turns a wheel
 * image to match. Pointer down stores the touch and reference positions, drag updates the touch
 * position, and Update measures the horizontal offset scaled by swipeDistance while touched. On
 * release the input snaps to zero or eases there when smoothInput is set. Each frame the image is
 * rotated toward the angle mapped from the input. With moveToTouch the image is placed at the
 * touch point on press and hidden on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FenteRel.VPExtensions
{
    public class SwipeSteerControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public Image steeringImage;
        public bool moveToTouch = false;

        public float swipeDistance = 200;
        [Range(45, 359)]
        public float steeringAngle = 340;
        public bool smoothInput = true;
        public bool enableCenterSteer = true;

        bool isTouched = false;
        RectTransform steeringRectTrans;
        Vector2 touchPosition;
        Vector2 steeringScreenPosition;
        /// <summary>
        /// Input remapped to 0..1 so it can drive a Lerp between the two wheel angles.
        /// </summary>
        float scaledNormalizeValue = 0.5f;
        internal float input;

        Vector3 steeringLocalEuler;
        private RectTransform m_CachedTransform;
        private Camera uiCam;

        void Start()
        {
            // steeringImage must be assigned before Start, since the wheel's RectTransform and
            // starting rotation are read from it here.
            steeringRectTrans = steeringImage.GetComponent<RectTransform>();
            steeringLocalEuler = steeringRectTrans.localEulerAngles;
            m_CachedTransform = GetComponent<RectTransform>();
        }

        void Update()
        {
            if (isTouched)
            {
                input = GetNormalizeHorizontalDistance();
            }
            else
            {
                if (smoothInput)
                {
                    // At 60 fps, Time.deltaTime * 20 is about 0.33, so each frame keeps about two
                    // thirds of the value and it quickly approaches zero without reaching it
                    // exactly.
                    input = Mathf.Lerp(input, 0, Time.deltaTime * 20);
                }
                else
                {
                    input = 0;
                }
            }

            UpdateSteeringWheel();
        }

        /// <summary>
        /// With enableCenterSteer the reference is the wheel's current screen position, measured
        /// through the press camera; otherwise it is where the touch began. With swipeDistance 200,
        /// a touch 100 px right of the reference gives 0.5, and 300 px left clamps to -1.
        /// </summary>
        float GetNormalizeHorizontalDistance()
        {
            if (enableCenterSteer)
            {
                steeringScreenPosition = RectTransformUtility.WorldToScreenPoint(uiCam, steeringRectTrans.position);
            }

            return Mathf.Clamp(touchPosition.x - steeringScreenPosition.x, -swipeDistance, swipeDistance) / swipeDistance;
        }

        float GetScaledNormalizeValue(float value, float minValue, float maxValue)
        {
            return (value - minValue) / (maxValue - minValue);
        }

        void UpdateSteeringWheel()
        {
            // Input -1 maps to 0 and gives +steeringAngle, 0 maps to 0.5 and gives 0, and 1 maps
            // to 1 and gives -steeringAngle, so a swipe to the right turns the image clockwise.
            scaledNormalizeValue = GetScaledNormalizeValue(input, -1, 1);
            steeringLocalEuler = steeringRectTrans.localEulerAngles;
            steeringLocalEuler.z = Mathf.Lerp(steeringAngle, -steeringAngle, scaledNormalizeValue);
            // Only z is replaced; x and y keep the image's current values, and the rotation eases
            // toward the target instead of jumping.
            steeringRectTrans.localRotation = Quaternion.Lerp(steeringRectTrans.localRotation, Quaternion.Euler(steeringLocalEuler), Time.deltaTime * 20);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The press camera is kept for the screen conversion in
            // GetNormalizeHorizontalDistance, which only runs while a touch is active.
            uiCam = eventData.pressEventCamera;
            if (!enableCenterSteer)
            {
                steeringScreenPosition = eventData.position;
            }

            touchPosition = eventData.position;
            isTouched = true;

            if (moveToTouch)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_CachedTransform, eventData.position, eventData.pressEventCamera, out Vector2 localPoint);
                steeringRectTrans.localPosition = localPoint;
                steeringImage.enabled = true;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isTouched = false;

            if (moveToTouch)
            {
                steeringImage.enabled = false;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            touchPosition = eventData.position;
        }
    }
}
