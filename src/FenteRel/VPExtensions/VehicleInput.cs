/*
 * Defines the steering and throttle control kinds and the abstract input source that vehicle code
 * reads. A concrete source is set up through InitializeControl for a control scheme and gear type.
 * It then reports steer, throttle and brake, handbrake, clutch and gear-key input through the
 * abstract getters.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace FenteRel.VPExtensions
{
    public enum SteerControlType
    {
        None, SimpleSteer, DoubleSteer, JoyStickSteer, ArrowButtons, SwipeControl,
        /// <summary>
        /// Wheel, Button and Swipe share the values of SimpleSteer, ArrowButtons and SwipeControl,
        /// so each pair compares equal and ToString may return either name.
        /// </summary>
        Touch, Tilt, Wheel = SimpleSteer, Button = ArrowButtons, Swipe = SwipeControl
    }

    public enum ThrottleControlType
    {
        None, SimpleThottle, DoubleThottle, Button, Touch
    }

    public abstract class VehicleInput : SerializedMonoBehaviour
    {
        public SteerControlType currentSteeringType = SteerControlType.None;
        public ThrottleControlType currentThrottleType = ThrottleControlType.None;
        /// <summary>
        /// Defaults to true; both InitializeControl overrides in PCInput and PS4Input overwrite it
        /// from gearType.
        /// </summary>
        public bool isAutoGear = true;

        public abstract void InitializeControl(int mode, SteerControlType steerControlType, ThrottleControlType throttleControlType, GearControlType gearType);

        public abstract bool GetKeyDown(KeyCode keyCode);

        public abstract bool GetKey(KeyCode keyCode);

        public abstract float GetSteerAxisInput();

        public abstract float GetSteerAxisRawInput();

        public abstract float GetThrottleAndBrakeInput();

        public abstract float GetHandBrakeInput();

        public abstract bool GetHandBrakeButtonDown();

        public abstract float GetCluchInput();

        public abstract bool GetNeutralGearGearKeyDown();

        public abstract bool GetReverseGearKeyDown();

    }
}
