/*
 * Loads a paint material from Resources at prefix, slash, MaterialName, clones it, optionally
 * tints it with the given colour and broadcasts the clone with the car's instance ID through a
 * static event. PaintMaterialUpgradeReceiver copies the clone's shader and properties onto its own
 * material slot and then destroys the clone, so each call hands over a fresh Material. Degrading
 * does nothing, and GetUpgradeDetails gives the usual Name and Currency dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenteRel.Upgrades
{
    [CreateAssetMenu(menuName = "Upgrades/Vehicle Part Upgrade/Paint Material Upgrade")]
    public class PaintMaterialUpgrade : VehiclePartUpgrade
    {
        /// <summary>
        /// Receivers get the car's GameObject instance ID and the cloned material.
        /// </summary>
        public delegate void OnPaintMaterialValueChanged(int carGOInstanceID, Material newMaterial);

        public static event OnPaintMaterialValueChanged onPaintMaterialValueChanged;
        
        [Tooltip("Material Path string from Resources folder")]
        public string prefix;

        private void RaiseOnPaintMaterialValueChanged(int carGOInstanceID, Material newMaterial)
        {
            // Skips raising when no receiver is subscribed.
            if (onPaintMaterialValueChanged != null)
            {
                onPaintMaterialValueChanged(carGOInstanceID, newMaterial);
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
            string materialName = string.Empty;
            Material instantiatedMaterial = null;
            
            if (data.ContainsKey("Car"))
            {
                car = (GameObject)data["Car"];
            }
            
            if (data.ContainsKey("MaterialName"))
            {
                materialName = data["MaterialName"] as string;
                // Cloning keeps the colour change below off the shared material asset loaded from
                // Resources.
                instantiatedMaterial = Object.Instantiate(Resources.Load<Material>(prefix + "/" + materialName));
            }

            // Without a MaterialName key nothing is loaded and nothing is raised.
            if (instantiatedMaterial)
            {
                if (data.ContainsKey("Color"))
                {
                    instantiatedMaterial.color = (Color)data["Color"];
                }
                // Needs the Car key: the ID comes from the car object, not the instanceID
                // argument.
                RaiseOnPaintMaterialValueChanged(car.GetInstanceID(), instantiatedMaterial);
            }
        }

        public override void DoDegrade(int index, object upgradable, int instanceID)
        {
            
        }
        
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
