/*
 * Runs a single-player test drive along a straight strip. SpawnPlayer places the selected car at a
 * random spawn point, freezes its X motion and its Y and Z rotation, wires cameras and input, and
 * starts two coroutines. Once the performance upgrade is in, a recorded replay plays on the car
 * while a stripped clone supplies its height and rotation. When the replay goes idle, the clone is
 * removed and cut-scene cameras lead to either an automatic start or, with a tutorial manager
 * present, a throttle-gated countdown. OnGamePlayCounterFinish then hands control to the player
 * and starts the timer, and trigger callbacks record times and speeds.
 */
using System.Collections;
using FenteRel.CSD.UI;
using FenteRel.CSD.Utility;
using FenteRel.ProCamera;
using FenteRel.ScriptableFramework;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.Utility;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.Playables;
using VehiclePhysics;
using Cinemachine;

namespace FenteRel.CSD
{
    public class TestDriveModeGameManager : Manager
    {
        //<===================New Tutorial UI==================== >
        private DragRaceTutorialManager m_DragRaceTutorialManager;
        /// <summary>
        /// When no tutorial manager is found, each access looks it up again. The code below treats
        /// its absence as the non-tutorial path.
        /// </summary>
        public DragRaceTutorialManager DragRaceTutorialManager
        {
            get
            {
                if (!m_DragRaceTutorialManager)
                {
                    m_DragRaceTutorialManager = Manager.GetManager<DragRaceTutorialManager>();
                }
                return m_DragRaceTutorialManager;
            }
            set
            {
                m_DragRaceTutorialManager = value;
            }
        }

        //<=======================VehicleInputManger======================>
        private VehicleInputManager m_VehicleInputManager;
        public VehicleInputManager VehicleInputManager
        {
            get
            {
                if (!m_VehicleInputManager)
                {
                    m_VehicleInputManager = Manager.GetManager<VehicleInputManager>();
                }
                return m_VehicleInputManager;
            }
            set
            {
                m_VehicleInputManager = value;
            }
        }

        //<============World Refrence =============>
        public GameObject offlineCar;
        public ProCameraController proCameraController;
        public CinemachineBrain cinemachineBrain;
        public Transform[] spawnTargets;
        public Transform dummyCarTarget;
        public GameObjectVariableRuntime gameplayCar;
        public CinemachineVirtualCamera staticCamera;
        public CinemachineVirtualCamera[] startCutSceneCamera;
        public CinemachineVirtualCamera mainDollyCamera;
        public CinemachineVirtualCamera finishCamera;
        public CameraSet testDriveCameraSet;
        public VPReplayAsset testDriveReplayAsset;
        public Timer testDriveTimer;
        public Blackboard proCamBlackboard;
        public PlayableDirector counterTimeLine;

        internal float currentQuaterSpeed = 0f;
        internal float currentHalfSpeed = 0f;
        internal float currentQuaterTime = 0f;
        internal float currentHalfTime = 0f;
        internal float currentCompleteTime = 0f;
        /// <summary>
        /// For these two values, zero or less means not yet reached. Update keeps the smallest
        /// timer reading seen while the speed condition holds.
        /// </summary>
        internal float currentTo100Time = 0f;
        internal float currentHighSpeedTime = 0f;

        private bool m_Started = false;

        //<==============Car Reference===============>

        [SerializeField]
        private float m_Blend = 0f;
        private Rigidbody m_Rigidbody;
        private VPVehicleSpecification m_VehicleSpecification;
        private SideTrackDollyDragRace dollyCamera;
        private VPReplayCustom carInReplay;
        public GameObject dummyCar;

        public override void Awake()
        {
            base.Awake();
        }

        // Use this for initialization
        void Start()
        {
            SpawnPlayer();
            // m_VehicleSpecification is already set here because StartCoroutine runs
            // SetVehicleSpecificationConfig synchronously up to its first yield, and the
            // assignment comes before that yield.
            m_VehicleSpecification.onGearChange += M_VehicleSpecification_onGearChange;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            m_VehicleSpecification.onGearChange -= M_VehicleSpecification_onGearChange;
        }

        // Update is called once per frame
        void Update()
        {
            if (m_VehicleSpecification && m_VehicleSpecification.SpeedKPH >= 100)
            {
                // Example: the car first hits 100 km/h at timer 6.2, so the value becomes 6.2.
                // Later readings of 6.3 and 6.4 are larger, so it stays 6.2 even while the car
                // keeps going faster.
                if (currentTo100Time <= 0 || currentTo100Time > testDriveTimer.GetCurrentTime())
                {
                    currentTo100Time = testDriveTimer.GetCurrentTime();
                }
            }

            if (m_VehicleSpecification && m_VehicleSpecification.SpeedKPH >= m_VehicleSpecification.MaxSpeed)
            {
                if (currentHighSpeedTime <= 0 || currentHighSpeedTime > testDriveTimer.GetCurrentTime())
                {
                    currentHighSpeedTime = testDriveTimer.GetCurrentTime();
                }
            }
        }

        public void SpawnPlayer()
        {
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Length-1 can be picked. An empty spawnTargets array throws here.
            var spawmPoint = spawnTargets[Random.Range(0, spawnTargets.Length)];
            // A car already assigned in the scene is reused and only moved. Otherwise the selected
            // local car is instantiated at the spawn point.
            if (!offlineCar)
            {
                offlineCar = Instantiate(DataManager.carContainer.GetSelectedCar((int)DataManager.SelectedCarID, CarType.Local), spawmPoint.position, spawmPoint.rotation);
            }
            else
            {
                offlineCar.transform.position = spawmPoint.position;
            }
            offlineCar.transform.rotation = spawmPoint.rotation;
            // Freezing X position and Y and Z rotation leaves the car free to move only in the Y-Z
            // plane and to pitch around X.
            offlineCar.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            offlineCar.GetComponent<CarConfigController>().carType = CarType.Local;
            // Standard input is turned off, and the car is driven through VehicleInputManager,
            // which is initialised below.
            offlineCar.GetComponent<VPStandardInput>().enabled = false;
            //--- Always disabled while in race mode. Enable for other Drift Modes
            offlineCar.GetComponent<VPVehicleDragHelper>().enabled = false;
            //---
            m_Rigidbody = offlineCar.GetComponent<Rigidbody>();
            staticCamera.LookAt = offlineCar.transform;
            VPVehicleFriction friction = offlineCar.AddComponent<VPVehicleFriction>();
            friction.frictionType = FrictionType.VPPDefault;
            friction.Init();
            mainDollyCamera.LookAt = offlineCar.transform;
            mainDollyCamera.Follow = offlineCar.transform;
            // gameplayCar.Value must be set before WaitForPerformanceUpgrade starts, because that
            // coroutine reads it immediately.
            gameplayCar.Value = offlineCar;
            offlineCar.GetComponent<CameraTargetSetup>().cameraSet = testDriveCameraSet;
            proCameraController.target = offlineCar.transform;
            VehicleInputManager.InitVehicle(offlineCar.GetComponent<VPVehicleController>());
            VehicleInputManager.throttleAndBrakeMode = VehicleInputManager.ThrottleAndBrakeMode.ThrottleAndBrake;

            InitializeCutSceneCameras();
            offlineCar.AddComponent<BlackboardWriter>().blackboard = proCamBlackboard;
            VehicleInputManager.IsAutoShiftGear = true;
            // Both coroutines are started by name. The first part of each runs right away, before
            // SpawnPlayer returns.
            StartCoroutine("WaitForPerformanceUpgrade");
            StartCoroutine("SetVehicleSpecificationConfig");
        }

        private void InitializeCutSceneCameras()
        {
            // The start sequence uses indices 0 to 3 of startCutSceneCamera, so the array needs at
            // least four entries for the tutorial path.
            for (int i = 0; i < startCutSceneCamera.Length; i++)
            {
                startCutSceneCamera[i].Follow = offlineCar.transform;
                startCutSceneCamera[i].LookAt = offlineCar.transform;
            }
        }

        private void StartTestDrive()
        {
            m_Started = true;
            startCutSceneCamera[0].gameObject.SetActive(false);
            startCutSceneCamera[1].gameObject.SetActive(true);

            StartCoroutine(ReadyForStart());
        }

        IEnumerator WaitForPerformanceUpgrade()
        {
            var configController = gameplayCar.Value.GetComponent<CarConfigController>();
            while (!configController.isPerformanceUpgraded)
            {
                yield return 0;
            }

            Manager.GetManager<TestDriveModeUI>().HideLoadingView();
            gameplayCar.Value.GetComponent<VPTurbocharger>().Active = true;

            // The replay component is added only after the performance upgrade, and both the
            // replay and the dummy car are set up from this point.
            carInReplay = offlineCar.AddComponent<VPReplayCustom>();
            StartCoroutine(WaitAndLoadVPReplay());
            StartCoroutine("InitializeDummyCar");
        }

        IEnumerator SetVehicleSpecificationConfig()
        {
            m_VehicleSpecification = offlineCar.GetComponent<VPVehicleSpecification>();
            while (!m_VehicleSpecification.isInit)
            {
                yield return 0;
            }
            m_VehicleSpecification.AutoShiftUpInterval = 0;
            m_VehicleSpecification.AutoShiftDownInterval = 0;
            m_VehicleSpecification.AutoShiftDownRPM = 0;

            m_VehicleSpecification.SetTestDriveTireFriction();
        }

        IEnumerator InitializeDummyCar()
        {
            // The clone is made at the end of the frame, after this frame's updates on offlineCar
            // have run.
            yield return new WaitForEndOfFrame();
            // Instantiate copies the active state, so deactivating the source first makes the
            // clone start inactive. The source is reactivated straight after.
            offlineCar.SetActive(false);
            dummyCar = Instantiate(offlineCar, dummyCarTarget.position, dummyCarTarget.rotation);
            offlineCar.SetActive(true);

            var audio = offlineCar.GetComponentInChildren<VPEngineAudioFmod>();
            audio.StartEngine();

            var tireAudio = offlineCar.GetComponentInChildren<VPTireAudioFmod>();
            tireAudio.PlaySound();

            Destroy(dummyCar.GetComponent<CarConfigController>());

            // Every MonoBehaviour except VPVehicleController is stripped from the clone, so it
            // keeps only the vehicle controller's behaviour.
            var extraMonoBehaviour = dummyCar.GetComponents<MonoBehaviour>();
            foreach (var item in extraMonoBehaviour)
            {
                if (!(item is VPVehicleController))
                {
                    Destroy(item);
                }
            }

            // Destroy takes effect at the end of the frame, so the clone is activated only after
            // the stripped components are gone.
            yield return new WaitForEndOfFrame();
            dummyCar.SetActive(true);

            // This loop never exits on its own. WaitIdleReplayAndStart ends it with StopCoroutine
            // by name, which works only because the coroutine was started with the string
            // overload.
            while (true)
            {
                carInReplay.customY = dummyCar.transform.position.y;
                carInReplay.customRotation = dummyCar.transform.rotation;
                yield return 0;
            }
        }

        IEnumerator WaitAndLoadVPReplay()
        {
            // Waiting one frame means the newly added VPReplayCustom has had its Start before the
            // replay is loaded.
            yield return 0;
            carInReplay.LoadReplayFromAsset(testDriveReplayAsset);
            carInReplay.Play(VPReplayCustom.PlayMode.FromBegin);
            StartCoroutine(WaitIdleReplayAndStart(carInReplay));
        }

        IEnumerator WaitIdleReplayAndStart(VPReplayCustom replay)
        {
            // Polls each frame until the replay reports Idle, then removes the clone, waits one
            // second and hands input to the player.
            while (replay.state != VPReplayCustom.State.Idle)
            {
                yield return 0;
            }

            StopCoroutine("InitializeDummyCar");
            Destroy(dummyCar);
            yield return new WaitForSeconds(1f);
            VehicleInputManager.EnableInput();
            StartTestDrive();
        }

        IEnumerator WaitForStartTestDrive()
        {
            while (m_VehicleSpecification.RPM <= 0.1f)
            {
                yield return 0;
            }

            StartTestDrive();
        }

        IEnumerator ReadyForStart()
        {
            // Requires at least three cut-scene cameras; this switches to the third one and holds
            // it for two seconds before the UI changes.
            startCutSceneCamera[0].gameObject.SetActive(false);
            startCutSceneCamera[1].gameObject.SetActive(false);
            startCutSceneCamera[2].gameObject.SetActive(true);
            yield return new WaitForSeconds(2f);

            Manager.GetManager<TestDriveModeUI>().GetView<InGameView>().speedoMeter.SetShiftMark(0);
            Manager.GetManager<TestDriveModeUI>().GetView<VehicleInputView>().Show(false);
            Manager.GetManager<TestDriveModeUI>().GetView<InGameView>().Show(false);


            StartCoroutine(WaitForCarStable());
        }

        IEnumerator WaitForCarStable()
        {
            // Without a tutorial manager, the start happens by itself. With one, the player's
            // throttle and a timeline drive the start.
            if (!DragRaceTutorialManager)
            {
                yield return new WaitForSeconds(1f);
                // Example: at 3000 RPM with IdleRPM 800, the loop yields frames until RPM drops to
                // 800 or below, then starts the run.
                while (m_VehicleSpecification.RPM > m_VehicleSpecification.IdleRPM)
                {
                    yield return 0;
                }
                OnGamePlayCounterFinish();
                Manager.GetManager<TestDriveAudioManager>().PlayRaceMusic();
                startCutSceneCamera[2].gameObject.SetActive(false);
                yield return 0;
            }
            else
            {
                #region DragRace Tutorial Logic
                if (DragRaceTutorialManager)
                {
                    DragRaceTutorialManager.OnReadyForThrottle();
                }
                Manager.GetManager<TestDriveAudioManager>().PlayRaceMusic();
                // Started by name so that OnGamePlayCounterFinish can stop it again with the
                // string overload.
                StartCoroutine("SetExternalThrotleInput");
                // Blocks until the player applies throttle, then switches to the fourth camera and
                // plays the countdown timeline a second later.
                while (VehicleInputManager.Throttle <= 0)
                {
                    Debug.Log("Waithing For Throttle");
                    yield return 0;
                }

                if (DragRaceTutorialManager)
                {
                    DragRaceTutorialManager.OnThrolleInput();
                }
                startCutSceneCamera[2].gameObject.SetActive(false);
                startCutSceneCamera[3].gameObject.SetActive(true);
                yield return new WaitForSeconds(1f);
                counterTimeLine.Play();
                #endregion
            }
        }

        IEnumerator SetExternalThrotleInput()
        {
            while (true)
            {
                Debug.Log("Accecing Throllee");
                // Each frame, the player's throttle and brake input is copied into
                // externalThrottle until the coroutine is stopped.
                VehicleInputManager.externalThrottle = VehicleInputManager.GetThrottleAndBrakeInput();
                yield return 0;
            }
        }

        IEnumerator StartCounter()
        {
            Manager.GetManager<TestDriveModeUI>().ShowView<GamePlayCounterView>();
            yield return new WaitForSeconds(1f);
            Debug.Log("1");
            Manager.GetManager<TestDriveAudioManager>().PlayCountdownAudio();
            yield return new WaitForSeconds(1.25f);
            Debug.Log("2");
            yield return new WaitForSeconds(1.25f);
            Debug.Log("3");
            yield return new WaitForSeconds(1.25f);
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// For two seconds, throttle is halved whenever RPM is at or above MaxTorqueInRpm and is
        /// full otherwise; after that it stays full. Example: with MaxTorqueInRpm at 4500, 5000 RPM
        /// gives 0.5 and 4000 RPM gives 1. The field is used directly, so the VehicleInputManager
        /// property must already have filled it.
        /// </summary>
        IEnumerator SetSmoothThrottle()
        {
            float startTime = Time.time;

            while (Time.time - startTime <= 2f)
            {
                yield return 0;
                if (m_VehicleSpecification.RPM >= m_VehicleSpecification.MaxTorqueInRpm)
                {
                    m_VehicleInputManager.externalThrottle = 0.5f;
                }
                else
                {
                    m_VehicleInputManager.externalThrottle = 1f;
                }
            }

            m_VehicleInputManager.externalThrottle = 1f;
        }

        public void OnGamePlayCounterFinish()
        {
            proCameraController.enabled = true;
            mainDollyCamera.gameObject.SetActive(true);
            // The throttle-copying coroutine is stopped first, because it and SetSmoothThrottle
            // would otherwise both write externalThrottle every frame.
            StopCoroutine("SetExternalThrotleInput");
            VehicleInputManager.EnableInput();
            VehicleInputManager.externalClutch = 0;
            VehicleInputManager.externalHandbrake = 0;

            StartCoroutine(SetSmoothThrottle());
            if (DragRaceTutorialManager)
            {
                DragRaceTutorialManager.OnGameStartCounterFinish();
            }
            // The timer starts here, so every recorded time counts from this point.
            testDriveTimer.StartTimer();
        }

        public void OnCarTrigger(Collider collider)
        {
            staticCamera.gameObject.SetActive(false);
            startCutSceneCamera[0].gameObject.SetActive(true);
        }

        public void OnCarTriggerAtStartLine(Collider collider)
        {
            startCutSceneCamera[0].gameObject.SetActive(false);
            startCutSceneCamera[1].gameObject.SetActive(true);
        }

        public void OnCarTriggerAtFinishLine(Collider collider)
        {
            Manager.GetManager<TestDriveAudioManager>().StopRaceMusic();
            Manager.GetManager<TestDriveAudioManager>().PlayRaceOverMusic(0.5f);
            finishCamera.LookAt = offlineCar.transform;
            finishCamera.Follow = offlineCar.transform;
            mainDollyCamera.gameObject.SetActive(false);
            finishCamera.gameObject.SetActive(true);

            // The raised handbrake torque, full external handbrake, zero throttle and extra drag
            // together stop the car after the line.
            m_VehicleSpecification.HandbrakeTorque = 50000f;

            VehicleInputManager.externalHandbrake = 1f;
            VehicleInputManager.externalThrottle = 0f;
            m_Rigidbody.drag = 0.75f;
            // The finish time is read before the timer is stopped.
            currentCompleteTime = testDriveTimer.GetCurrentTime();

            testDriveTimer.StopTimer();
            Manager.GetManager<TestDriveModeUI>().HideView<VehicleInputView>();
            Manager.GetManager<TestDriveModeUI>().HideView<InGameView>();
            Manager.GetManager<TestDriveModeUI>().ShowView<TestDriveModeStatsView>();

            if (DragRaceTutorialManager)
            {
                DragRaceTutorialManager.inGameView.Hide(false);
                Manager.GetManager<TestDriveModeUI>().HideView<DragRaceTurotialView>();
                DataManager.IsTutorialPlayed = true;
            }
        }

        void M_VehicleSpecification_onGearChange(int gear)
        {
            // Gear changes at 10 km/h or below and shifts into gear 0 are ignored.
            if (m_VehicleSpecification.SpeedKPH > 10 && gear != 0)
            {
                // Returns while the pro camera controller is disabled, so no camera or audio
                // reaction happens then.
                if (!proCameraController.enabled)
                {
                    return;
                }

                // The camera mode is cast once and cached, so a later mode change is not picked
                // up. The call below needs the first mode to be a SideTrackDollyDragRace.
                if (dollyCamera == null)
                {
                    dollyCamera = proCameraController.CurrentCameraMode as SideTrackDollyDragRace;
                }
                dollyCamera.OnGearChange(gear);


                Manager.GetManager<TestDriveAudioManager>().PlayPerfectShift();
            }
        }

        public void OnCarTriggerAtQuarterLine(Collider collider)
        {
            // Stores the timer reading and speed at the quarter mark; the half-line callback below
            // does the same for the half mark.
            currentQuaterTime = testDriveTimer.GetCurrentTime();
            currentQuaterSpeed = m_VehicleSpecification.SpeedKPH;
        }

        public void OnCarTriggerAtHalfLine(Collider collider)
        {
            currentHalfTime = testDriveTimer.GetCurrentTime();
            currentHalfSpeed = m_VehicleSpecification.SpeedKPH;
        }
    }
}
