using System.Collections.Generic;
using UnityEngine;

namespace FenteRel.Upgrades
{
    /// <summary>
    /// Engine tuning levels. Each level adds its horse power and speed limit to the car, so the
    /// levels add up; level 0 is the stock state.
    /// </summary>
    [CreateAssetMenu(menuName = "Upgrades/Engine Upgrade")]
    public class EngineUpgrade : PowerUpgrade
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

        protected override Settings Level(int index)
        {
            return items[index].engine;
        }
    }
}
