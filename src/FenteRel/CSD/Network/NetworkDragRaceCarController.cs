/*
 * Spawns and drives a drag-race car tied to a networked controller. For the local player,
 * Initialize places the car at this object's transform and loads a replay. InitializeNetworkCar
 * and InitializeAICar place it at the second spawn target and register it as the game manager's
 * opponent. InitializeCar is shared by all three paths: it instantiates the prefab, attaches a
 * PhotonCarSync observed by this PhotonView, freezes sideways movement and turning, turns off
 * automatic shifting, and starts two waiting coroutines. Start holds back until linkedCar exists.
 * Throttle, Break and the gear RPC write straight into the vehicle's input channel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using VehiclePhysics;
using FenteRel.CSD.Data;
using FenteRel.VPExtensions;
using FenteRel.CSD.AI;
using FenteRel.Upgrades;

namespace FenteRel.CSD.Network
{
    public class NetworkDragRaceCarController : NetworkCarController
    {
        /// <summary>
        /// Looked up through Manager on every access; unlike DragRaceGameManager below, it is not
        /// cached.
        /// </summary>
        public FenteRel.VPExtensions.VehicleInputManager VehicleInput
        {
            get
            {
                return Manager.GetManager<FenteRel.VPExtensions.VehicleInputManager>();
            }
        }
        /// <summary>
        /// Cached on the first access to the static property and then shared by every instance of
        /// this class.
        /// </summary>
        private static DragRaceGameManager m_DragRaceGameManager;
        #region Manager Getter/Setter
        public static DragRaceGameManager DragRaceGameManager
        {
            get
            {
                if (m_DragRaceGameManager == null)
                {
                    m_DragRaceGameManager = Manager.GetManager<DragRaceGameManager>();
                }
                return m_DragRaceGameManager;
            }
        }
        #endregion

        /// <summary>
        /// vehicle and vpController are assigned in InitializeCar; vpSpecification is assigned when
        /// SetVehicleSpecificationConfig starts.
        /// </summary>
        public VehicleBase vehicle;
        public VPVehicleController vpController;
        public VPVehicleSpecification vpSpecification;
        /// <summary>
        /// Becomes true only once WaitForPerformanceUpgrade sees the car's CarConfigController
        /// report its performance upgrades applied.
        /// </summary>
        public bool isAllPerformancesApplied;

        /// <summary>
        /// Set by InitializeAICar before InitializeCar creates the car, so WaifForGenerateLinkedCar
        /// is sure to take the AI branch.
        /// </summary>
        public bool isAICar;
        /// <summary>
        /// Kept so GenerateAICarData can look up the car config by this id.
        /// </summary>
        public int carID;

        /// <summary>
        /// Added to the linked car for the local car and for AI cars, but not for cars from
        /// InitializeNetworkCar.
        /// </summary>
        public VPReplayCustom vpReplay;


        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            // Base start-up is deferred to a coroutine because linkedCar is only created by one of
            // the initialize methods, which may run after Start.
            StartCoroutine(WaifForGenerateLinkedCar());
        }

        /// <summary>
        /// Polls once per frame until linkedCar is set. Human-controlled cars then run the base
        /// Start; AI cars get a randomly generated configuration instead.
        /// </summary>
        IEnumerator WaifForGenerateLinkedCar()
        {
            while (linkedCar == null)
            {
                yield return 0;
            }
            if (!isAICar)
            {
                base.Start();
            }
            else
            {
                GenerateAICarData();
            }
        }

        /// <summary>
        /// The base OnDestroy is not called and the linked car is not destroyed. Network sync is
        /// removed from it, full brake is written to its input, and rigidbody drag is set to 0.75
        /// so it slows on its own.
        /// </summary>
        public override void OnDestroy()
        {
            if (linkedCar)
            {
                Destroy(linkedCar.GetComponent<PhotonCarSync>());
                var vpv = linkedCar.GetComponent<VehicleBase>();
                var defaultBrake = vpv.data.Get(Channel.Input);
                defaultBrake[InputData.RawThrottle] = 0;
                defaultBrake[InputData.RawVerticalAxis] = 1;
                defaultBrake[InputData.Brake] = 1;
                vpv.cachedRigidbody.drag = 0.75f;
            }
        }

        #region Initialize
        public override void Initialize(Manager manager)
        {
            base.Initialize(manager);
            // Throws InvalidCastException if the manager passed in is not a DragRaceGameManager.
            var dragRaceGM = (DragRaceGameManager)manager;
            InitializeCar(transform.position, transform.rotation);
            CutSceneCameraController.Instance.SetCameraTarget(linkedCar.transform, linkedCar.transform);

            // The input manager is bound to the new car with every external input zeroed and input
            // disabled, so the car gets no player input until something re-enables it.
            VehicleInput.InitVehicle(linkedCar.GetComponent<VPVehicleController>());
            VehicleInput.externalSteer = 0;
            VehicleInput.externalClutch = 0;
            VehicleInput.externalThrottle = 0;
            VehicleInput.externalBrake = 0;
            VehicleInput.externalHandbrake = 0;
            VehicleInput.DisableInput();
            vpReplay = linkedCar.AddComponent<VPReplayCustom>();
            vpReplay.LoadReplayFromAsset(dragRaceGM.testDriveReplayAsset);
        }

        public override void InitializeNetworkCar(int carID)
        {
            base.InitializeNetworkCar(carID);
            // Opponents always use spawnTargets[1], so that array needs at least two entries; the
            // local car uses this object's own transform.
            InitializeCar(DragRaceGameManager.spawnTargets[1].position, DragRaceGameManager.spawnTargets[1].rotation);
            DragRaceGameManager.opponentCarController = this;
        }

        public void InitializeAICar(int carID)
        {
            // Runs the same base network setup as a remote car, but marks itself as AI and loads
            // the test-drive replay like the local car.
            base.InitializeNetworkCar(carID);
            isAICar = true;
            this.carID = carID;
            InitializeCar(DragRaceGameManager.spawnTargets[1].position, DragRaceGameManager.spawnTargets[1].rotation);
            DragRaceGameManager.opponentCarController = this;
            vpReplay = linkedCar.AddComponent<VPReplayCustom>();
            vpReplay.LoadReplayFromAsset(DragRaceGameManager.testDriveReplayAsset);
        }

        private void InitializeCar(Vector3 pos, Quaternion rot)
        {
            linkedCar = Instantiate(carPrefabLink, pos, rot);
            linkedCar.AddComponent<PhotonCarSync>();
            // Removes the prefab's VPVehicleDragHelper component.
            Destroy(linkedCar.GetComponent<VPVehicleDragHelper>());
            // Freezing X position and Y and Z rotation leaves the car free to move along Y and Z
            // and to pitch about X only. PhotonCarSync's drag-race mode likewise keeps the local X
            // coordinate.
            linkedCar.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;

            // Adding the sync component to this controller's observed list makes Photon serialize
            // it through this view. It is then pointed at the same view and switched to drag-race
            // mode.
            PhotonView.ObservedComponents.Add(linkedCar.GetComponent<PhotonCarSync>());
            linkedCar.GetComponent<PhotonCarSync>().PhotonView = PhotonView;
            linkedCar.GetComponent<PhotonCarSync>().isDragRaceSynch = true;
            vehicle = linkedCar.GetComponent<VehicleBase>();
            vpController = linkedCar.GetComponent<VPVehicleController>();
            // With auto shift off, gears only change through Throttle (gear 1), OnChangeGear or
            // whatever else writes the Gear input.
            vpController.gearbox.autoShift = false;

            // Without the standard input component, only values written into the input channel
            // drive the car, whether by this class, VehicleInputManager or PhotonCarSync.
            Destroy(linkedCar.GetComponent<VPStandardInput>());

            var friction = linkedCar.AddComponent<VPVehicleFriction>();
            friction.frictionType = FrictionType.VPPDefault;
            friction.Init();

            // Both coroutines are started by name and run side by side. The strings must match the
            // method names exactly, or nothing starts.
            StartCoroutine("WaitForPerformanceUpgrade");
            StartCoroutine("SetVehicleSpecificationConfig");
        }
        /// <summary>
        /// Builds a random opponent. It picks an engine index and a body index, then a random part
        /// for every visual-upgrade slot of that body. With int arguments Random.Range excludes its
        /// maximum, so 3 engines give an index from 0 to 2.
        /// </summary>
        private void GenerateAICarData()
        {
            // Both the config and its data are instantiated copies, so the random choices below
            // change only these copies and not the shared assets.
            var carConfig = Instantiate(DataManager.carContainer.GetCarConfig(carID));
            CarConfigData configData = Instantiate(carConfig.carConfigData.GetConfig(true));

            configData.linkedCarId = -1;
            int engineIndex = Random.Range(0, carConfig.engine.Count);
            configData.installedEngineIndex = engineIndex;

            int partsCount = carConfig.bodyUpgrade.parts.Length;

            int bodyIndex = Random.Range(0, partsCount);
            configData.installedBodyIndex = bodyIndex;

            // Unlike engine, body and parts, the body colour is not random; it comes from the game
            // manager's AI config.
            configData.bodyColor = Manager.GameManager.dragRaceAiConfig.selectedBodyColor;

            var visualUpgrades = ((VehicleBodyUpgrade)carConfig.bodyUpgrade.parts[bodyIndex]).visualUpgrades;

            foreach (var key in visualUpgrades.Keys)
            {
                var visualUpgrade = visualUpgrades[key];
                int partIndex = Random.Range(0, visualUpgrade.parts.Length);
                // Indexes the config data by bodyIndex, so it must already hold a visual-upgrade
                // entry for every body index that can be picked.
                configData.visualUpgrades[bodyIndex][key] = partIndex;
            }

            LinkedCarConfigController.InitializeOpponentCar(carConfig, configData);
        }

        /// <summary>
        /// Polls each frame until the car's performance upgrades are applied, then enables its
        /// turbocharger. The car must have a VPTurbocharger component.
        /// </summary>
        IEnumerator WaitForPerformanceUpgrade()
        {
            CarConfigController carConfigController = linkedCar.GetComponent<CarConfigController>();
            while (!carConfigController.isPerformanceUpgraded)
            {
                yield return 0;
            }
            linkedCar.GetComponent<VPTurbocharger>().Active = true;
            isAllPerformancesApplied = true;
        }

        /// <summary>
        /// Waits for the specification to report isInit before setting engine inertia to 0.4 and
        /// applying test-drive tire friction.
        /// </summary>
        IEnumerator SetVehicleSpecificationConfig()
        {
            vpSpecification = linkedCar.GetComponent<VPVehicleSpecification>();
            while (!vpSpecification.isInit)
            {
                yield return 0;
            }
            vpSpecification.EngineInertia = 0.4f;
            vpSpecification.SetTestDriveTireFriction();
        }

        #endregion

        /// <summary>
        /// Writes a raw throttle of 10000, releases the raw brake and forces first gear.
        /// </summary>
        public void Throttle()
        {
            var input = vehicle.data.Get(Channel.Input);
            input[InputData.RawThrottle] = 10000;
            input[InputData.RawBrake] = 0;
            input[InputData.Gear] = 1;
        }

        /// <summary>
        /// Clears throttle and raw brake and writes 10000 to the processed Brake value rather than
        /// the raw one.
        /// </summary>
        public void Break()
        {
            var input = vehicle.data.Get(Channel.Input);
            input[InputData.RawThrottle] = 0;
            input[InputData.RawBrake] = 0;
            input[InputData.Brake] = 10000;
        }

        public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            base.OnPhotonSerializeView(stream, info);
        }

        /// <summary>
        /// Sends the sender's network time and the shift direction to every other client only; the
        /// local car's gear is not changed here.
        /// </summary>
        public void ChangeGearRPC(bool isIncrease)
        {
            photonView.RPC("OnChangeGear", PhotonTargets.Others, PhotonNetwork.time, isIncrease);
        }

        /// <summary>
        /// Runs on receiving clients. Shift time is 1 second minus the time since sending, clamped
        /// to 0..1: an RPC sent 0.25 s ago gives 0.75, and one older than 1 s gives 0. The gear
        /// moves by one and stays within -1..5.
        /// </summary>
        [PunRPC]
        public void OnChangeGear(double photonTime, bool isIncrease)
        {
            vpController.gearbox.manualShiftTime = Mathf.Clamp(1 - ((float)(PhotonNetwork.time - photonTime)), 0, 1);
            var input = vehicle.data.Get(Channel.Input);
            if (isIncrease)
            {
                input[InputData.Gear] = Mathf.Clamp(input[InputData.Gear] + 1, -1, 5);
            }
            else
            {
                input[InputData.Gear] = Mathf.Clamp(input[InputData.Gear] - 1, -1, 5);
            }
            Debug.Log("Gear : " + input[InputData.Gear] + " : " + input[InputData.RawThrottle] + " : Time = " + vpController.gearbox.manualShiftTime);
        }

        void VpSpecification_onGearChange(int gear)
        {

        }
    }
}
