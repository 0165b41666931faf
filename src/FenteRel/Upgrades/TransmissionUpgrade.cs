using System.Collections.Generic;
using FenteRel.VPExtensions;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// Transmission levels. Each level's gear ratios and shift time replace the car's, so a level
    /// is the whole gearbox state, not an addition.
    /// </summary>
    [CreateAssetMenu(menuName = "Upgrades/Transmission Upgrade")]
    public class TransmissionUpgrade : PerformanceUpgrade
    {
        [System.Serializable]
        public class Settings
        {
            public float shiftTime;
            public float[] forwardGearRatios = new float[0];
        }

        [System.Serializable]
        public class Item : UpgradeItem
        {
            public Settings transmission = new Settings();
        }

        public List<Item> items = new List<Item>();

        public override int ItemCount
        {
            get { return items.Count; }
        }

        public override object Items
        {
            get { return items; }
        }

        public override void DoUpgrade(int index, object upgradable, int instanceID)
        {
            VPVehicleController car = GetCar(upgradable);
            // A copy, so the car's gearbox never writes into this asset.
            car.gearbox.forwardGearRatios = (float[]) items[index].transmission.forwardGearRatios.Clone();
            car.gearbox.manualShiftTime = items[index].transmission.shiftTime;
            RefreshSpecifications(car.GetComponent<VPVehicleSpecification>());
        }

        /// <summary>
        /// Goes back to the level below index; level 0 is the stock gearbox and stays.
        /// </summary>
        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            if (index > 0)
            {
                DoUpgrade(index - 1, upgradable, instanceID);
            }
        }
    }
}
