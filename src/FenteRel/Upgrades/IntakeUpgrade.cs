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

        EngineUpgrade.Settings Level(int index)
        {
            return items[index].intake;
        }
    }
}
