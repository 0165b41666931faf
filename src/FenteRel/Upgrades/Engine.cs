using System.Collections.Generic;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// One engine a car can carry, with its own performance upgrade trees. DoUpgrade puts it in
    /// the car: its engine settings (torque curve, rpm limits), default shift time, top speed,
    /// visual, and horse power.
    /// </summary>
    [CreateAssetMenu(menuName = "Upgrades/Engine")]
    public class Engine : PerformanceUpgrade
    {
        public UpgradeText engineName = new UpgradeText();
        public UpgradeText engineDetail = new UpgradeText();
        public UpgradeCurrency currency = new UpgradeCurrency();
        public float thisEngineHP;
        public float defaultShiftInterval;
        /// <summary>
        /// In km/h; it becomes the car's speed limit.
        /// </summary>
        public float topSpeed;
        public VehiclePhysics.Engine.Settings engine = new VehiclePhysics.Engine.Settings();
        public EngineUpgrade engineUpgrade;
        public IntakeUpgrade intakeUpgrade;
        public TransmissionUpgrade transmissionUpgrade;
        public TurboUpgrade turboUpgrade;
        /// <summary>
        /// Visual parts (e.g. the hoods) that do not fit over this engine's visual.
        /// </summary>
        public List<VehicleVisualUpgrade> unsupportedVisualUpgrades = new List<VehicleVisualUpgrade>();

        public override int ItemCount
        {
            get { return 0; }
        }

        public override object Items
        {
            get { return null; }
        }

        /// <summary>
        /// The index is not used: an engine has no levels of its own.
        /// </summary>
        public override void DoUpgrade(int index, object upgradable, int instanceID)
        {
            VPVehicleController car = GetCar(upgradable);
            // Copied field by field into the car's own settings block, so that later upgrades
            // never write into this asset.
            JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(engine), car.engine);
            car.gearbox.manualShiftTime = defaultShiftInterval;
            car.speedControl.speedLimit = topSpeed / 3.6f;
            UpgradeVisual(upgradable, instanceID);
            SetHorsePower(car, thisEngineHP);
        }

        /// <summary>
        /// Nothing to undo here: the next engine's DoUpgrade replaces every setting, and the
        /// visual goes with DegradeVisual.
        /// </summary>
        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
        }

        /// <summary>
        /// Places the engine's visual, Resources "Prefix/Engines/name" when there is one, on the
        /// car, and marks the visual parts that do not fit over it as unsupported.
        /// </summary>
        public void UpgradeVisual(object upgradable, int instanceID)
        {
            Dictionary<string, object> data = (Dictionary<string, object>) upgradable;
            GameObject prefab = Resources.Load<GameObject>(data["Prefix"] + "/Engines/" + name);
            if (prefab)
            {
                Instantiate(prefab, GetCar(upgradable).cachedTransform).name = name;
            }

            foreach (VehicleVisualUpgrade visualUpgrade in unsupportedVisualUpgrades)
            {
                visualUpgrade.SetSupported(false, instanceID);
            }
        }

        public void DegradeVisual(int index, object upgradable, int instanceID)
        {
            Transform visual = GetCar(upgradable).cachedTransform.Find(name);
            if (visual)
            {
                Destroy(visual.gameObject);
            }

            foreach (VehicleVisualUpgrade visualUpgrade in unsupportedVisualUpgrades)
            {
                visualUpgrade.SetSupported(true, instanceID);
            }
        }
    }
}
