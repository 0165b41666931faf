/*
 * An asset made from the Create menu that holds one full set of vehicle physics settings and
 * writes them onto a VPVehicleController. ApplySettings assigns each settings block of
 * VehicleSettings to the field of the same role on the controller; VehicleSettings itself only
 * groups those blocks with default values.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using VehiclePhysics;
using System;

namespace FenteRel.Utility
{
    [CreateAssetMenu(menuName = "CSD/Vehicle Settings Template")]
    public class VehicleSettingsTemplate : ScriptableObject
    {
        /// <summary>
        /// Odin attributes show the settings without a label and not editable in the inspector.
        /// </summary>
        [HideLabel]
        [ReadOnly]
        public VehicleSettings vehicleSettings;

        public void ApplySettings(VPVehicleController vehicle)
        {
            // All sixteen fields of VehicleSettings are assigned here, so a field added to
            // VehicleSettings is not applied until a matching line is added.
            vehicle.differential = vehicleSettings.differential;
            vehicle.centerDifferential = vehicleSettings.centerDifferential;
            vehicle.interAxleDifferential = vehicleSettings.interAxleDifferential;
            vehicle.torqueSplitter = vehicleSettings.torqueSplitter;

            vehicle.brakes = vehicleSettings.brakes;
            vehicle.tireFriction = vehicleSettings.tireFriction;

            vehicle.engine = vehicleSettings.engine;
            vehicle.clutch = vehicleSettings.clutch;
            vehicle.gearbox = vehicleSettings.gearbox;
            vehicle.retarder = vehicleSettings.retarder;

            vehicle.steeringAids = vehicleSettings.steeringAids;
            vehicle.speedControl = vehicleSettings.speedControl;

            vehicle.antiLock = vehicleSettings.antiLock;
            vehicle.tractionControl = vehicleSettings.tractionControl;
            vehicle.stabilityControl = vehicleSettings.stabilityControl;
            vehicle.antiSpin = vehicleSettings.antiSpin;
        }
    }

    /// <summary>
    /// Class for put all the vehicle settings
    /// </summary>
    [System.Serializable]
    public class VehicleSettings
    {
        /// <summary>
        /// Each block starts as a new default instance, so a freshly created template has no null
        /// blocks to apply.
        /// </summary>
        public Differential.Settings differential = new Differential.Settings();
        public Differential.Settings centerDifferential = new Differential.Settings();
        public Differential.Settings interAxleDifferential = new Differential.Settings();
        public TorqueSplitter.Settings torqueSplitter = new TorqueSplitter.Settings();

        public Brakes.Settings brakes = new Brakes.Settings();
        public TireFriction tireFriction = new TireFriction();

        public Engine.Settings engine = new Engine.Settings();
        public Engine.ClutchSettings clutch = new Engine.ClutchSettings();
        public Gearbox.Settings gearbox = new Gearbox.Settings();
        public Retarder.Settings retarder = new Retarder.Settings();

        public SteeringAids.Settings steeringAids = new SteeringAids.Settings();
        public SpeedControl.Settings speedControl = new SpeedControl.Settings();

        public Brakes.AbsSettings antiLock = new Brakes.AbsSettings();
        public TractionControl.Settings tractionControl = new TractionControl.Settings();
        public StabilityControl.Settings stabilityControl = new StabilityControl.Settings();
        /// <summary>
        /// Values stored in existing assets under the key "antiSlip" still load into this field.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("antiSlip")]
        public AntiSpin.Settings antiSpin = new AntiSpin.Settings();
    }
}
