/*
 * Links one car GameObject to its static CarConfig and its saved CarConfigData, builds the car's
 * visuals, and replays its stored performance upgrades. Awake looks up the config by carId in the
 * DataManager's car container and caches child components. Start then sets up AI, local and garage
 * cars, while opponent and network cars wait for an InitializeOpponentCar or InitializeNetworkCar
 * call. Performance upgrades are replayed in a coroutine in a fixed order, each step waiting on
 * its isUpgradedTo flag, before the static onApplyPerformanceUpgrade event fires. Garage-facing
 * methods change upgrades, paint and tune values, write them into carConfigData and save it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenteRel.Extensions.CoroutineUtility;
using FenteRel.CSD.Character;
using FenteRel.CSD.Data;
using FenteRel.CSD.Utility;
using FenteRel.ProCamera;
using FenteRel.Upgrades;
using FenteRel.Utility;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using VehiclePhysics;
using Engine = FenteRel.Upgrades.Engine;

namespace FenteRel.CSD
{
    public class CarConfigController : Sirenix.OdinInspector.SerializedMonoBehaviour
    {
        public delegate void OnApplyPerformanceUpgrade(GameObject car);
        /// <summary>
        /// Static, so a handler hears every car; it receives the car's GameObject once
        /// PostPerformaceUpgrade has finished replaying that car's upgrades.
        /// </summary>
        public static event OnApplyPerformanceUpgrade onApplyPerformanceUpgrade;

        private void RaiseOnApplyPerformanceUpgrade(GameObject car)
        {
            // An event with no subscribers is null, so invoking it without this check would throw.
            if (onApplyPerformanceUpgrade != null)
                onApplyPerformanceUpgrade(car);
        }

        public CarType carType;
        /// <summary>
        /// Shared by all instances and fetched lazily on first access; if GetManager returns null,
        /// the lookup is retried on the next access.
        /// </summary>
        static DataManager m_DataManager = null;
        public static DataManager DataManager
        {
            get
            {
                if (m_DataManager == null)
                    m_DataManager = Manager.GetManager<DataManager>();
                return m_DataManager;
            }
        }

        /// <summary>
        /// Read in Awake to pick this car's config from the container.
        /// </summary>
        [Sirenix.OdinInspector.ReadOnly]
        public int carId;

        UIPointsContainer m_UIPointContainer = null;
        public UIPointsContainer UIPointsContainer
        {
            get { return m_UIPointContainer; }
        }

        VehiclePhysics.VPVehicleController m_VehicleController = null;
        public VehiclePhysics.VPVehicleController VehicleController
        {
            get { return m_VehicleController; }
        }

        VPVehicleSpecification m_CarSpecification = null;
        public VPVehicleSpecification CarSpecification
        {
            get { return m_CarSpecification; }
        }

        public CarConfig carConfig;
        public string CarName
        {
            get { return carConfig.carName; }
        }
        public string CarNameVisual
        {
            get { return carConfig.carNameVisual; }
        }
        public Sprite CarLogo
        {
            // Each access calls Resources.Load again; nothing is cached, and a missing sprite
            // gives null.
            get { return Resources.Load<Sprite>("Default Sprites/Car Logo/" + carConfig.carLogo); }
        }
        public Sprite PreviewSprite
        {
            // The resource path is built from the car name, e.g.
            // "<carName>/Renders/UI/<previewSprite>".
            get { return Resources.Load<Sprite>(carConfig.carName + "/Renders/UI/" + carConfig.previewSprite); }
        }

        public CarConfigData carConfigData;
        public int BodyIndex
        {
            get { return carConfigData.installedBodyIndex; }
            // The setter only writes to carConfigData; saving is left to callers such as
            // OnVisualUpgradeChanged.
            set { carConfigData.installedBodyIndex = value; }
        }
        public int BodyCount
        {
            get { return carConfig.bodyUpgrade.parts.Length; }
        }
        public Engine Engine
        {
            // Every engine getter below indexes by installedEngineIndex, so that index must stay
            // within the range of carConfig.engine.
            get { return carConfig.engine[carConfigData.installedEngineIndex]; }
        }
        public Engine[] Engines
        {
            get { return carConfig.engine.ToArray(); }
        }
        public EngineUpgrade EngineUpgrade
        {
            get { return carConfig.engine[carConfigData.installedEngineIndex].engineUpgrade; }
        }
        public TurboUpgrade TurboUpgrade
        {
            get { return carConfig.engine[carConfigData.installedEngineIndex].turboUpgrade; }
        }
        public TransmissionUpgrade TransmissionUpgrade
        {
            get { return carConfig.engine[carConfigData.installedEngineIndex].transmissionUpgrade; }
        }
        public IntakeUpgrade IntakeUpgrade
        {
            get { return carConfig.engine[carConfigData.installedEngineIndex].intakeUpgrade; }
        }
        public int EngineLevel
        {
            // The engine "level" is the installed engine index itself; DoPerformanceUpgrade passes
            // EngineLevel + 1 as the upgrade level.
            get { return carConfigData.installedEngineIndex; }
        }
        public int EngineUpgradeLevel
        {
            // Upgrade levels are stored per engine in engineData, so installing another engine
            // changes all four levels read here.
            get { return carConfigData.engineData[carConfigData.installedEngineIndex].engineUpgrade; }
        }

        public int TurboUpgradeLevel
        {
            get { return carConfigData.engineData[carConfigData.installedEngineIndex].turboUpgrade; }
        }
        public int TransmissionUpgradeLevel
        {
            get { return carConfigData.engineData[carConfigData.installedEngineIndex].transmissionUpgrade; }
        }
        public int IntakeUpgradeLevel
        {
            get { return carConfigData.engineData[carConfigData.installedEngineIndex].intakeUpgrade; }
        }

        public Dictionary<string, VehicleVisualUpgrade> visualUpgrades
        {
            get { return carConfig.VisualUpgrades; }
        }

        public int CamberFront
        {
            // Tune values are plain integer steps. SetTireCamber turns each step into 2 degrees,
            // and SetTrackWidth turns each step into 0.03 units of offset.
            get { return carConfigData.tuneSettingData.frontTireCamber; }
        }
        public int CamberRear
        {
            get { return carConfigData.tuneSettingData.rearTireCamber; }
        }
        public int TrackWidthFront
        {
            get { return carConfigData.tuneSettingData.frontTireTrackWidth; }
        }
        public int TrackWidthRear
        {
            get { return carConfigData.tuneSettingData.rearTireTrackWidth; }
        }

        /// <summary>
        /// Holds only the most recent ApplyAllPerformanceUpgrades coroutine. That coroutine runs on
        /// RoutineRunner, not on this object, so it would keep running after this car is destroyed
        /// unless OnDestroy stops it.
        /// </summary>
        Coroutine lastStartedCoroutine;
        /// <summary>
        /// Toggled by EnableCarBodyShaking and DisableCarBodyShaking, and only when a
        /// ShakeItDoTween child was found in Awake.
        /// </summary>
        bool m_BodyShaking = false;
        ShakeItDoTween m_ShakeIt = null;

        InteriorLODHelper m_InteriorLODHelper = null;
        DriverIKSettings m_DriverIkSettings = null;
        DriverIK m_DriverIk = null;

        /// <summary>
        /// This is the GameObject's instance ID. It is passed to every upgrade call and compared in
        /// HoodSupported so that callbacks from shared upgrade objects act on the right car only.
        /// </summary>
        int m_InstanceID;
        public int InstanceID
        {
            get { return m_InstanceID; }
        }

        void Awake()
        {
            m_InstanceID = gameObject.GetInstanceID();

            // carConfig comes from the shared container here; InitializeOpponentCar can later
            // replace both it and carConfigData.
            carConfig = DataManager.carContainer.GetCarConfig(carId);
            carConfigData = carConfig.carConfigData.GetConfig(true);
            m_CarSpecification = GetComponent<VPVehicleSpecification>();
            m_UIPointContainer = GetComponentInChildren<UIPointsContainer>();
            m_VehicleController = GetComponent<VPVehicleController>();
            m_ShakeIt = GetComponentInChildren<ShakeItDoTween>();
            m_InteriorLODHelper = GetComponentInChildren<InteriorLODHelper>();
            m_DriverIkSettings = GetComponentInChildren<DriverIKSettings>();
            // Needs a descendant named "Collider" that carries a MeshCollider; AddNaveMeshObstacle
            // sizes the obstacle from it.
            carCollider = transform.FindDeepChild("Collider").GetComponent<MeshCollider>();
        }

        MeshCollider carCollider = null;
        public void AddNaveMeshObstacle()
        {
            NavMeshObstacle obs = gameObject.AddComponent<NavMeshObstacle>();
            // The collider's world-space bounds centre is converted into this transform's local
            // space, because NavMeshObstacle.center is local.
            obs.center = transform.InverseTransformPoint(carCollider.bounds.center);
            // Extents are half sizes, so doubling gives the full box: extents (1, 0.7, 2.3) give
            // size (2, 1.4, 4.6).
            obs.size = carCollider.bounds.extents * 2.0f;
        }

        void Start()
        {
            InitializeCar();
        }

        void OnEnable()
        {
            // HoodSupported filters the callback by instance ID, because the Hoods upgrade object
            // can report for any car that uses it.
            if (carConfig.VisualUpgrades.ContainsKey("Hoods"))
                carConfig.VisualUpgrades["Hoods"].OnSupported += HoodSupported;
            // The camera listener is added only if a ProCameraController exists at the moment this
            // component is enabled.
            if (ProCameraController.Instance)
                ProCameraController.Instance.cameraModeChange.AddListener(OnCameraModeChange);
        }

        void OnDisable()
        {
            if (carConfig.VisualUpgrades.ContainsKey("Hoods"))
                carConfig.VisualUpgrades["Hoods"].OnSupported -= HoodSupported;
            if (ProCameraController.Instance)
                ProCameraController.Instance.cameraModeChange.RemoveListener(OnCameraModeChange);
        }

        void Update()
        {
            // While the flag is set, throttle shaking is polled every frame.
            if (m_BodyShaking)
                PerformBodyShaking();
        }

        void OnDestroy()
        {
            // Only the handle from the latest ApplyAllPerformanceUpgrades call is stopped.
            RoutineRunner.Stop(lastStartedCoroutine);
        }

        public void InitializeOpponentCar(int carID, string carConfigData)
        {
            // Instantiate clones the container's config, so assigning this opponent's
            // carConfigData below changes only the copy and not the shared asset.
            carConfig = Instantiate(DataManager.carContainer.GetCarConfig(carID));
            this.carConfigData = new CarConfigData().Deserialize(carConfigData, true);
            carConfig.carConfigData = this.carConfigData;

            InitializeCarConfig();
            ApplyAllPerformanceUpgrades();
        }

        public void InitializeOpponentCar(CarConfig carConfig, CarConfigData carConfigData)
        {
            // Unlike the other overload, no copy is made: the passed config gets this
            // carConfigData assigned and is used as it is.
            this.carConfig = carConfig;
            this.carConfigData = carConfigData;
            carConfig.carConfigData = this.carConfigData;

            InitializeCarConfig();
            ApplyAllPerformanceUpgrades();
        }

        public void InitializeNetworkCar()
        {
            // Reuses whatever carConfig and carConfigData are already set, either from Awake or
            // from the caller.
            InitializeCarConfig();
            ApplyAllPerformanceUpgrades();
        }

        #region Upgrades
        public VehicleVisualUpgrade GetVisualUpgardes(string visualUpgradeKey)
        {
            // The dictionary is checked first, so a "Body" entry there wins over bodyUpgrade. Keys
            // that are in neither place give null to the caller.
            if (carConfig.VisualUpgrades.ContainsKey(visualUpgradeKey))
                return carConfig.VisualUpgrades[visualUpgradeKey];
            else if (visualUpgradeKey == "Body")
                return carConfig.bodyUpgrade;
            else
                return null;
        }

        public int GetVisualUpgradeID(string visualUpgradeKey)
        {
            return carConfigData.GetVisualUpgradeID(visualUpgradeKey);
        }

        public Dictionary<string, int> GetInstalledBodyPartsIndex(int bodyIndex)
        {
            return carConfigData.visualUpgrades[bodyIndex];
        }

        public Dictionary<string, object> GetBodyPartsData(int bodyIndex)
        {
            // Builds placement data for each part the body at bodyIndex supports, but only where
            // saved data also has an entry for that key. Each value bundles the controller, the UI
            // point's partParent, a resource prefix such as "<CarName>/V - Upgrades/<upgrade
            // name>" and ForcePlace true. The body part must be a VehicleBodyUpgrade for the cast
            // to work, and GetUIPoint must find a point for every key included.
            Dictionary<string, object> bodyPartsDate = new Dictionary<string, object>();
            Dictionary<string, VehicleVisualUpgrade> visualUpgradesDataTemp =
                ((VehicleBodyUpgrade)carConfig.bodyUpgrade.parts[bodyIndex]).visualUpgrades;
            foreach (KeyValuePair<string, VehicleVisualUpgrade> VU in visualUpgradesDataTemp)
                if (carConfigData.visualUpgrades[bodyIndex].ContainsKey(VU.Key))
                    bodyPartsDate.Add(VU.Key, new Dictionary<string, object>()
                    {{ "Car", m_VehicleController },
                     { "Parent", GetUIPoint(VU.Key).partParent },
                     { "Prefix", CarName + "/V - Upgrades/" + VU.Value.name },
                     { "ForcePlace", true }});

            return bodyPartsDate;
        }

        public UIPointConfig GetUIPoint(string key)
        {
            return m_UIPointContainer.GetUIPoint(key);
        }

        /// <summary>
        /// Example: 6 gears, MaxHorsePower 450.2 and MaxPowerInRpm 6800 give "6-spd &lt;gearbox
        /// type in lower case&gt; / &lt;English engine name&gt; - 451 HP @ 6800 RPM". CeilToInt
        /// rounds both numbers up.
        /// </summary>
        public string GetCarDetails()
        {
            //Gear And Gearbox
            string gearAndGearBox = m_CarSpecification.TotalGears + "-spd " +
                                    m_VehicleController.gearbox.type.ToString().ToLower();

            string carDetail = gearAndGearBox + " / " + 
                               Engine.engineName.text["en"] + " - " + 
                               Mathf.CeilToInt(m_CarSpecification.MaxHorsePower) + " HP" + " @ " +
                               Mathf.CeilToInt(m_CarSpecification.MaxPowerInRpm) + " RPM";
            return carDetail;
        }

        public void OnVisualUpgradeChanged(string visualUpgradeKey, int index)
        {
            // A "Body" key changes the whole body. Any other key is stored under the current body,
            // so the same part key can hold a different index for each body.
            if (visualUpgradeKey == "Body")
                BodyIndex = index;
            else
                carConfigData.visualUpgrades[BodyIndex][visualUpgradeKey] = index;
            
            // Changing tires zeroes all four tune values and resets the wheel transforms before
            // the save below.
            if (visualUpgradeKey.Equals("Tires"))
                ResetTuneSettings();

            carConfigData.SaveConfig();
        }

		public void OnCarPaintValueChanged(Color color, string materialName)
		{
			// Only records and saves the paint; the paint material upgrade itself is applied in
			// InitializeCarConfig.
			carConfigData.bodyColor = color;
			carConfigData.SetMaterialType(materialName);
			carConfigData.SaveConfig();
		}

        public void ApplyAllPerformanceUpgrades()
        {
            // Each call starts a new coroutine and overwrites the stored handle.
            lastStartedCoroutine = RoutineRunner.Instance.StartCoroutine(ApplyAllPerformanceUpgradesInternal());
        }

        public void DoPerformanceVisualUpgrade(Engine upgrade, int seletcedIndex, int previousEngineIndex)
        {
            // Visuals are swapped only when the selection actually changes: the previous engine's
            // visual is degraded if that slot holds an object, then the chosen engine's visual is
            // applied. Nothing is saved here.
            if(previousEngineIndex != seletcedIndex)
            {
                Debug.Log("Previsou Index : " + previousEngineIndex);
                if(carConfig.engine[previousEngineIndex])
                carConfig.engine[previousEngineIndex].DegradeVisual(previousEngineIndex, new Dictionary<string, object>()
                {{ "Car", VehicleController },
                 { "Prefix", CarName }}, InstanceID);

                upgrade.UpgradeVisual(new Dictionary<string, object>()
                {{ "Car", VehicleController },
                 { "Prefix", CarName }}, InstanceID);
            }
        }

        public bool DoPerformanceUpgrade(Upgrade upgrade, int seletcedIndex = 0)
        {
            // Branches compare the exact runtime type, so an unlisted type, including a subclass,
            // falls through to return false.
            if (upgrade.GetType().Equals(typeof(Engine)))
            {
                // The currently installed engine's performance is degraded before the new one is
                // applied.
                if (carConfig.engine[carConfigData.installedEngineIndex])
                    carConfig.engine[carConfigData.installedEngineIndex].DoDegrade(carConfigData.installedEngineIndex, null, InstanceID);
                ((Engine)upgrade).DegradeVisual(seletcedIndex, new Dictionary<string, object>()
                {{ "Car", VehicleController },
                 { "Prefix", CarName }}, InstanceID);

                // EngineLevel is still the old index here, because installedEngineIndex is
                // assigned on the next line.
                upgrade.DoUpgrade(EngineLevel + 1, new Dictionary<string, object>()
                {{ "Car", VehicleController },
                 { "Prefix", CarName }}, InstanceID);
                carConfigData.installedEngineIndex = seletcedIndex;
                // Keeps the highest index ever installed: if last is 2 and engine 1 is installed,
                // last stays 2; if engine 3 is installed, last becomes 3.
                carConfigData.lastInstalledEngineIndex = carConfigData.lastInstalledEngineIndex < carConfigData.installedEngineIndex ? carConfigData.installedEngineIndex : carConfigData.lastInstalledEngineIndex;
                // TurboUpgrade and TurboUpgradeLevel now resolve through the new index, so this
                // reapplies the new engine's turbo at its stored level.
                TurboUpgrade.DoUpgrade(TurboUpgradeLevel, new Dictionary<string, object>()
                {{ "Car", VehicleController }}, InstanceID);
                carConfigData.SaveConfig();
                return true;
            }
            else if (upgrade.GetType().Equals(typeof(EngineUpgrade)))
            {
                // The level counter is incremented only after the calls, so the getters still
                // return the old level while the upgrade and the turbo reapply run.
                upgrade.DoUpgrade(EngineUpgradeLevel + 1, new Dictionary<string, object>()
                {{ "Car", VehicleController }}, InstanceID);
                // The turbo is reapplied at its unchanged level after engine and intake upgrades,
                // but not after transmission upgrades.
                TurboUpgrade.DoUpgrade(TurboUpgradeLevel, new Dictionary<string, object>()
                {{ "Car", VehicleController }}, InstanceID);
                carConfigData.engineData[carConfigData.installedEngineIndex].engineUpgrade++;
                carConfigData.SaveConfig();
                return true;
            }
            else if (upgrade.GetType().Equals(typeof(TurboUpgrade)))
            {
                upgrade.DoUpgrade(TurboUpgradeLevel + 1, new Dictionary<string, object>()
                {{ "Car", VehicleController }}, InstanceID);
                carConfigData.engineData[carConfigData.installedEngineIndex].turboUpgrade++;
                carConfigData.SaveConfig();
                return true;
            }
            else if (upgrade.GetType().Equals(typeof(TransmissionUpgrade)))
            {
                upgrade.DoUpgrade(TransmissionUpgradeLevel + 1, new Dictionary<string, object>()
                {{ "Car", VehicleController }}, InstanceID);
                carConfigData.engineData[carConfigData.installedEngineIndex].transmissionUpgrade++;
                carConfigData.SaveConfig();
                return true;
            }
            else if (upgrade.GetType().Equals(typeof(IntakeUpgrade)))
            {
                upgrade.DoUpgrade(IntakeUpgradeLevel + 1, new Dictionary<string, object>()
                {{ "Car", VehicleController }}, InstanceID);
                TurboUpgrade.DoUpgrade(TurboUpgradeLevel, new Dictionary<string, object>()
                {{ "Car", VehicleController }}, InstanceID);
                carConfigData.engineData[carConfigData.installedEngineIndex].intakeUpgrade++;
                carConfigData.SaveConfig();
                return true;
            }
            // Nothing is applied or saved for unmatched types.
            return false;
        }
        #endregion

        #region TireSetup
        public void ResetTuneSettings()
        {
            // Nothing is saved here; OnVisualUpgradeChanged saves right after calling this.
            carConfigData.tuneSettingData.frontTireCamber = 0;
            carConfigData.tuneSettingData.rearTireCamber = 0;
            carConfigData.tuneSettingData.frontTireTrackWidth = 0;
            carConfigData.tuneSettingData.rearTireTrackWidth = 0;
            SetTireCamber(WheelAxle.FRONT, 0);
            SetTireCamber(WheelAxle.REAR, 0);
            SetTrackWidth(WheelAxle.FRONT, 0);
            SetTrackWidth(WheelAxle.REAR, 0);
        }
        
        public void SetTireCamber(WheelAxle axel, int value)
        {
            // axles[0] is treated as the front axle and axles[1] as the rear.
            switch (axel)
            {
                case WheelAxle.FRONT:
                    // The left wheel tilts about -z and the right wheel about +z, so they mirror
                    // each other. A value of 3 gives -6 degrees on the left and +6 on the right.
                    // The whole localEulerAngles is replaced, so any x or y rotation is cleared.
                    // Both the wheel transform's parent and cachedTransform are set.
                    m_VehicleController.axles[0].leftWheel.wheelTransform.parent.localEulerAngles = Vector3.back * value * 2.0f;
                    m_VehicleController.axles[0].leftWheel.cachedTransform.localEulerAngles = Vector3.back * value * 2.0f;
                    
                    m_VehicleController.axles[0].rightWheel.wheelTransform.parent.localEulerAngles = Vector3.forward * value * 2.0f;
                    m_VehicleController.axles[0].rightWheel.cachedTransform.localEulerAngles = Vector3.forward * value * 2.0f;
                    carConfigData.tuneSettingData.frontTireCamber = value;
                    break;
                case WheelAxle.REAR:
                    m_VehicleController.axles[1].leftWheel.wheelTransform.parent.localEulerAngles = Vector3.back * value * 2.0f;
                    m_VehicleController.axles[1].leftWheel.cachedTransform.localEulerAngles = Vector3.back * value * 2.0f;
                    
                    m_VehicleController.axles[1].rightWheel.wheelTransform.parent.localEulerAngles = Vector3.forward * value * 2.0f;
                    m_VehicleController.axles[1].rightWheel.cachedTransform.localEulerAngles = Vector3.forward * value * 2.0f;
                    carConfigData.tuneSettingData.rearTireCamber = value;
                    break;
                default:
                    break;
            }
        }

        public void SetTrackWidth(WheelAxle axel, int value)
        {
            switch (axel)
            {
                case WheelAxle.FRONT:
                    // The local position is replaced by a pure x offset: value 5 puts the left
                    // wheel at x -0.15 and the right at x 0.15, with y and z set to 0. Only
                    // cachedTransform moves here.
                    m_VehicleController.axles[0].leftWheel.cachedTransform.localPosition = Vector3.left * value * 0.03f;
                    m_VehicleController.axles[0].rightWheel.cachedTransform.localPosition = Vector3.right * value * 0.03f;
                    carConfigData.tuneSettingData.frontTireTrackWidth = value;
                    break;
                case WheelAxle.REAR:
                    m_VehicleController.axles[1].leftWheel.cachedTransform.localPosition = Vector3.left * value * 0.03f;
                    m_VehicleController.axles[1].rightWheel.cachedTransform.localPosition = Vector3.right * value * 0.03f;
                    carConfigData.tuneSettingData.rearTireTrackWidth = value;
                    break;
                default:
                    break;
            }
        }

        public float GetMaxWheelRadiusFromTyreList()
        {
            // Every part in the Tires list must be a WheelUpgrade, or the cast in the loop throws.
            VehicleVisualUpgrade visualupgradeTire = GetVisualUpgardes("Tires");
            // Starting from 0 means an empty tire list returns 0.
            float wheelRadius = 0.0f;
            for (int i = 0; i < visualupgradeTire.parts.Length; i++)
            {
                WheelUpgrade partTire = (WheelUpgrade)visualupgradeTire.parts[i];
                if (wheelRadius < partTire.wheelRadius)
                    wheelRadius = partTire.wheelRadius;
            }
            return wheelRadius;
        }
        public float GetMinWheelRadiusFromTyreList()
        {
            VehicleVisualUpgrade visualupgradeTire = GetVisualUpgardes("Tires");
            // Starting from 50 means an empty list returns 50, and radii above 50 never lower the
            // result.
            float wheelRadius = 50.0f;
            for (int i = 0; i < visualupgradeTire.parts.Length; i++)
            {
                WheelUpgrade partTire = (WheelUpgrade)visualupgradeTire.parts[i];
                if (wheelRadius > partTire.wheelRadius)
                    wheelRadius = partTire.wheelRadius;
            }
            return wheelRadius;
        }
        #endregion

        #region Enable/Disable ShakeIt
        public void EnableCarBodyShaking()
        {
            // The flag changes only when a ShakeItDoTween exists, so PerformBodyShaking never runs
            // without one.
            if (m_ShakeIt)
                m_BodyShaking = true;
        }

        public void DisableCarBodyShaking()
        {
            if (m_ShakeIt)
                m_BodyShaking = false;
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// AI, local and garage cars set themselves up on Start. Opponent and network cars wait for
        /// the matching Initialize call. Only the local car becomes a NavMesh obstacle.
        /// </summary>
        void InitializeCar()
        {
            if(carType == CarType.AI || carType == CarType.Local || carType == CarType.Garage)
            {
                InitializeCarConfig();
                ApplyAllPerformanceUpgrades();

                if (carType == CarType.Local)
                    AddNaveMeshObstacle();
            }
        }

        void InitializeCarConfig()
        {
            // Default tire children are removed first; then the interior, driver and body are set
            // up, and paint is applied after the body is placed.
            RemoveDefaultTiresAndAssignLayer();
            SetInteriorLOD();
            AddCharacter();
            PlaceMainBody();

            // Unlike most upgrade calls here, "Car" is the controller's GameObject rather than the
            // controller itself.
            carConfig.paintMaterialUpgrade.DoUpgrade(0, new Dictionary<string, object>()
            {{ "Car", VehicleController.gameObject },
             { "MaterialName", carConfigData.materialType.ToString() },
             { "Color", carConfigData.bodyColor }}, InstanceID);

            // Saved tune values are reapplied to the wheels; each setter also writes the same
            // value back into carConfigData.
            SetTireCamber(WheelAxle.FRONT, CamberFront);
            SetTireCamber(WheelAxle.REAR, CamberRear);
            SetTrackWidth(WheelAxle.FRONT, TrackWidthFront);
            SetTrackWidth(WheelAxle.REAR, TrackWidthRear);
        }
 
        void HoodSupported(bool supported, int instanceID)
        {
            Debug.Log("Hood Supported : " + supported);
            // Every car subscribed to the same Hoods upgrade receives this call; only the car
            // whose GameObject ID matches acts on it.
            if (instanceID.Equals(InstanceID))
            {
                Debug.Log("Hood Not Supported : " + carConfig.name);
                VehicleVisualUpgrade hoodVisualUpgrade = carConfig.VisualUpgrades["Hoods"];
                // Unsupported hoods are degraded at the saved index. Supported ones are
                // reinstalled at that index, parented to the vehicle's root transform.
                if (!supported)
                {
                    hoodVisualUpgrade.DoDegrade(GetVisualUpgradeID("Hoods"), new Dictionary<string, object>()
                    {{ "ForcePlace", true }}, InstanceID);
                }
                else
                {
                    hoodVisualUpgrade.DoUpgrade(GetVisualUpgradeID("Hoods"), new Dictionary<string, object>()
                    {{ "Car", m_VehicleController },
                     { "Parent", m_VehicleController.cachedTransform },
                     { "Prefix", CarName + "/V - Upgrades/" + hoodVisualUpgrade.name },
                     { "ForcePlace", true }}, InstanceID);
                }
            }
        }
        #region InternalInitialization
        void SetInteriorLOD()
        {
            if(m_InteriorLODHelper)
            {
                // The interior starts at LOD1; OnCameraModeChange switches to LOD0 for driver
                // camera modes.
                m_InteriorLODHelper.Init(CarName, m_DriverIkSettings);
                m_InteriorLODHelper.SetLOD(InteriorLODHelper.InteriorLOD.LOD1);
            }
        }

        void AddCharacter()
        {
            // m_DriverIk is assigned only here, so without a DriverIKSettings child it stays null.
            if (m_DriverIkSettings)
            {
                GameObject driverModel = Instantiate(Resources.Load<GameObject>("Character/Jack Driver"));
                m_DriverIk = driverModel.GetComponent<DriverIK>();
                // The driver is parented to the DriverIKSettings transform with zero local offset
                // and rotation before its Init call.
                driverModel.transform.SetParent(m_DriverIkSettings.transform);
                driverModel.transform.localPosition = Vector3.zero;
                driverModel.transform.localRotation = Quaternion.identity;
                driverModel.GetComponent<DriverIK>().Init();
            }
        }

        void PlaceMainBody()
        {
            // The body at BodyIndex is installed at level 0. It receives both the placement data
            // and the saved part indices, so it can place its own parts.
            VehiclePartUpgrade currentBody = carConfig.bodyUpgrade.parts[BodyIndex];
            Dictionary<string, object> bodyPatrsData = GetBodyPartsData(BodyIndex);
            Dictionary<string, int> installedBodyPartsIndex = GetInstalledBodyPartsIndex(BodyIndex);
            currentBody.DoUpgrade(0, new Dictionary<string, object>()
            {{ "Parent", GetUIPoint("Body").partParent },
             { "Prefix", CarName + "/V - Upgrades/Body" },
             { "BodyPartsData", bodyPatrsData },
             { "InstalledBodyPartsIndex", installedBodyPartsIndex }}, InstanceID);
        }

        void RemoveDefaultTiresAndAssignLayer()
        {
            for (int i = 0; i < VehicleController.wheelCount; i++)
            {
                // Destroys the first child of each wheel transform, so every wheel transform needs
                // at least one child. Destroy takes effect at the end of the frame.
                Destroy(VehicleController.wheelState[i].wheelCol.wheelTransform.GetChild(0).gameObject);
                // Wheel collider objects are moved to the "WheelCollider" layer.
                VehicleController.wheelState[i].wheelCol.gameObject.layer = LayerMask.NameToLayer("WheelCollider");
            }
        }

        void PostPerformaceUpgrade()
        {
            // Runs once all upgrades have been replayed: first-gear RPM is recomputed, the flag is
            // set and the event is raised.
            m_CarSpecification.SetPerfectFirstGearRpm();
            isPerformanceUpgraded = true;
            RaiseOnApplyPerformanceUpgrade(gameObject);
			// AI cars never start engine audio here. A test drive starts it, and outside offline
			// mode it starts only for drag race and climbing challenge. The car needs a
			// VPEngineAudioFmod child in those cases.
			if (carType != CarType.AI)
            {
                GameMode gameMode = DataManager.selectedGameMode;
                if (Manager.GetManager<TestDriveModeGameManager>() != null)
                {
					GetComponentInChildren<VPEngineAudioFmod>().StartEngine();
                }
				else if (Manager.GetManager<OfflineModeGameManager>() == null)
                {
                    if (gameMode == GameMode.DragRace || gameMode == GameMode.ClimbingChallenge)
                    {
						GetComponentInChildren<VPEngineAudioFmod>().StartEngine();
                    }
                }
            }
        }

        void PerformBodyShaking()
        {
            // Start and stop fire only on a change of state, so frames where nothing changes don't
            // restart the shake.
            if (CarSpecification.m_ThrottleShaking && !m_ShakeIt.Shaking)
                m_ShakeIt.StartShaking();
            else if (!CarSpecification.m_ThrottleShaking && m_ShakeIt.Shaking)
                m_ShakeIt.StopShaking();
        }
        #endregion

        #region IEnumerators
        IEnumerator ApplyAllPerformanceUpgradesInternal()
        {
            // Stays false until PostPerformaceUpgrade runs. If any step's isUpgradedTo never
            // becomes true, this coroutine never finishes.
            isPerformanceUpgraded = false;
            var data = new Dictionary<string, object>()
            {{ "Car", VehicleController },
             { "Prefix", CarName }};
            // Fixed two-second delay before any upgrade is applied.
            yield return new WaitForSeconds(2.0f);
            //Engine Applying
            var engine = Engine.DeepCopy();
            engine.DoUpgrade(-1, data, InstanceID);

            // yield return 0 waits one frame, so each flag is polled once per frame.
            while (!engine.isUpgradedTo)
                yield return 0;
            
            var EngineUpgradeCopy = (EngineUpgrade)Engine.engineUpgrade.DeepCopy();
            EngineUpgradeCopy.DoUpgradeTo(EngineUpgradeLevel, data, InstanceID);
            
            while (!EngineUpgradeCopy.isUpgradedTo)
                yield return 0;
            Debug.Log("Engine Upgraded");

            //Intake Upgarade
            var IntakeUpgradeCopy = (IntakeUpgrade)Engine.intakeUpgrade.DeepCopy();
            IntakeUpgradeCopy.DoUpgradeTo(IntakeUpgradeLevel, data, InstanceID);

            while (!IntakeUpgradeCopy.isUpgradedTo)
                yield return 0;
            Debug.Log("Intake Upgraded");
			
            //TransmissionUpgrade
            Engine.transmissionUpgrade.DoUpgradeTo(TransmissionUpgradeLevel, data, InstanceID);

            while (!Engine.transmissionUpgrade.isUpgradedTo)
                yield return 0;
            // The shift range is recomputed once the transmission level is in place and before the
            // turbo is applied.
            m_CarSpecification.CalculateShiftRange();
            Debug.Log("Transmission Upgraded");

            //Turbo Upgrade
            Engine.turboUpgrade.DoUpgradeTo(TurboUpgradeLevel, data, InstanceID);

            while (!Engine.turboUpgrade.isUpgradedTo)
                yield return 0;
            Debug.Log("Turbo Upgraded");
			
            PostPerformaceUpgrade();
        }
        #endregion

        #region EventHandlers
        void OnCameraModeChange(CameraMode mode, int instanceID)
        {
            // Compares the transform's instance ID, which differs from InstanceID (the
            // GameObject's ID) used elsewhere in this class.
            if(transform.GetInstanceID().Equals(instanceID))
            {
                // Any mode name containing "driver", in any case, counts as the interior view:
                // LOD0, driver mesh, and no body movement. This needs both m_InteriorLODHelper and
                // m_DriverIk to be set.
                if (mode.name.ToLower().Contains("driver"))
                {
                    m_InteriorLODHelper.SetLOD(InteriorLODHelper.InteriorLOD.LOD0);
                    m_DriverIk.SetDriverMesh();
                    m_DriverIk.enableBodyMovement = false;
                }
                else
                {
                    m_InteriorLODHelper.SetLOD(InteriorLODHelper.InteriorLOD.LOD1);
                    m_DriverIk.SetStandardMesh();
                    m_DriverIk.enableBodyMovement = true;
                }
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// Cleared when the upgrade coroutine starts and set in PostPerformaceUpgrade, so other
        /// code in the assembly can poll whether replay has finished.
        /// </summary>
        internal bool isPerformanceUpgraded = false;
    }
}
