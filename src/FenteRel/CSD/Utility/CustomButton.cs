using UnityEngine.EventSystems;
using FenteRel.CSD.UI;
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FenteRel.CSD.Utility
{
    /// <summary>
    ///   <para>This is a customizable version of the unity UI Button.</para>
    /// </summary>
    [AddComponentMenu("GameObject/UI/Button Custom")]
    public class CustomButton : Button
    {
        /// <summary>
        /// Default wait before the click is passed on, used unless useCustomDelay is set.
        /// </summary>
        public const float Delay = 0.25f;
        public bool useCustomDelay = false;
        [ShowIf("useCustomDelay", true)]
        public float invokeDelay = 0;
        public UnityEvent onPreClick; // Use this event when interaction with buttons is not disabled after the press
        /// <summary>
        /// Shared by every CustomButton. While it is set, no other CustomButton accepts a click.
        /// </summary>
        public static bool isButtonPressed = false;
        public bool isControlledByMe = false;
        private bool m_Clickable = true;

        public CustomButton()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            this.m_Clickable = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Only the button that took the lock releases it, and turns input back on, so disabling
            // or destroying a button mid-delay (its coroutine stops) does not leave every button
            // blocked.
            if (isControlledByMe) {
                isButtonPressed = isControlledByMe = false;
                View.CurrentEventSystem.enabled = true;
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (this.m_Clickable == true && isButtonPressed == false)
            {
                isButtonPressed = isControlledByMe = true;
                StartCoroutine(HandlePointerClick(eventData));
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (isControlledByMe) {
                isButtonPressed = isControlledByMe = false;
            }
        }

        private IEnumerator HandlePointerClick(PointerEventData eventData)
        {
            // Input is switched off for the whole delay, and onPreClick runs before the wait
            // starts.
            View.CurrentEventSystem.enabled = false;
            this.onPreClick.Invoke();
            this.m_Clickable = false;
            yield return new WaitForSecondsRealtime(useCustomDelay ? invokeDelay : Delay);
            // The lock is released and input restored before the base click runs. This button then
            // stays unclickable for another 0.1 s of real time.
            isButtonPressed = isControlledByMe = false;
            View.CurrentEventSystem.enabled = true;
            base.OnPointerClick(eventData);
            yield return new WaitForSecondsRealtime(0.1f);
            this.m_Clickable = true;
        }
    }
}
