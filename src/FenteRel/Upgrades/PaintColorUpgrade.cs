/*
 * Turns a paint colour upgrade into a static event: DoUpgrade reads the car GameObject and the
 * colour from the data dictionary and raises onPaintColorValueChanged with the car's instance ID.
 * Each PaintColorUpgradeReceiver compares that ID with its own vehicle and recolours its material;
 * nothing is painted here, and degrading does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenteRel.Upgrades
{
    [CreateAssetMenu(menuName = "Upgrades/Vehicle Part Upgrade/Paint Color Upgrade")]
    public class PaintColorUpgrade : VehiclePartUpgrade
    {
        public delegate void OnPaintColorValueChanged(int carGOInstanceID, Color newColor);

        /// <summary>
        /// Static, so every subscribed receiver hears every car's change and must filter by
        /// instance ID.
        /// </summary>
        public static event OnPaintColorValueChanged onPaintColorValueChanged;

        private void RaiseOnPaintColorValueChanged(int carGOInstanceID, Color newColor)
        {
            // Skips raising when no receiver is subscribed.
            if (onPaintColorValueChanged != null)
            {
                onPaintColorValueChanged(carGOInstanceID, newColor);
            }
        }

        public override int ItemCount
        {
            get { return 0; }
        }

        public override object Items
        {
            get { return null; }
        }

        public override void Initialize()
        {
        }

        public override void DoUpgrade(int index, object upgradable, int instanceID)
        {
            Dictionary<string, object> data = (Dictionary<string, object>) upgradable;
            
            GameObject car = null;
            if (data.ContainsKey("Car"))
            {
                car = (GameObject)data["Car"];
            }
            
            // The call does nothing unless both Car and Color are present and the car is non-null;
            // the ID sent is the car object's own, not the instanceID argument.
            if (car != null && data.ContainsKey("Color"))
            {
                Color newColor = (Color)data["Color"];
                RaiseOnPaintColorValueChanged(car.GetInstanceID(), newColor);
            }
        }

        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            
        }
        
        /// <summary>
        /// Same Name and Currency dictionary as the other part upgrades; T must be
        /// Dictionary&lt;string, object&gt;.
        /// </summary>
        public override T GetUpgradeDetails<T>()
        {
            Dictionary<string, object> itemData = new Dictionary<string, object>()
            {
                {"Name", partName},
                {"Currency", currency}
            };

            return (T) System.Convert.ChangeType(itemData, typeof(T));
        }
    }
}
