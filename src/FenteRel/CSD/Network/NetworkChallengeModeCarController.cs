/*
 * This is the challenge-mode variant of the networked car. The owner's Initialize and the remote
 * InitializeNetworkCar both build the car through InitializeCar. InitializeCar spawns the prefab
 * at this object's pose, adds a PhotonCarSync to the view's observed components, registers the car
 * with the challenge manager by owner ID, and sets up friction, drag and gearing. Only the owner's
 * car gets the finish-trigger handler and camera target, while remote cars get a name label
 * instead. On destroy the car stays in the scene, loses its sync component and is braked to a
 * halt.
 */
using System.Collections;
using FenteRel.CSD.Data;
using FenteRel.VPExtensions;
using VehiclePhysics;
using UnityEngine;

namespace FenteRel.CSD.Network
{
    public class NetworkChallengeModeCarController : NetworkCarController
    {
        /// <summary>
        /// Fetched from the manager on every access rather than cached.
        /// </summary>
        public VehicleInputManager VehicleInput
        {
            get
            {
                return Manager.GetManager<VehicleInputManager>();
            }
        }

        private static ChallengeModeGameManager m_ChallengeModeGameManager;
        public static ChallengeModeGameManager ChallengeModeGameManager
        {
            get
            {
                if (m_ChallengeModeGameManager == null)
                {
                    m_ChallengeModeGameManager = Manager.GetManager<ChallengeModeGameManager>();
                }
                return m_ChallengeModeGameManager;
            }

        }

        public override void Awake()
        {
            base.Awake();
        }
        // Use this for initialization
        public override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// Does not call the base OnDestroy, so linkedCar is kept rather than destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            if (OnlinePlayerNamesManager)
            {
                OnlinePlayerNamesManager.RemovePlayer(ownerID);
            }


            if (linkedCar)
            {
                // The sync component is removed before the car is braked, which detaches the car
                // from this view.
                Destroy(linkedCar.GetComponent<PhotonCarSync>());
                VehiclePhysics.VehicleBase vehicle = linkedCar.GetComponent<VehiclePhysics.VehicleBase>();
                int[] brake = vehicle.data.Get(Channel.Input);
                // Writes straight into the vehicle's input channel to set the brake inputs.
                brake[InputData.Throttle] = 0;
                brake[InputData.Brake] = 1;
                brake[InputData.Handbrake] = 1;
                // The extra drag, together with zero throttle and full brake and handbrake, brings
                // the car to rest.
                vehicle.cachedRigidbody.drag = 0.75f;
            }
        }

        public override void Initialize(Manager manager)
        {
            base.Initialize(manager);
            InitializeCar(transform.position, transform.rotation);

            //Set Camera Target
            ChallengeModeGameManager challengeModeGameManager = (ChallengeModeGameManager)manager;
            challengeModeGameManager.cameraController.target = linkedCar.transform;
            // Only the owner's car gets ChallengeModeCar, so only that car reports reaching the
            // finish trigger.
            linkedCar.AddComponent<ChallengeModeCar>();
            linkedCar.GetComponent<VPVisualFX>().AddWheelTrail();
        }

        public override void InitializeNetworkCar(int carID)
        {
            base.InitializeNetworkCar(carID);
            InitializeCar(transform.position, transform.rotation);
            linkedCar.GetComponent<VPVisualFX>().AddWheelTrail();

            // The label is keyed by owner ID, and OnDestroy removes it again through ownerID.
            OnlinePlayerNamesManager.AddPlayer(PhotonView.owner.ID, PhotonView.owner.NickName, linkedCar);
        }

        void InitializeCar(Vector3 pos, Quaternion rot)
        {
            // carPrefabLink must already be set by Initialize or InitializeNetworkCar before this
            // runs.
            linkedCar = Instantiate(carPrefabLink, pos, rot);
            linkedCar.AddComponent<PhotonCarSync>();
            // Adding the sync component to ObservedComponents makes Photon include it when this
            // view is serialized.
            PhotonView.ObservedComponents.Add(linkedCar.GetComponent<PhotonCarSync>());
            linkedCar.GetComponent<PhotonCarSync>().PhotonView = PhotonView;

            // Dictionary.Add throws ArgumentException if a car for this owner ID is already
            // registered.
            ChallengeModeGameManager.NetworkCars.Add(PhotonView.owner.ID, linkedCar);

            linkedCar.GetComponent<VPVehicleController>().tireFriction = ChallengeModeGameManager.tireFriction;
            // Destroy is deferred to the end of the frame, so the standard input component still
            // exists for the rest of this call.
            Destroy(linkedCar.GetComponent<VPStandardInput>());
            VPVehicleFriction friction = linkedCar.AddComponent<VPVehicleFriction>();
            friction.frictionType = FrictionType.CustomSplatMap;
            friction.enableGroundPenetration = true;
            friction.currentSplatTexture = ChallengeModeGameManager.currentSplatTexture;
            friction.addCustomeForce = false;
            // Init runs only after the friction type, splat texture and flags have been set.
            friction.Init();

            VPVehicleDragHelper dragHelper = linkedCar.GetComponent<VPVehicleDragHelper>();

            dragHelper.drag = 30f;
            dragHelper.smooth = 0.1f;

            // This writes to the shared input manager, and it runs for remote cars as well as the
            // owner's car.
            VehicleInput.IsAutoShiftGear = true;
            LinkedCarConfigController.CarSpecification.SetClimbingChallangeTireFriction();
            StartCoroutine("WaitForPerformanceUpgrade");
        }

        /// <summary>
        /// Polls each frame until the car's config controller reports the performance upgrade, so
        /// the turbocharger stays inactive until then.
        /// </summary>
        IEnumerator WaitForPerformanceUpgrade()
        {
            var configController = linkedCar.GetComponent<CarConfigController>();
            while (!configController.isPerformanceUpgraded)
            {
                yield return 0;
            }

            linkedCar.GetComponent<VPTurbocharger>().Active = true;
        }

        public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            base.OnPhotonSerializeView(stream, info);
        }
    }
}
