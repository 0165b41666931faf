/*
 * Turns presses on a UI button into a smoothed input value from 0 to 1. Pointer down sets
 * pressing, and pointer up or exit clears it, each time playing the press tween in or out. Each
 * physics step then moves input toward the pressed state and clamps it.
 */
using com.FenteRel.DOTweenExtension;
using UnityEngine;
using UnityEngine.EventSystems;

namespace FenteRel.VPExtensions
{
    public class ControlButtonView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public bool isPointerDown = false;
        public float sensitivity = 3f;
        public float gravity = 5f;
        public UITweenOdin buttonPressTween;

        /// <summary>
        /// Rises by sensitivity per second while pressing and falls by gravity per second
        /// otherwise; with sensitivity 3 and a 0.02 s step it climbs 0.06 per step, so 0 to 1 takes
        /// 17 steps.
        /// </summary>
        internal float input;
        public bool pressing;

        private void FixedUpdate()
        {
            // isPointerDown is cleared every physics step, so it stays true only until the next
            // FixedUpdate after a press.
            isPointerDown = false;

            if (pressing)
                input += Time.fixedDeltaTime * sensitivity;
            else
                input -= Time.fixedDeltaTime * gravity;

            if (input < 0)
                input = 0;

            if (input > 1)
                input = 1;
        }

        private void OnDisable()
        {
            // Resetting here stops a button that is disabled mid-press from still feeding input
            // when it is enabled again.
            input = 0;
            pressing = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetDownState();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            SetUpState();
        }

        /// <summary>
        /// Dragging off the button counts as a release.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            SetUpState();
        }

        void OnPress(bool isPressed)
        {
            if (isPressed)
            {
                pressing = true;
            }
            else
            {
                pressing = false;
            }

            OnPress();
        }

        void OnPress()
        {
            if (buttonPressTween)
            {
                if (pressing)
                {
                    buttonPressTween.PlayTweenIn();
                }
                else
                {
                    buttonPressTween.PlayTweenOut();
                }
            }
        }

        void SetDownState()
        {
            isPointerDown = true;

            pressing = true;
            OnPress();
        }

        void SetUpState()
        {
            isPointerDown = false;

            pressing = false;
            OnPress();
        }
    }
}
