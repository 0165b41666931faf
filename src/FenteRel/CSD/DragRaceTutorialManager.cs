/*
 * Runs a scripted drag-race tutorial on top of the test-drive scene, and only when the global UI
 * manager's tutorial flag is set at Awake; otherwise the object destroys itself. Start waits one
 * frame, binds the in-game view, finds the tutorial view and takes the offline car's vehicle
 * specification. The flow then advances through public callbacks. OnReadyForThrottle forces manual
 * gear 0, locks input and shows step one, and OnTweenInComplete unlocks input once that view has
 * tweened in. OnThrolleInput starts WaitForPerfectRPM, which twice nearly freezes time until the
 * input channel reports the next gear, then blends time back to normal.
 */
using FenteRel.CSD.UI;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.VPExtensions;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using FenteRel.CSD.Network;
using FenteRel.ProCamera;
using UnityEngine;
using VehiclePhysics;
namespace FenteRel.CSD
{
    public class DragRaceTutorialManager : Manager
    {

        FenteRel.CSD.UI.TestDriveModeUI m_TestDriveModeUI;
        /// <summary>
        /// Resolved from the manager registry on first read and cached; Unity's overloaded bool
        /// check also treats a destroyed cached object as missing, so it is looked up again.
        /// </summary>
        public FenteRel.CSD.UI.TestDriveModeUI TestDriveModeUI
        {
            get
            {
                if (!m_TestDriveModeUI)
                {
                    m_TestDriveModeUI = GetManager<FenteRel.CSD.UI.TestDriveModeUI>();
                }
                return m_TestDriveModeUI;
            }
            set
            {
                m_TestDriveModeUI = value;
            }
        }

        TestDriveModeGameManager m_TestDriveModeGameManager;
        /// <summary>
        /// Same lazy lookup as TestDriveModeUI, so it works even if that manager registers after
        /// this one.
        /// </summary>
        public TestDriveModeGameManager TestDriveModeGameManager
        {
            get
            {
                if (!m_TestDriveModeGameManager)
                {
                    m_TestDriveModeGameManager = GetManager<TestDriveModeGameManager>();
                }
                return m_TestDriveModeGameManager;
            }
            set
            {
                m_TestDriveModeGameManager = value;
            }
        }

        FenteRel.VPExtensions.VehicleInputManager m_VehicleInputManager;
        public FenteRel.VPExtensions.VehicleInputManager VehicleInputManager
        {
            get
            {
                if (!m_VehicleInputManager)
                {
                    m_VehicleInputManager = GetManager<FenteRel.VPExtensions.VehicleInputManager>();
                }
                return m_VehicleInputManager;

            }
            set
            {
                m_VehicleInputManager = value;
            }
        }

        /// <summary>
        /// Whatever the inspector assigns is replaced in Start by the specification on
        /// TestDriveModeGameManager.offlineCar.
        /// </summary>
        [SerializeField]
        VPVehicleSpecification m_VehicleSpecification;


        FenteRel.CSD.UI.DragRaceTurotialView dragRaceTurotialView;

        public FenteRel.CSD.UI.InGameView inGameView;

        public FenteRel.CSD.UI.InGameView testDriveInGameView;

        public AnimationCurve motionCurve;

        /// <summary>
        /// Length of each SetTimeScale blend in unscaled seconds, because rate is 1 / motionSpeed;
        /// for example, 2 gives a rate of 0.5, so t reaches 1 after about 2 seconds.
        /// </summary>
        public float motionSpeed = 1;

        // Use this for initialization


        public override void Awake()
        {
            base.Awake();
            // When the flag is off, the GameObject is destroyed before Start can run, so
            // m_VehicleSpecification stays unset; OnDestroy guards for that. Clearing the flag
            // means the tutorial plays once for each time the flag is raised.
            if (!Manager.GlobalUIManager.userWantoPlayTutorial)
            {
                Destroy(this.gameObject);
            }
            else
            {
                Manager.GlobalUIManager.userWantoPlayTutorial = false;
            }
        }
        IEnumerator Start()
        {
            // Waiting one frame lets the other components' Start methods run before the views and
            // the offline car are read here.
            yield return 0;
            inGameView.Init(testDriveInGameView.UIManager);
            dragRaceTurotialView = TestDriveModeUI.GetView<FenteRel.CSD.UI.DragRaceTurotialView>();
            // Tweens made after this ignore Time.timeScale, so the tutorial UI keeps animating
            // while SetTimeScale drops time to 0.0005.
            DOTween.defaultTimeScaleIndependent = true;
            m_VehicleSpecification = TestDriveModeGameManager.offlineCar.GetComponent<VPVehicleSpecification>();
            // The handler is removed in OnDestroy so the car's event does not keep a reference to
            // this destroyed manager.
            m_VehicleSpecification.onGearChange += M_VehicleSpecification_onGearChange;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Unity's null check skips the unsubscribe when Start never ran or the car is already
            // gone.
            if (m_VehicleSpecification)
            {
                m_VehicleSpecification.onGearChange -= M_VehicleSpecification_onGearChange;
            }
        }


        public void OnReadyForThrottle()
        {

            // Order matters here: auto shift is turned off and gear 0 is forced before input is
            // disabled. Input stays off until the tutorial view's in-tween completes.
            testDriveInGameView.Hide(false);
            inGameView.speedoMeter.SetShiftMark(0);
            inGameView.Show();
            m_VehicleSpecification.GearShiftInterval = 0;
            VehicleInputManager.IsAutoShiftGear = false;
            VehicleInputManager.SetManualGearNumber(0);
            VehicleInputManager.DisableInput();
            dragRaceTurotialView.Show(false);
            // OnTweenInComplete removes this listener itself, so each call to OnReadyForThrottle
            // re-enables input once.
            dragRaceTurotialView.uiTween.inTween.onGroupCompleteEvent.AddListener(OnTweenInComplete);
        }

        public void OnThrolleInput()
        {

            // The delay for the out tween is borrowed from the first tweener in step one's group.
            dragRaceTurotialView.step1Group.PlayTweenGroupOut(dragRaceTurotialView.step1Group.group.uiTweenerGroup[0].executionDelay);
            StartCoroutine(WaitForPerfectRPM());
        }

        public void OnGameStartCounterFinish()
        {

            // Waits for the next physics step and the end of that frame, then selects manual gear
            // 1.
            StartCoroutine(DisableInputs());
        }

        IEnumerator DisableInputs()
        {
            Debug.Log("Input Disabled");
            yield return new WaitForFixedUpdate();
            yield return new WaitForEndOfFrame();
            VehicleInputManager.SetManualGearNumber(1);
        }

        public void OnTweenInComplete()
        {
            dragRaceTurotialView.uiTween.inTween.onGroupCompleteEvent.RemoveListener(OnTweenInComplete);
            VehicleInputManager.EnableInput();
        }

        IEnumerator SetTimeScale(float from, float to)
        {
            float t = 0;
            // Uses unscaled time so the blend still advances when timeScale is near 0. With
            // motionSpeed 1 at 60 fps, t grows by about 0.0167 a frame and the curve-shaped lerp
            // finishes in roughly 60 frames. The last step can push t a little past 1 before the
            // loop ends.
            float rate = 1.0f / motionSpeed;
            while (t < 1.0f)
            {
                t += rate * Time.unscaledDeltaTime;
                Time.timeScale = Mathf.Lerp(from, to, motionCurve.Evaluate(t));
                yield return 0;
            }
        }
        IEnumerator WaitForPerfectRPM()
        {
            // The same array is read again inside the loops, so later changes to the input channel
            // show up in its gear slot.
            int[] inputData = m_VehicleSpecification.vehicle.data.Get(Channel.Input);

            // Keeps waiting while the RPM is below the lower bound of perfectShiftRange[1] or the
            // speed is under 30 km/h; both must be met to continue.
            while (m_VehicleSpecification.perfectShiftRange[1].MinValue > m_VehicleSpecification.RPM || m_VehicleSpecification.SpeedKPH < 30)
            {
                yield return 0;
            }
            inGameView.GetComponentInChildren<FenteRel.CSD.UI.VehicleInputView>().throttleTween.PlayTweenOut();

            VehicleInputManager.EnableInput();
            // Input is opened and time slows toward 0.0005, so the game all but pauses while the
            // player makes the shift.
            StartCoroutine(SetTimeScale(1, 0.0005f));
            DOTween.defaultTimeScaleIndependent = true;

            dragRaceTurotialView.step2Group.PlayTweenGroupIn(dragRaceTurotialView.step2Group.group.uiTweenerGroup[0].executionDelay);

            // Polls the gear slot of the shared input array each frame. The M key shifts up here,
            // and since input is enabled, any other input source can also move the gear to 2.
            while (inputData[InputData.Gear] != 2)
            {

                if (Input.GetKeyDown(KeyCode.M))
                {
                    VehicleInputManager.IncreasetGear();
                }

                yield return 0;
            }
            // Once gear 2 is reached, input is locked again and time blends back from 0.0005 to 1.
            VehicleInputManager.DisableInput();
            StartCoroutine(SetTimeScale(0.0005f, 1));


            dragRaceTurotialView.step2Group.PlayTweenGroupOut(dragRaceTurotialView.step2Group.group.uiTweenerGroup[0].executionDelay);

            // Waits until the car is past gears 0 and 1 and the RPM has reached the lower bound of
            // perfectShiftRange[2].
            while (m_VehicleSpecification.Gear == 0 || m_VehicleSpecification.Gear == 1 || m_VehicleSpecification.perfectShiftRange[2].MinValue > m_VehicleSpecification.RPM)
            {
                yield return 0;
            }
            StartCoroutine(SetTimeScale(1, 0.0005f));
            VehicleInputManager.EnableInput();
            DOTween.defaultTimeScaleIndependent = true;
            dragRaceTurotialView.step2Group.PlayTweenGroupIn(dragRaceTurotialView.step2Group.group.uiTweenerGroup[0].executionDelay);

            // Same shift prompt as before, this time waiting for gear 3.
            while (inputData[InputData.Gear] != 3)
            {
                if (Input.GetKeyDown(KeyCode.M))
                {
                    VehicleInputManager.IncreasetGear();
                }
                yield return 0;
            }
            // The sequence ends with time blending back to 1 and input left enabled.
            StartCoroutine(SetTimeScale(0.0005f, 1));
            dragRaceTurotialView.step2Group.PlayTweenGroupOut(dragRaceTurotialView.step2Group.group.uiTweenerGroup[0].executionDelay);
        }

        void M_VehicleSpecification_onGearChange(int gear)
        {

        }
    }
}
