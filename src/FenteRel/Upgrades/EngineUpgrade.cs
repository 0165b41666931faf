using System.Collections.Generic;
using UnityEngine;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// Engine tuning levels. Each level adds its horse power and speed limit to the car, so the
    /// levels add up; level 0 is the stock state.
    /// </summary>
    [CreateAssetMenu(menuName = "Upgrades/Engine Upgrade")]
    public class EngineUpgrade : PerformanceUpgrade
    {
        [System.Serializable]
        public class Settings
        {
            public float horsePower;
            /// <summary>
            /// In km/h.
            /// </summary>
            public float speedLimit;
        }

        [System.Serializable]
        public class Item : UpgradeItem
        {
            public Settings engine = new Settings();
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
            AddPower(GetCar(upgradable), items[index].engine.horsePower, items[index].engine.speedLimit);
        }

        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            AddPower(GetCar(upgradable), -items[index].engine.horsePower, -items[index].engine.speedLimit);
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
                horsePower += items[i].engine.horsePower;
                speedLimit += items[i].engine.speedLimit;
            }

            AddPower(GetCar(upgradable), horsePower, speedLimit);
        }
    }
}
