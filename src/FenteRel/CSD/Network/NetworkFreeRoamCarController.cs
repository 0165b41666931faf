/*
 * Spawns free-roam cars for the local player and for remote players, each tied to a networked
 * controller. Both paths go through InitializeCar. It instantiates the prefab at this object's
 * transform, registers a PhotonCarSync with the PhotonView, records the car in the game manager's
 * NetworkCars by owner id, sets splat-map friction, and waits for upgrades before enabling the
 * turbocharger. The local path points the camera and minimap at the car. The remote path adds a
 * name label and a map marker, which OnDestroy takes away again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FenteRel.VPExtensions;
using FenteRel.CSD.Data;

namespace FenteRel.CSD.Network
{
    public class NetworkFreeRoamCarController : NetworkCarController
    {
        /// <summary>
        /// Looked up on every access; only the game manager below is cached.
        /// </summary>
        public FenteRel.VPExtensions.VehicleInputManager VehicleInput
        {
            get
            {
                return Manager.GetManager<FenteRel.VPExtensions.VehicleInputManager>();
            }
        }
        /// <summary>
        /// Cached on the first access and shared by every instance.
        /// </summary>
        private static FreeRoamGameManager m_FreeRoamGameManager;
        #region Manager Getter/Setter
        public static FreeRoamGameManager FreeRoamGameManager
        {
            get
            {
                if (m_FreeRoamGameManager == null)
                {
                    m_FreeRoamGameManager = Manager.GetManager<FreeRoamGameManager>();
                }
                return m_FreeRoamGameManager;
            }
        }
        #endregion

        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Skipped when the player-names manager is null.
            if (OnlinePlayerNamesManager)
            {
                OnlinePlayerNamesManager.RemovePlayer(ownerID);
            }
        }
        #region Initialize
        public override void Initialize(Manager manager)
        {
            base.Initialize(manager);
            InitializeCar(transform.position, transform.rotation);
            // Throws InvalidCastException if the manager passed in is not a FreeRoamGameManager.
            FreeRoamGameManager freeRoamGM = (FreeRoamGameManager)manager;
			freeRoamGM.cameraController.target = linkedCar.transform;
            linkedCar.GetComponent<VPVisualFX>().AddWheelTrail();
			FreeRoamGameManager.miniMap.m_Target = linkedCar;
        }
        
        public override void InitializeNetworkCar(int carID)
        {
            base.InitializeNetworkCar(carID);
            InitializeCar(transform.position, transform.rotation);
            linkedCar.GetComponent<VPVisualFX>().AddWheelTrail();
            // The label is keyed by the owner's player id and shows the owner's nickname.
            OnlinePlayerNamesManager.AddPlayer(PhotonView.owner.ID, PhotonView.owner.NickName, linkedCar);
            Instantiate(FreeRoamGameManager.vehicleMapMarkerPrefab, linkedCar.transform);
        }
                
        private void InitializeCar(Vector3 pos, Quaternion rot)
        {
            linkedCar = Instantiate(carPrefabLink, pos, rot);
            linkedCar.AddComponent<PhotonCarSync>();

            PhotonView.ObservedComponents.Add(linkedCar.GetComponent<PhotonCarSync>());
            linkedCar.GetComponent<PhotonCarSync>().PhotonView = PhotonView;
            // A second car with the same owner id replaces the first entry rather than adding a
            // new one.
            FreeRoamGameManager.NetworkCars[PhotonView.owner.ID] = linkedCar;
            Destroy(linkedCar.GetComponent<VehiclePhysics.VPStandardInput>());

            VPVehicleFriction friction = linkedCar.AddComponent<VPVehicleFriction>();
            // Friction reads the game manager's current splat texture, so grip depends on the
            // ground texture. Its fields are set before Init runs.
            friction.frictionType = FrictionType.CustomSplatMap;
            friction.enableGroundPenetration = true;
            friction.currentSplatTexture = FreeRoamGameManager.currentSplatTexture;
            friction.Init();
            LinkedCarConfigController.CarSpecification.SetFreeRoamTireFriction();
            // Optional component; when a child has one, its type is set to BackAndForward.
            VPAeroWheele vpAeroWheele = linkedCar.GetComponentInChildren<VPAeroWheele>();
            if (vpAeroWheele)
            {
                vpAeroWheele.type = WheeleType.BackAndForward;
            }
            StartCoroutine("WaitForPerformanceUpgrade");
        }

        /// <summary>
        /// Same wait as in drag racing, except that nothing records completion; it only enables the
        /// turbocharger.
        /// </summary>
        IEnumerator WaitForPerformanceUpgrade()
        {
            CarConfigController carConfigController = linkedCar.GetComponent<CarConfigController>();
            while (!carConfigController.isPerformanceUpgraded)
            {
                yield return 0;
            }
            linkedCar.GetComponent<VPTurbocharger>().Active = true;
        }
        #endregion

        public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            base.OnPhotonSerializeView(stream, info);
        }
    }
}
