/*
 * Hosts three paint panels (preset colors, free color, material) and shows one of them at a time,
 * opening on presets whenever it is shown. The panels call back into it: OnChangeColor and
 * OnChangeMaterial preview paint on the car by running its paint upgrades with a shared data
 * dictionary. SaveCarColorConfig and OnChangeMaterial commit the values to the car config
 * controller. Hiding it hides all three panels, which lets ColorSettingsView save its last picked
 * color.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    public class CarPaintView : View
    {
        public ColorSettingsView colorSettingsView;
        public MaterialSettingsView materialSettingsView;
        public PresetColorSettingsView presetColorSettingsView;

        /// <summary>
        /// Created in Start, so the change handlers need Start to have run; entries written by one
        /// call stay in it for later calls.
        /// </summary>
        private Dictionary<string, object> upgradeData;
        private Upgrades.VehiclePartUpgrade visualUpgrade;

        public override void Start()
        {
            upgradeData = new Dictionary<string, object>();
        }

        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);

            OnPresetButton();

            GlobalUIManager.GetView<TopBar>().Show(this,false);
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);

            // Each panel is hidden even if it was never shown; ColorSettingsView.Hide saves only
            // after its own Show, so this commits a pending color.
            colorSettingsView.Hide(false);
            materialSettingsView.Hide(false);
            presetColorSettingsView.Hide(false);
            GlobalUIManager.HideView<TopBar>();
        }

        /// <summary>
        /// Commits the color and keeps the stored material type, passed on as its string name.
        /// </summary>
        public void SaveCarColorConfig(Color color)
        {
            View.GarageCarManager.carConfigController.OnCarPaintValueChanged(color,
                View.GarageCarManager.carConfigController.carConfigData.materialType.ToString());
        }

        public void OnChangeMaterial(string materialName)
        {
            // Previews the material with the stored body color, then commits both, so a material
            // change is saved at once.
            visualUpgrade = View.GarageCarManager.carConfigController.carConfig.paintMaterialUpgrade;

            upgradeData["Car"] = View.GarageCarManager.carVariable.Value;
            upgradeData["MaterialName"] = materialName;
            upgradeData["Color"] = View.GarageCarManager.carConfigController.carConfigData.bodyColor;
            visualUpgrade.DoUpgrade(0, upgradeData,View.GarageCarManager.carConfigController.InstanceID);

            View.GarageCarManager.carConfigController.OnCarPaintValueChanged(View.GarageCarManager.carConfigController.carConfigData.bodyColor, materialName);
        }

        public void OnChangeColor(Color color)
        {
            // Only previews the color; it is committed later through SaveCarColorConfig when the
            // color panel hides.
            visualUpgrade = View.GarageCarManager.carConfigController.carConfig.paintColorUpgrade;

            upgradeData["Car"] = View.GarageCarManager.carVariable.Value;
            upgradeData["Color"] = color;
            visualUpgrade.DoUpgrade(0, upgradeData,View.GarageCarManager.carConfigController.InstanceID);
        }

        public void OnPaintButton()
        {
            materialSettingsView.Hide(false);
            presetColorSettingsView.Hide(false);
            
            colorSettingsView.Show(false);
        }

        /// <summary>
        /// Hiding colorSettingsView here commits any color picked there before the materials panel
        /// opens.
        /// </summary>
        public void OnMaterialsButton()
        {
            presetColorSettingsView.Hide(false);
            colorSettingsView.Hide(false);

            materialSettingsView.Show(false);
        }

        public void OnPresetButton()
        {
            materialSettingsView.Hide(false);
            colorSettingsView.Hide(false);

            presetColorSettingsView.Show(false);
        }
    }
}
