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
            AddLevels(upgradable, index, index, 1, Level);
        }

        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            AddLevels(upgradable, index, index, -1, Level);
        }

        /// <summary>
        /// Adds every level up to index at once.
        /// </summary>
        public override void DoUpgradeTo(int index, object upgradable, int instanceID)
        {
            AddLevels(upgradable, 0, Mathf.Min(index, items.Count - 1), 1, Level);
        }

        Settings Level(int index)
        {
            return items[index].engine;
        }
    }
}
