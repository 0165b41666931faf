using System.Collections.Generic;
using FenteRel.VPExtensions;
using UnityEngine;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// Turbo levels. Each level's ratio is the car's whole turbo, not an addition, so applying a
    /// level again changes nothing.
    /// </summary>
    [CreateAssetMenu(menuName = "Upgrades/Turbo Upgrade")]
    public class TurboUpgrade : PerformanceUpgrade
    {
        [System.Serializable]
        public class Item : UpgradeItem
        {
            public float turboRatio;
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
            SetTurboRatio(upgradable, items[index].turboRatio);
        }

        /// <summary>
        /// Goes back to the level below index, or to no turbo from level 0.
        /// </summary>
        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            SetTurboRatio(upgradable, index > 0 ? items[index - 1].turboRatio : 0f);
        }

        void SetTurboRatio(object upgradable, float turboRatio)
        {
            VPVehicleSpecification specification = GetCar(upgradable).GetComponent<VPVehicleSpecification>();
            specification.TurboRatio = turboRatio;
            // The engine figures do not change, so the listeners are told without recomputing.
            specification.FakeRefresh();
            isUpgradedTo = true;
        }
    }
}
