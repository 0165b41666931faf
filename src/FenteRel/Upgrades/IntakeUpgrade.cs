using System.Collections.Generic;
using UnityEngine;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// Intake levels. Like the engine tuning, each level adds its horse power and speed limit to
    /// the car; level 0 is the stock state.
    /// </summary>
    [CreateAssetMenu(menuName = "Upgrades/Intake Upgrade")]
    public class IntakeUpgrade : PowerUpgrade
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

        protected override EngineUpgrade.Settings Level(int index)
        {
            return items[index].intake;
        }
    }
}
