/*
 * Spawns the selected garage car and drives it in through a recorded replay, while a stripped copy
 * of the car feeds height and rotation into that replay each frame. Start and LoadSelectedCar both
 * lead into InitializeSelectedCar, which passes the current car to MoveOldCar, instantiates the
 * new one and starts the replay and copy coroutines. When the replay goes idle, WaitForReplayEnd
 * removes the copy and the old car and reopens canGenerateNextCar. It then either spawns again, if
 * the selection changed during the replay, or raises onFinalCarGenerated. The Enable and Disable
 * engine methods switch audio, turbo, throttle effect and body shaking on the current car.
 */
using System.Collections;
using FenteRel.CSD.Data;
using FenteRel.CSD.UI;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using VehiclePhysics;

namespace FenteRel.CSD
{
    public class GarageCarManager : Manager
    {
        public delegate void OnFinalCarGenerated();

        /// <summary>
        /// Raised when a replay finishes and the spawned car already matches the latest requested
        /// ID; a selection made during the replay delays it until the re-spawn's replay ends.
        /// </summary>
        public static event OnFinalCarGenerated onFinalCarGenerated;

        public Transform carSpawnPoint;
        public Transform dummyCarSpawnPoint;

        public GameObjectVariableRuntime carVariable;
        public CarConfigController carConfigController;
        public CommonSpriteContainer commonSpriteContainer;

        public VPReplayAsset carInReplayAsset;
        public VPReplayCustom carInReplay;

        /// <summary>
        /// False from the start of each spawn until its replay ends; while false, LoadSelectedCar
        /// only records the requested ID.
        /// </summary>
        public bool canGenerateNextCar;

        private GameObject dummyCar;
        /// <summary>
        /// Latest requested car ID, compared against the spawned car's config ID after each replay.
        /// </summary>
        private int lastSelectedCarID;
        private VehicleInputManager m_VehicleInputManager;

        /// <summary>
        /// Car that was current when the next spawn began; kept until the new car's replay ends.
        /// </summary>
        private GameObject prevCar;

        private VehicleInputManager VehicleInputManager
        {
            get
            {
                // Fetched once and cached; Unity's null check also re-fetches if the cached
                // manager was destroyed.
                if (!m_VehicleInputManager)
                    m_VehicleInputManager = GetManager<VehicleInputManager>();

                return m_VehicleInputManager;
            }
            set => m_VehicleInputManager = value;
        }

        public override void Awake()
        {
            base.Awake();

            TimeManager.SetPhysicsTime(TimeSample.FAST);
        }

        private void RaiseOnFinalCarGenerated()
        {
            onFinalCarGenerated?.Invoke();
        }

        public void Start()
        {
            // The first car spawns here without checking canGenerateNextCar.
            lastSelectedCarID = (int) DataManager.SelectedCarID;
            InitializeSelectedCar();
        }

        public void LoadSelectedCar(int carID)
        {
            // Recorded before the gate so a selection made during a replay is picked up by
            // WaitForReplayEnd; repeated calls keep only the last ID.
            lastSelectedCarID = carID;

            if (!canGenerateNextCar)
                return;

            // Releases the handbrake that WaitForReplayEnd set on the car being replaced.
            VehicleInputManager.externalHandbrake = 0f;
            InitializeSelectedCar();
        }

        #region Functions

        private void InitializeSelectedCar()
        {
            canGenerateNextCar = false;

            // Must run before carVariable is overwritten, since MoveOldCar reads the current car
            // from it.
            MoveOldCar();

            var carFromSelectedCarID = DataManager.carContainer.GetSelectedCar(lastSelectedCarID, CarType.Garage);

            carVariable.Value = Instantiate(carFromSelectedCarID);
            carVariable.Value.transform.position = carSpawnPoint.position;
            carVariable.Value.transform.rotation = carSpawnPoint.rotation;
            carConfigController = carVariable.Value.GetComponent<CarConfigController>();

            // Added at runtime to each new instance; both coroutines below read this field.
            carInReplay = carVariable.Value.AddComponent<VPReplayCustom>();

            // WaitAndLoadVPReplay is started by reference but InitializeDummyCar by name, so
            // WaitForReplayEnd can stop it with StopCoroutine(string).
            StartCoroutine(WaitAndLoadVPReplay());
            StartCoroutine("InitializeDummyCar");

            // Standard input stays off during the replay; MoveOldCar turns it back on when this
            // car becomes the previous one.
            carVariable.Value.GetComponent<VPStandardInput>().enabled = false;
            VehicleInputManager.InitVehicle(carVariable.Value.GetComponent<VPVehicleController>());
            VehicleInputManager.IsAutoShiftGear = false;
        }

        private IEnumerator InitializeDummyCar()
        {
            yield return new WaitForEndOfFrame();
            // Deactivating the source first makes the clone start inactive, so its extra
            // components are removed before it ever runs.
            carVariable.Value.SetActive(false);
            dummyCar = Instantiate(carVariable.Value, dummyCarSpawnPoint.position, dummyCarSpawnPoint.rotation);
            carVariable.Value.SetActive(true);
            Destroy(dummyCar.GetComponent<CarConfigController>());

            // Of the clone's MonoBehaviours only VPVehicleController is kept; Destroy takes effect
            // at end of frame, hence the second wait before activation.
            var extraMonoBehaviour = dummyCar.GetComponents<MonoBehaviour>();
            foreach (var behaviour in extraMonoBehaviour)
                if (!(behaviour is VPVehicleController))
                    Destroy(behaviour);

            yield return new WaitForEndOfFrame();
            dummyCar.SetActive(true);

            // Runs until WaitForReplayEnd stops it by name, writing the copy's height and rotation
            // into the replay's custom fields every frame.
            while (true)
            {
                carInReplay.customY = dummyCar.transform.position.y;
                carInReplay.customRotation = dummyCar.transform.rotation;
                yield return 0;
            }
        }

        private IEnumerator WaitAndLoadVPReplay()
        {
            // Waits one frame after AddComponent before loading and playing the replay asset.
            yield return 0;
            carInReplay.LoadReplayFromAsset(carInReplayAsset);
            carInReplay.Play(VPReplayCustom.PlayMode.FromBegin);
            StartCoroutine("WaitForReplayEnd");
        }

        /// <summary>
        /// Polls once per frame until the replay reports Idle, then stops the copy's loop before
        /// destroying the copy, since that loop reads dummyCar every frame.
        /// </summary>
        private IEnumerator WaitForReplayEnd()
        {
            while (carInReplay.state != VPReplayCustom.State.Idle) yield return 0;

            StopCoroutine("InitializeDummyCar");
            Destroy(dummyCar);

            DestroyOldCar();

            canGenerateNextCar = true;


            VehicleInputManager.externalHandbrake = 1f;
            VehicleInputManager.SetManualGearNumber(0);

            // Example: car 3 is spawning and LoadSelectedCar(5) arrives; the replay ends with
            // config ID 3 against lastSelectedCarID 5, so car 5 is spawned and the event waits for
            // its replay.
            if (carConfigController.carConfig.id != lastSelectedCarID)
                InitializeSelectedCar();
            else
                RaiseOnFinalCarGenerated();
        }

        public void MoveOldCar()
        {
            // Null on the first spawn, so no previous car is kept; otherwise its standard input is
            // re-enabled with throttle 1 and handbrake 0.
            if (carVariable.Value != null)
            {
                prevCar = carVariable.Value;
                prevCar.GetComponent<VPStandardInput>().enabled = true;
                prevCar.GetComponent<VPStandardInput>().externalHandbrake = 0;
                prevCar.GetComponent<VPStandardInput>().externalThrottle = 1;
            }
        }

        public void DestroyOldCar()
        {
            // Unity's object check skips a prevCar that is unset or already destroyed.
            if (prevCar)
                Destroy(prevCar);
        }

        /// <summary>
        /// Ducks audio to volume 0.6 and hides the input view, then sets clutch to 1 and turns on
        /// engine audio, throttle effect, turbocharger and body shaking.
        /// </summary>
        public void EnableEngineRavving()
        {
            GetManager<GarageAudioManager>().SetDuckVolumeEffect();
            GetManager<GarageAudioManager>().SetVolume(0.6f);
            carVariable.Value.GetComponentInChildren<VPEngineAudioFmod>().StartEngine();
            GetManager<GarageUIManager>().GetView<VehicleInputView>().Show(false);

            VehicleInputManager.externalClutch = 1;


            carVariable.Value.GetComponent<VPVehicleSpecification>().ToggleThrottleEffect(true);

            carVariable.Value.GetComponent<VPTurbocharger>().Active = true;
            carConfigController.EnableCarBodyShaking();
        }

        /// <summary>
        /// Turns off engine audio, throttle effect, turbocharger and shaking, and returns audio to
        /// the normal effect at volume 1.
        /// </summary>
        public void DisableEngineRavving()
        {
            carVariable.Value.GetComponentInChildren<VPEngineAudioFmod>().StopEngine();
            carVariable.Value.GetComponent<VPVehicleSpecification>().ToggleThrottleEffect(false);
            GetManager<GarageAudioManager>().SetNormalEffect();
            GetManager<GarageAudioManager>().SetVolume(1);

            carVariable.Value.GetComponent<VPTurbocharger>().Active = false;
            carConfigController.DisableCarBodyShaking();
        }

        #endregion
    }
}
