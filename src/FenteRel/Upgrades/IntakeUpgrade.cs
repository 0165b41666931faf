using System.Collections.Generic;
using UnityEngine;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// Intake levels. Like the engine tuning, each level adds its horse power and speed limit to
    /// the car; level 0 is the stock state.
    /// </summary>
    [CreateAssetMenu(menuName = "Upgrades/Intake Upgrade")]
    public class IntakeUpgrade : PerformanceUpgrade
    {
        [System.Serializable]
        public class Item : UpgradeItem
        {
            public EngineUpgrade.Settings intake = new EngineUpgrade.Settings();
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
            AddPower(GetCar(upgradable), items[index].intake.horsePower, items[index].intake.speedLimit);
        }

        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            AddPower(GetCar(upgradable), -items[index].intake.horsePower, -items[index].intake.speedLimit);
        }

        /// <summary>
        /// Adds every level up to index at once.
        /// </summary>
        public override void DoUpgradeTo(int index, object upgradable, int instanceID)
        {
            float horsePower = 0;
            float speedLimit = 0;
            for (int i = 0; i <= index && i < items.Count; i++)
            {
                horsePower += items[i].intake.horsePower;
                speedLimit += items[i].intake.speedLimit;
            }

            AddPower(GetCar(upgradable), horsePower, speedLimit);
        }
    }
}
