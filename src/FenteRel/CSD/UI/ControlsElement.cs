/*
 * Represents one selectable controller-mode entry on the controls screen. Initialize, given the
 * saved settings, selects the entry only when the saved mode equals itemID, and then adopts the
 * saved steering, throttle and gear types. A click instead resets each default to the first
 * supported type, selects the entry and raises selectEvent with itemID. Selecting plays the
 * selector tween and pushes the title, the supported lists and the defaults into the shared
 * ControlsElementOptions panel.
 */
using System.Collections.Generic;
using FenteRel.VPExtensions;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    using DoTweenExtension = com.FenteRel.DOTweenExtension;

    [System.Serializable]
    public class ControlElementSelectEvet : UnityEngine.Events.UnityEvent<int> { }
    public class ControlsElement : MonoBehaviour
    {
        public DoTweenExtension.UITweenOdin selectorRectTween;
        public ControlsElementOptions elementOption;
        [Space]
        public SteerControlType defaultSteeringControl;
        public ThrottleControlType defaultThrottleControl;
        public GearControlType defaultGearControl;
        [Space]
        public List<SteerControlType> supportedSteeringControls;
        [Space]
        public List<ThrottleControlType> supportedThrottleControls;
        [Space]
        public List<GearControlType> supportedGearControls;
        public string contentTitle;
        public int itemID;
        public ControlElementSelectEvet selectEvent;

        public void Initialize(int selectedMode, int steeringType, int throttleType, int gearType)
        {
            // Entries that do not match are left untouched, including their selector tween.
            if (selectedMode == itemID)
            {
                defaultSteeringControl = (SteerControlType)steeringType;
                defaultThrottleControl = (ThrottleControlType)throttleType;
                defaultGearControl = (GearControlType)gearType;
                SelectThis();
            }
        }
        public void OnClickElement()
        {
            // For example, supported steering [X, Y] makes X the default. A null or empty list
            // keeps the current default.
            if (supportedSteeringControls != null && supportedSteeringControls.Count > 0) defaultSteeringControl = supportedSteeringControls[0];
            if (supportedThrottleControls != null && supportedThrottleControls.Count > 0) defaultThrottleControl = supportedThrottleControls[0];
            if (supportedGearControls != null && supportedGearControls.Count > 0) defaultGearControl = supportedGearControls[0];
            SelectThis();
            selectEvent?.Invoke(itemID);
        }
        public void SelectThis()
        {
            selectorRectTween.PlayTweenIn();
            if (elementOption != null)
            {
                // The title is the localization term as stored, literal backslash-n included; its
                // translation carries the line break.
                elementOption.SelectThis(contentTitle, supportedSteeringControls, supportedThrottleControls, supportedGearControls, defaultSteeringControl, defaultThrottleControl, defaultGearControl);
            }
        }
        public void DeSelectThis()
        {
            // Only the selector tween is reversed; the options panel keeps showing its last
            // content.
            selectorRectTween.PlayTweenOut();
        }
    }
}
