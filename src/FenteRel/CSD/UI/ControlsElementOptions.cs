/*
 * Acts as the shared options panel for the controller-mode entries. SelectThis sets the localized
 * title term and plays the panel's in-tween. It then hands each supported list, with its default,
 * to the steering, throttle and gear option elements, and each element hides itself when its list
 * is empty.
 */
using System.Collections.Generic;
using FenteRel.VPExtensions;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    using DoTweenExtension = com.FenteRel.DOTweenExtension;
    using Sirenix.OdinInspector;
    public class ControlsElementOptions : MonoBehaviour
    {
        [FoldoutGroup("Tweens")]
        public DoTweenExtension.UITweenOdin tween;
        [FoldoutGroup("Tweens")]
        public SteeringControlOptionsElement steeringElement;
        [FoldoutGroup("Tweens")]
        public ThrottleControlOptionsElement throttleElement;
        [FoldoutGroup("Tweens")]
        public GearControlOptionsElement gearElement;
        [FoldoutGroup("Tweens")]
        [BoxGroup("Text Properties")]
        public Localize titleTextLocalize;

        public void SelectThis(string title,
                                List<SteerControlType> steeringSupported, List<ThrottleControlType> throttleSupported, List<GearControlType> gearSupported,
                                SteerControlType defaultSteer, ThrottleControlType defaultThrottle, GearControlType defaultGear)
        {
            titleTextLocalize.SetTerm(title);
            tween.PlayTweenIn();
            // Each SetSupported raises that element's changeEvent with the default, so selecting
            // an entry also reports its defaults to listeners.
            steeringElement.SetSupported(steeringSupported, defaultSteer);
            throttleElement.SetSupported(throttleSupported, defaultThrottle);
            gearElement.SetSupported(gearSupported, defaultGear);
        }
        public void DeSelectThis()
        {
            tween.PlayTweenOut();
        }
    }
}
