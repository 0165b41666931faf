/*
 * Reads keyboard keys and Unity Input Manager axes and exposes them through the VehicleInput
 * overrides. Each frame, while the VehicleInputManager reports input enabled, the M key and the
 * number keys 1 to 8 are passed to it as gear commands. InitializeControl records whether gearing
 * is automatic, then hides the running-car UI tweens and empties that group. The axis and button
 * getters go through small helpers that return zero or false for an empty name instead of querying
 * Input.
 */
using UnityEngine;
using com.FenteRel.DOTweenExtension;
using FenteRel.CSD;
using FenteRel.VPExtensions;
using UnityEngine.Events;
using Sirenix.OdinInspector;

namespace FenteRel.VPExtensions
{
    public class PCInput : VehicleInput
    {
        VehicleInputManager m_VehicleInputManager;

        /// <summary>
        /// Fetched lazily from Manager on first access and cached; if the lookup gives null, it is
        /// tried again on the next access.
        /// </summary>
        public VehicleInputManager VehicleInputManager
        {
            get
            {
                if (m_VehicleInputManager == null)
                {
                    m_VehicleInputManager = Manager.GetManager<VehicleInputManager>();
                }
                return m_VehicleInputManager;
            }
        }

        [FoldoutGroup("UI Components")]
        [Tooltip("Mobile UI Components")]
        public UITweenGroupOdin runningCarComponents;
        [Tooltip("Mobile UI Components")]
        [FoldoutGroup("UI Components")]
        public UITweenGroupOdin stopCarComponents;

        public KeyCode ignitionKey = KeyCode.K;
        public KeyCode neutralGear = KeyCode.N;
        public KeyCode reverseGear = KeyCode.R;

        //Axises in the input manager...,
        public string steerAxis = "Horizontal";
        public string throttleAndBrakeAxis = "Vertical";
        public string handbrakeAxis = "Jump";
        public string clutchAxis = "Fire1";

        void Update()
        {
            // GetKeyDown is true only on the frame a key goes down, so holding a number key sets
            // its gear once; all of these keys are ignored while the manager has input disabled.
            if (VehicleInputManager.IsInputEnabled)
            {
                if (Input.GetKeyDown(KeyCode.M))
                {
                    VehicleInputManager.IncreasetGear();
                }
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    VehicleInputManager.SetManualGearNumber(1);
                }
                if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    VehicleInputManager.SetManualGearNumber(2);
                }
                if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    VehicleInputManager.SetManualGearNumber(3);
                }
                if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    VehicleInputManager.SetManualGearNumber(4);
                }
                if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    VehicleInputManager.SetManualGearNumber(5);
                }
                if (Input.GetKeyDown(KeyCode.Alpha6))
                {
                    VehicleInputManager.SetManualGearNumber(6);
                }
                if (Input.GetKeyDown(KeyCode.Alpha7))
                {
                    VehicleInputManager.SetManualGearNumber(7);
                }
                if (Input.GetKeyDown(KeyCode.Alpha8))
                {
                    VehicleInputManager.SetManualGearNumber(8);
                }
            }
        }

        public override void InitializeControl(int mode, SteerControlType steerControlType, ThrottleControlType throttleControlType, GearControlType gearType)
        {
            // Only gearType is used; mode, steerControlType and throttleControlType have no effect
            // here.
            isAutoGear = gearType == GearControlType.Auto;

            // Each tween in the group is put into its out state before the array is replaced with
            // an empty one, so later passes over the group find no items.
            foreach (var item in runningCarComponents.group.uiTweenerGroup)
            {
                item.uiTween.SetStateOut();
            }
            runningCarComponents.group.uiTweenerGroup = new UITweenerGroupOdin[] { };
        }

        public override bool GetKey(KeyCode keyCode)
        {
            return Input.GetKey(keyCode);
        }

        public override bool GetKeyDown(KeyCode keyCode)
        {
            return Input.GetKeyDown(keyCode);
        }

        public override float GetSteerAxisInput()
        {
            return GetAxis(steerAxis);
        }

        public override float GetSteerAxisRawInput()
        {
            return GetAxisRaw(steerAxis);
        }

        public override float GetHandBrakeInput()
        {
            return GetAxis(handbrakeAxis);
        }

        public override bool GetHandBrakeButtonDown()
        {
            return GetButtonDown(handbrakeAxis);
        }

        public override float GetThrottleAndBrakeInput()
        {
            return GetAxis(throttleAndBrakeAxis);
        }

        public override float GetCluchInput()
        {
            return GetAxis(clutchAxis);
        }

        public override bool GetNeutralGearGearKeyDown()
        {
            // Goes through this class's own GetKeyDown override, which reads Input.GetKeyDown.
            return GetKeyDown(neutralGear);
        }

        public override bool GetReverseGearKeyDown()
        {
            return GetKeyDown(reverseGear);
        }

        /// <summary>
        /// A null or empty name returns 0; otherwise Input.GetAxis gives the value smoothed by the
        /// Input Manager settings, while GetAxisRaw below skips that smoothing.
        /// </summary>
        float GetAxis(string axisName)
        {
            if (string.IsNullOrEmpty(axisName))
                return 0;

            return Input.GetAxis(axisName);
        }
        float GetAxisRaw(string axisName)
        {
            if (string.IsNullOrEmpty(axisName))
                return 0;

            return Input.GetAxisRaw(axisName);
        }

        bool GetButtonDown(string buttonName)
        {
            if (string.IsNullOrEmpty(buttonName))
                return false;

            return Input.GetButtonDown(buttonName);
        }

    }

}
