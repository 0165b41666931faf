/*
 * Implements VehicleInput for a PS4 controller whose buttons and sticks are named entries in the
 * Input Manager. Every override returns a constant zero or false, so a vehicle using this source
 * gets no steering, throttle, brake, clutch, key or gear input. Update only logs presses of most
 * of the named buttons and logs the right stick's horizontal axis every frame. InitializeControl
 * just records whether gearing is automatic.
 */
using UnityEngine;

namespace FenteRel.VPExtensions
{
    public class PS4Input : VehicleInput
    {
        /// <summary>
        /// Each string must name an entry in the Input Manager; Input.GetButtonDown and
        /// Input.GetAxis throw an ArgumentException for a name that is not defined there.
        /// </summary>
        public string xButton = "PS4_X";
        public string oButton = "PS4_O";
        public string triangleButton = "PS4_Triangle";
        public string squareButton = "PS4_Square";

        public string dPadHorizontal = "PS4_DPadHorizontal";
        public string dPadVertical = "PS4_DPadVertical";

        public string optionButtom = "PS4_Options";
        public string shareButton = "PS4_Share";
        public string psnButton = "PS4_PSN";
        public string right1Button = "PS4_R1";
        public string right2Button = "PS4_R2";
        public string right3Button = "PS4_R3";
        public string left1Button = "PS4_L1";
        public string left2Button = "PS4_L2";
        public string left3Button = "PS4_L3";

        public string leftStickHorizontal = "PS4_LeftStickHorizontal";
        public string leftStickVertical = "PS4_LeftStickVertical";
        public string rightStickHorizontal = "PS4_RightStickHorizontal";
        public string rightStickVertical = "PS4_RightStickVertical";

        /// <summary>
        /// Button logs appear only on the frame a button goes down, but the right stick axis is
        /// logged on every frame whether or not it moves, so the console gets a line per frame.
        /// </summary>
        void Update()
        {
            if (Input.GetButtonDown(xButton))
            {
                Debug.Log("xButton Pressed");
            }
            if (Input.GetButtonDown(oButton))
            {
                Debug.Log("oButton Pressed");
            }
            if (Input.GetButtonDown(triangleButton))
            {
                Debug.Log("triangleButton Pressed");
            }
            if (Input.GetButtonDown(squareButton))
            {
                Debug.Log("squareButton Pressed");
            }

            if (Input.GetButtonDown(optionButtom))
            {
                Debug.Log("optionButtom Pressed");
            }
            if (Input.GetButtonDown(shareButton))
            {
                Debug.Log("shareButton Pressed");
            }
            if (Input.GetButtonDown(psnButton))
            {
                Debug.Log("psnButton Pressed");
            }
            if (Input.GetButtonDown(right1Button))
            {
                Debug.Log("right1Button Pressed");
            }
            if (Input.GetButtonDown(right2Button))
            {
                Debug.Log("right2Button Pressed");
            }

            if (Input.GetButtonDown(left1Button))
            {
                Debug.Log("left1Button Pressed");
            }
            if (Input.GetButtonDown(left2Button))
            {
                Debug.Log("left2Button Pressed");
            }

            Debug.Log("rightStickHorizontal Axis : " + Input.GetAxis(rightStickHorizontal));
        }

        public override void InitializeControl(int mode, SteerControlType steerControlType, ThrottleControlType throttleControlType, GearControlType gearType)
        {
            // Only gearType is read; mode and the steer and throttle types have no effect here.
            isAutoGear = gearType == GearControlType.Auto;
        }

        /// <summary>
        /// This getter and each one below return a fixed value without reading the controller, so
        /// none of the named buttons or sticks reaches the vehicle.
        /// </summary>
        public override float GetCluchInput()
        {
            return 0f;
        }

        public override bool GetHandBrakeButtonDown()
        {
            return false;
        }

        public override float GetHandBrakeInput()
        {
            return 0f;
        }

        public override bool GetKey(KeyCode keyCode)
        {
            return false;
        }

        public override bool GetKeyDown(KeyCode keyCode)
        {
            return false;
        }

        public override bool GetNeutralGearGearKeyDown()
        {
            return false;
        }

        public override bool GetReverseGearKeyDown()
        {
            return false;
        }

        public override float GetSteerAxisInput()
        {
            return 0f;
        }

        public override float GetSteerAxisRawInput()
        {
            return 0f;
        }

        public override float GetThrottleAndBrakeInput()
        {
            return 0f;
        }
    }
}
