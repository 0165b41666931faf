/*
 * Fills in the loaded car's name, details, logo and headline stats from the garage's car config
 * controller each time the view opens, and routes each upgrade category to the shared
 * PerformanceUpgradeView. Each button logs an analytics event and passes that category's data to
 * PerformanceUpgradeView through SetUpgradeData. It then hides this list and shows that view.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using FenteRel.Upgrades;
using FenteRel.CSD.Data;

namespace FenteRel.CSD.UI
{
    public class PerformanceUpgradeListView : View
    {
        [FoldoutGroup("Car Detail")]
        public TMP_Text carNameText;
        [FoldoutGroup("Car Detail")]
        public TMP_Text carDetailText;
        [FoldoutGroup("Car Detail")]
        public Image carLogoImage;
        [FoldoutGroup("Car Detail")]
        public TMP_Text topSpeedText;
        [FoldoutGroup("Car Detail")]
        public TMP_Text accelerationText;
        [FoldoutGroup("Car Detail")]
        public TMP_Text turboText;
        [FoldoutGroup("Car Detail")]
        public TMP_Text massText;

        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);

            SetCarDetails();
        }
        private void SetCarDetails()
        {
            carNameText.text = View.GarageCarManager.carConfigController.CarNameVisual;
            carDetailText.text = View.GarageCarManager.carConfigController.GetCarDetails();
            carLogoImage.sprite = View.GarageCarManager.carConfigController.CarLogo;


            // The <size=20> tag is TextMeshPro rich text that draws the unit smaller; speed is
            // rounded to a whole number, so 241.6 shows as 242 followed by /kph.
            topSpeedText.text = Mathf.RoundToInt(View.GarageCarManager.carConfigController.CarSpecification.TopSpeed) + "<size=20>/kph";
            // Acceleration keeps two decimals and the turbo ratio is rounded to the nearest
            // integer; mass is appended as it is, with a smaller kg label.
            accelerationText.text = View.GarageCarManager.carConfigController.CarSpecification.Acceleration.ToString("F2");
            turboText.text = Mathf.RoundToInt(View.GarageCarManager.carConfigController.CarSpecification.TurboRatio).ToString();
            massText.text = View.GarageCarManager.carConfigController.CarSpecification.Mass + "<size=20> kg";

        }

        /// <summary>
        /// The upgrade data is handed over before ShowView, so the view already holds it when it
        /// appears.
        /// </summary>
        public void OnEngineUpgradeButton()
        {
            View.UnityAnalyticsManager.LogEvent("Engine Upgrade");
            EngineUpgrade engineUpgrade = View.GarageCarManager.carConfigController.EngineUpgrade;
            GarageUIManager.GetView<PerformanceUpgradeView>().SetUpgradeData(engineUpgrade);
            Hide(false);
            GarageUIManager.ShowView<PerformanceUpgradeView>();
        }

        public void OnTurboUpgradeButton()
        {
            View.UnityAnalyticsManager.LogEvent("Turbo Upgrade");
            TurboUpgrade turboUpgrade = View.GarageCarManager.carConfigController.TurboUpgrade;
            GarageUIManager.GetView<PerformanceUpgradeView>().SetUpgradeData(turboUpgrade);
            Hide(false);
            GarageUIManager.ShowView<PerformanceUpgradeView>();
        }

        public void OnTransmissionUpgradeButton()
        {
            View.UnityAnalyticsManager.LogEvent("Transmission Upgrade");
            TransmissionUpgrade transmissionUpgrade = View.GarageCarManager.carConfigController.TransmissionUpgrade;
            GarageUIManager.GetView<PerformanceUpgradeView>().SetUpgradeData(transmissionUpgrade);
            Hide(false);
            GarageUIManager.ShowView<PerformanceUpgradeView>();
        }

        public void OnIntakeUpgradeButton()
        {
            View.UnityAnalyticsManager.LogEvent("Intake Upgrade");
            IntakeUpgrade intakeUpgrade = View.GarageCarManager.carConfigController.IntakeUpgrade;
            GarageUIManager.GetView<PerformanceUpgradeView>().SetUpgradeData(intakeUpgrade);
            Hide(false);
            GarageUIManager.ShowView<PerformanceUpgradeView>();
        }

        /// <summary>
        /// Unlike the other buttons, this one passes the whole Engines array rather than a single
        /// upgrade category.
        /// </summary>
        public void OnInstallNewEngineButton()
        {
            View.UnityAnalyticsManager.LogEvent("Install Engine");
            GarageUIManager.GetView<PerformanceUpgradeView>().SetUpgradeData(View.GarageCarManager.carConfigController.Engines);

            Hide(false);
            GarageUIManager.ShowView<PerformanceUpgradeView>();
        }
    }
}
