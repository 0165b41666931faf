/*
 * Runs the offline free-roam session. Start spawns the selected car at a random spawn point and
 * wires it into the camera, input, friction, portal, sky and blackboard systems. A car that stays
 * on ultra-soft ground for four seconds brings up a help button, which requests a rewarded video;
 * depending on the ad result, the tow car is called or the player is offered a coin or key
 * payment. The class also switches cameras for the tent chest reward, moves the tent group to the
 * active portal, and attaches or removes a tow chain. Almost every method uses offlineCar, so
 * SpawnPlayer must run before them.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using VehiclePhysics;
using FenteRel.VPExtensions;
using FenteRel.CSD.Utility;
using Cinemachine;
using FenteRel.CSD.Portals;
using com.FenteRel.DOTweenExtension;
using FenteRel.CSD.UI;
using FenteRel.CSD.Data;
using UnityEngine.SceneManagement;
using FenteRel.ProCamera;
using FenteRel.ScriptableFramework.Variables;

namespace FenteRel.CSD
{
    public class OfflineModeGameManager : Manager
    {
        #region new members
        VehicleInputManager m_VehicleInputManager;

        /// <summary>
        /// Lazy lookup that fetches the manager on first use and caches it. Unity's overloaded bool
        /// test also triggers a new lookup if the cached manager was destroyed.
        /// </summary>
        public VehicleInputManager VehicleInput { get { if (!m_VehicleInputManager) m_VehicleInputManager = Manager.GetManager<VehicleInputManager>(); return m_VehicleInputManager; } set { m_VehicleInputManager = value; } }

        public Transform tentGroup;
        public List<Transform> tents;
        /// <summary>
        /// Guards AddChain and RemoveChain so that this manager holds at most one chain at a time.
        /// </summary>
        bool m_IsChainAttached;

        public bool IsChainAttached  { get { return m_IsChainAttached; } set { m_IsChainAttached = value; } }

        public GameObject chainPrefab;

        public GameObject linkedChain;


        #endregion
        public GameObject offlineCar; // car currently driving by player

        public ProCameraController cameraController;  /// camera attached to local car  ///

        public Transform[] spawnTargets; // possible spawn targets 

        public TireFriction tireFriction; /// default tire friction pass it to local car while spawining ///

        public VPVehicleController vehicleController; // referance to vp vehicle controller of local car

        public VPVehicleFriction vehicleFriction; // current vehicle friction 

        public Texture2D currentSplatTexture;

        #region Roof car
        public TowCarController towCarController;
        public UITweenOdin helpButton;
        #endregion

        public Blackboard proCamBlackboard;
        public GameObjectVariableRuntime gameplayCar;
        internal int camelCollected;

        public TargetFollow skyDome;

        public CinemachineVirtualCamera rewardChestCamera;

        /// <summary>
        /// Charges 100 coins when the balance allows and then calls the tow car. Otherwise it asks
        /// GetKeyCurrencyForInSufficientCoin(100) for a key price and opens a dialog whose confirm
        /// runs OnConfirmUseKeyForUnlockButton.
        /// </summary>
        void OnConfirmCallHelpCarByCoin()
        {
            if (Manager.DataManager.currencies.GetCurrency(CurrencyType.Coin) >= 100)
            {
                Manager.DataManager.currencies.AddCurrency(CurrencyType.Coin, -100);
                towCarController.ReuqestForHelp(offlineCar);
            }
            else
            {
                int keyValue = Manager.DataManager.currencies.GetKeyCurrencyForInSufficientCoin(100);
                Manager.GlobalUIManager.GetView<MessageView>().Show("INSUFFICIENT COIN USE KEY DETAIL", "INSUFFICIENT COIN", 0f, OnConfirmUseKeyForUnlockButton, null, DialogType.USEKEYCURRENCY, keyValue);
            }
        }

        /// <summary>
        /// Recomputes the key price instead of reusing the dialog's value. With enough keys, coins
        /// are set to zero, the keys are deducted and help is requested; without enough keys,
        /// nothing happens.
        /// </summary>
        public void OnConfirmUseKeyForUnlockButton()
        {
            int keyValue = Manager.DataManager.currencies.GetKeyCurrencyForInSufficientCoin(100);

            if (Manager.DataManager.currencies.GetCurrency(CurrencyType.Key) >= keyValue)
            {
                Manager.DataManager.currencies.SetCurrency(CurrencyType.Coin, 0);
                Manager.DataManager.currencies.AddCurrency(CurrencyType.Key, -keyValue);
                towCarController.ReuqestForHelp(offlineCar);
            }
        }

        
        public override void Awake()
        {
            base.Awake();
            // Physics time is set here, before Start spawns the car. The portal handler is removed
            // in OnDestroy, while the upgrade handler follows OnEnable and OnDisable.
            Manager.TimeManager.SetPhysicsTime(TimeSample.SLOW);
            PortalsManager.onPortalChanged += OnPortalChanged;
           
        }

        void Start()
        {
            SpawnPlayer();
        }

        void OnEnable()
        {
            CarConfigController.onApplyPerformanceUpgrade += CarConfigController_onApplyPerformanceUpgrade;
        }

        private void OnDisable()
        {
            CarConfigController.onApplyPerformanceUpgrade -= CarConfigController_onApplyPerformanceUpgrade;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            PortalsManager.onPortalChanged -= OnPortalChanged;
        }

        /// <summary>
        /// Keyboard shortcuts: H calls the tow car with no ad or cost, and J attaches a chain.
        /// </summary>
        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.H))
            {
                towCarController.ReuqestForHelp(offlineCar);
            }

            if (Input.GetKeyDown(KeyCode.J))
            {
                AddChain();
            }
        }

        /// <summary>
        /// Each of the three ad handlers ignores other purposes. On a Call_Help_Car match, a
        /// handler unsubscribes all three before acting, so a single help request is handled once.
        /// </summary>
        void AdManager_OnNoAdAvailable(string adPurpose)
        {
            if (adPurpose.Equals("Call_Help_Car"))
            {
                DeRegisterAdEvents();
                Manager.GlobalUIManager.GetView<MessageView>().Show("CALL HELP CAR BY 100 COINS", "WATCH AD FAILED", 0f, OnConfirmCallHelpCarByCoin, null, DialogType.CONFIRM, 0);
            }
        }

        void AdManager_OnAdShowSuccessfully(AdType adType, AdProvider adProvider, string adPurpose)
        {
            if (adPurpose.Equals("Call_Help_Car"))
            {
                DeRegisterAdEvents();
                towCarController.ReuqestForHelp(offlineCar);
            }
        }

        /// <summary>
        /// A failed display leads to the same 100-coin offer as having no ad available.
        /// </summary>
        void AdManager_OnFailedToShowAd(string adPurpose)
        {
            if (adPurpose.Equals("Call_Help_Car"))
            {
                DeRegisterAdEvents();
                Manager.GlobalUIManager.GetView<MessageView>().Show("CALL HELP CAR BY 100 COINS", "WATCH AD FAILED", 0f, OnConfirmCallHelpCarByCoin, null, DialogType.CONFIRM, 0);
            }
        }

        /// <summary>
        /// Removing a handler that is not subscribed has no effect, so this can run whichever event
        /// arrived first.
        /// </summary>
        void DeRegisterAdEvents()
        {
            AdManager.onFailedToShowAd -= AdManager_OnFailedToShowAd;
            AdManager.onAdShowSuccessfully -= AdManager_OnAdShowSuccessfully;
            AdManager.onNoAdAvailable -= AdManager_OnNoAdAvailable;
        }

        /// <summary>
        /// The order of steps matters. The controller gets its tire friction and is passed to the
        /// input manager before VPVehicleFriction is added and initialised, and CarStuckedObserver
        /// reads that friction component one second later. The prefab's VPStandardInput is
        /// destroyed, leaving the input manager initialised above to feed the controller.
        /// </summary>
        public void SpawnPlayer()
        {

            // Random.Range with int bounds excludes the upper bound, so any index from 0 to
            // Length-1 can be picked. An empty spawnTargets array throws when indexed.
            Transform selectedSpawnTarget = spawnTargets[Random.Range(0, spawnTargets.Length)];

            offlineCar = Instantiate(Manager.DataManager.carContainer.GetSelectedCar((int)Manager.DataManager.SelectedCarID, CarType.Local), selectedSpawnTarget.position, selectedSpawnTarget.rotation);
            
            if (PortalsManager.Instance)
            {
                PortalsManager.Instance.actor = offlineCar.transform;
            }
            
            cameraController.target = offlineCar.transform;

            vehicleController = offlineCar.GetComponent<VPVehicleController>();

            vehicleController.tireFriction = tireFriction;

            Manager.GetManager<VehicleInputManager>().InitVehicle(vehicleController);

            vehicleFriction = offlineCar.AddComponent<VPVehicleFriction>();

            vehicleFriction.frictionType = FrictionType.CustomSplatMap;

            vehicleFriction.enableGroundPenetration = true;

            vehicleFriction.currentSplatTexture = currentSplatTexture;

            vehicleFriction.Init();

            offlineCar.GetComponent<VPVisualFX>().AddWheelTrail();

            Destroy(offlineCar.GetComponent<VPStandardInput>());

            // Started by name. The coroutine starts a new copy of itself after each stuck episode.
            StartCoroutine("CarStuckedObserver");

            offlineCar.AddComponent<BlackboardWriter>().blackboard = proCamBlackboard;

            VPAeroWheele aeroWheele = offlineCar.GetComponentInChildren<VPAeroWheele>();

            if (aeroWheele)
            {
                aeroWheele.type = WheeleType.BackAndForward;
            }

            gameplayCar.Value = offlineCar;

            skyDome.target = offlineCar.transform;

            // SetConfig waits for the vehicle specification to finish initialising before it
            // applies its settings.
            StartCoroutine("SetConfig");
            AdjustFarCliping();
        }

        #region Roof Car
        /// <summary>
        /// Subscribes to all three AdManager events, then requests a video with the interstitial
        /// fallback turned off. Because the fallback is off, no confirmation dialog appears, and
        /// the outcome arrives as one of the three events.
        /// </summary>
        public void OnHelpButton()
        {
            // call help car 
            AdManager.onFailedToShowAd += AdManager_OnFailedToShowAd;
            AdManager.onAdShowSuccessfully += AdManager_OnAdShowSuccessfully;
            AdManager.onNoAdAvailable += AdManager_OnNoAdAvailable;
            Manager.AdManager.ShowVideo("Call_Help_Car", false);
        }
        #endregion

        #region Tents Chest things
        /// <summary>
        /// Replaces the in-game view with the chest view. It hands the camera from the ProCamera
        /// controller to Cinemachine by disabling the controller, enabling its CinemachineBrain and
        /// activating the reward camera. Vehicle input is then reset.
        /// </summary>
        public void OnChestRecoveredOnTent(Transform tent)
        {
            tent.GetComponent<ChestPointHelper>().PlaceAtThisTent();

            Manager.GetManager<GamePlayUI>().HideView<InGameView>();
            Manager.GetManager<GamePlayUI>().ShowView<DailyRewardChestView>();

            cameraController.enabled = false;
            cameraController.GetComponent<CinemachineBrain>().enabled = true;
            rewardChestCamera.gameObject.SetActive(true);

            VehicleInput.ResetInput(false);
        }

        /// <summary>
        /// Reverses the camera handoff from OnChestRecoveredOnTent and shows InGameView again.
        /// </summary>
        public void OnChestRewardComplete()
        {
            cameraController.enabled = true;
            cameraController.GetComponent<CinemachineBrain>().enabled = false;

            Manager.GetManager<GamePlayUI>().ShowView<InGameView>();
            rewardChestCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns inactive cameras. The exact type match means
        /// subclasses of these two camera types are skipped. Near clip is set to 0.25 and far clip
        /// is capped at 1700, so a far clip of 3000 becomes 1700 while 800 stays 800.
        /// </summary>
        void AdjustFarCliping()
        {
            CinemachineVirtualCameraBase[] allvcams = Resources.FindObjectsOfTypeAll(typeof(CinemachineVirtualCameraBase)) as CinemachineVirtualCameraBase[];
            foreach (CinemachineVirtualCameraBase cam in allvcams)
            {
                if (cam.GetType().Equals(typeof(CinemachineVirtualCamera))){
                    var cvcam = (CinemachineVirtualCamera)cam;
                    cvcam.m_Lens.NearClipPlane = 0.25f;
                    cvcam.m_Lens.FarClipPlane = Mathf.Clamp(cvcam.m_Lens.FarClipPlane, 0, 1700);

                }
                else if(cam.GetType().Equals(typeof(CinemachineFreeLook))){
                    var cfcam = (CinemachineFreeLook)cam;
                    cfcam.m_Lens.NearClipPlane = 0.25f;
                    cfcam.m_Lens.FarClipPlane = Mathf.Clamp(cfcam.m_Lens.FarClipPlane, 0, 1700);
                }
            }
        }

        /// <summary>
        /// TransformPoint(Vector3.zero) is the portal's world position, so the tent group moves
        /// onto the portal with the given id.
        /// </summary>
        void OnPortalChanged(int portalId)
        {
            Transform closesPortalTransform = PortalsManager.Instance.portals[portalId].transform;
            tentGroup.position = closesPortalTransform.TransformPoint(Vector3.zero);
        }
        #endregion

        /// <summary>
        /// Needs a direct child named HookPoint on the car. The chain is placed at the hook, and
        /// the HingeJoint on its first child is connected to the car's Rigidbody.
        /// </summary>
        public void AddChain()
        {
            if (!IsChainAttached)
            {
                Transform hookPoint = offlineCar.transform.Find("HookPoint").transform;
                Transform chain = Instantiate(chainPrefab).transform;
                linkedChain = chain.gameObject;
                chain.position = hookPoint.position;
                chain.rotation = hookPoint.rotation;
                HingeJoint joint = chain.GetChild(0).GetComponent<HingeJoint>();
                joint.connectedBody = offlineCar.GetComponent<Rigidbody>();
                IsChainAttached = true;
            }
        }

        /// <summary>
        /// Clears the flag and raises the draggable-break event even when the chain object no
        /// longer exists.
        /// </summary>
        public void RemoveChain()
        {
            if (IsChainAttached)
            {
                IsChainAttached = false;
                if (linkedChain)
                {
                    Destroy(linkedChain);
                }
                Draggable.RaiseOnDraggableItemBreak();
            }
        }

        /// <summary>
        /// Each cycle waits one second, then waits for ultra-soft ground, then allows up to four
        /// seconds to leave it. For example, a car that reaches that ground at t=10 and is still on
        /// it at t=14 brings the help button in. When the ground changes, the button tweens out,
        /// even if it never tweened in, and a new cycle starts.
        /// </summary>
        IEnumerator CarStuckedObserver()
        {
            yield return new WaitForSeconds(1f);
            while (vehicleFriction.GetCurrentGroudMaterial().groundType != GroundType.UltraSoft)
            {
                yield return 0;
            }

            float startTime = Time.time;

            while (vehicleFriction.GetCurrentGroudMaterial().groundType == GroundType.UltraSoft && (Time.time - startTime) < 4f)
            {
                yield return 0;
            }

            if(vehicleFriction.GetCurrentGroudMaterial().groundType == GroundType.UltraSoft)
            {
                helpButton.PlayTweenIn();
            }

            while (vehicleFriction.GetCurrentGroudMaterial().groundType == GroundType.UltraSoft)
            {
                yield return 0;
            }

            helpButton.PlayTweenOut();
            StartCoroutine("CarStuckedObserver");
        }

        /// <summary>
        /// Scans the tents for the one closest to the car. The tents list must contain at least one
        /// entry because tents[0] is read first, and a tie keeps the earlier tent because the
        /// comparison is strict.
        /// </summary>
        public Transform GetNearesetTent()
        {
            float minDistance = Vector3.Distance(tents[0].position, offlineCar.transform.position);
            Transform neareset = tents[0];
            for(int i = 1; i < tents.Count; i++)
            {
                float dist = Vector3.Distance(tents[i].position, offlineCar.transform.position);
                if(dist < minDistance)
                {
                    minDistance = dist;
                    neareset = tents[i];
                }
            }
            return neareset;
        }

        /// <summary>
        /// Polls once per frame until the specification reports it is initialised, then applies
        /// free-roam tire friction and a 0.025 limiter RPM cutoff.
        /// </summary>
        IEnumerator SetConfig()
        {
            VPVehicleSpecification vpSpec = offlineCar.GetComponent<VPVehicleSpecification>();

            while (!vpSpec.isInit)
            {
                yield return null;
            }

            vpSpec.SetFreeRoamTireFriction();
            vpSpec.LimiterRPMCutoff = 0.025f;
        }

        /// <summary>
        /// Upgrade events can arrive for any car, but only the car held in gameplayCar gets its
        /// turbocharger activated.
        /// </summary>
        void CarConfigController_onApplyPerformanceUpgrade(GameObject car)
        {
            if (gameplayCar.Value.Equals(car))
            {
                gameplayCar.Value.GetComponent<VPTurbocharger>().Active = true;
            }
        }
    }
}
