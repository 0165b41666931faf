/*
 * Drives the garage's car picker: a horizontal snap-scroll list with one element per car config,
 * plus the name, price, stat sliders and unlock or upgrade controls for the car being viewed. Show
 * binds each element to the config at the same index, scrolls to the saved car and, one second
 * later, starts listening to the scroll snap; Hide drops those listeners. When the scroll settles
 * on a different page, the stats are blanked and GarageCarManager is asked to load that car. Its
 * onFinalCarGenerated event then brings control back here to fill in the details, work out fully
 * upgraded ceilings for the sliders and animate them. DataManager.SelectedCarID is set here only
 * to unlocked cars, and leaving on a locked car either buys it or reloads the saved one.
 */
using UnityEngine;
using FenteRel.VPExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using FenteRel.CSD;
using FenteRel.CSD.Data;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Upper bounds for the stat sliders, which CalculateCarConfigData derives from the current
    /// car's engines and their upgrades. Shift time keeps both ends because the performance score
    /// counts a shorter shift as better, and the slider runs between the two.
    /// </summary>
    [Serializable]
    public class FullyUpgradedEngineData
    {
        public float maxPower;
        public float maxTurboTorque;
        public float maxGrip;
        public float minShiftTime;
        public float maxShiftTime;
        public float maxSpeed;
        public float maxAcceleration;
    }

    public class CarSelectionView : View
    {
        public GameObject carElementGO;
        public UnityEngine.UI.Extensions.HorizontalScrollSnap scrollSnap;
        public List<SelectableCarElement> carList = new List<SelectableCarElement>();

        /// <summary>
        /// When true, or when carList is empty, SetCarData destroys every list element and builds
        /// it again.
        /// </summary>
        public bool needToUpdateCarData = true;


        [FoldoutGroup("Car Details")]
        public TMP_Text carNameText;
        [FoldoutGroup("Car Details")]
        public TMP_Text carDetailText;
        [FoldoutGroup("Car Details")]
        public Image carLogoImage;
        [FoldoutGroup("Car Details")]
        public TMP_Text carPriceText;

        [FoldoutGroup("Sliders")]
        public Slider speedSlider;
        [FoldoutGroup("Sliders")]
        public Slider powerSlider;
        [FoldoutGroup("Sliders")]
        public Slider torqueSlider;
        [FoldoutGroup("Sliders")]
        public Slider shiftTimeSlider;
        [FoldoutGroup("Sliders")]
        public Slider accelerationSlider;
        [FoldoutGroup("Sliders")]
        public Slider performanceSlider;

        [FoldoutGroup("Slider Texts")]
        public TMP_Text speedText;
        [FoldoutGroup("Slider Texts")]
        public TMP_Text powerText;
        [FoldoutGroup("Slider Texts")]
        public TMP_Text torqueText;
        [FoldoutGroup("Slider Texts")]
        public TMP_Text shiftTimeText;
        [FoldoutGroup("Slider Texts")]
        public TMP_Text accelerationText;
        [FoldoutGroup("Slider Texts")]
        public TMP_Text performanceText;

        [FoldoutGroup("Tween Rect")]
        public com.FenteRel.DOTweenExtension.UITweenOdin upgradeRectTween;
        [FoldoutGroup("Tween Rect")]
        public com.FenteRel.DOTweenExtension.UITweenOdin unlockRectTween;
        [FoldoutGroup("Tween Rect")]
        public com.FenteRel.DOTweenExtension.UITweenOdin backButtonTween;
        [FoldoutGroup("Tween Rect")]
        public com.FenteRel.DOTweenExtension.UITweenOdin performanceRectTween;

        public FullyUpgradedEngineData upgradedEngineData;

        /// <summary>
        /// Index of the element currently highlighted; SetSelectedCarPreview deselects it before
        /// selecting a new one, and it starts at 0.
        /// </summary>
        private int prevSelectedIndex;
        /// <summary>
        /// Index of the car last requested for loading, or the saved car's index after Show;
        /// SetSelectedCarData skips a reload when the scroll settles on this same index.
        /// </summary>
        private int lastSelectedCar;
        /// <summary>
        /// Set from the car config controller each time onFinalCarGenerated fires; the unlock, back
        /// and analytics handlers all act on it.
        /// </summary>
        public CarConfig selectedCarConfig;

        GarageAudioManager m_GarageAudioManager;

        /// <summary>
        /// Looks up the manager on first use, and again whenever the cached reference tests false,
        /// which under Unity's object comparison includes a destroyed manager.
        /// </summary>
        public GarageAudioManager GarageAudio
        {
            get
            {
                if (!m_GarageAudioManager)
                {
                    m_GarageAudioManager = Manager.GetManager<GarageAudioManager>();
                }

                return m_GarageAudioManager;
            }
        }

        /// <summary>
        /// The subscription lasts from Start to OnDestroy, not from Show to Hide, so a car finished
        /// while this view is hidden still refreshes selectedCarConfig and its data; only the
        /// tweens and blur depend on Active.
        /// </summary>
        public override void Start()
        {
            GarageCarManager.onFinalCarGenerated += GarageCarManager_OnFinalCarGenerated;

        }

        public override void OnDestroy()
        {
            GarageCarManager.onFinalCarGenerated -= GarageCarManager_OnFinalCarGenerated;
        }

        /// <summary>
        /// Runs once GarageCarManager has built a car. Only an unlocked car is written to
        /// SelectedCarID, so browsing locked cars leaves the saved choice alone until one is
        /// bought. The chain then fills the details, computes the ceilings and ends in
        /// SetSliderData.
        /// </summary>
        private void GarageCarManager_OnFinalCarGenerated()
        {
            selectedCarConfig = View.GarageCarManager.carConfigController.carConfig;
            if (selectedCarConfig.carConfigData.isUnlocked)
            {
                View.DataManager.SelectedCarID = selectedCarConfig.id;
            }

            // Brings back the back button and performance panel that setSliderDataToZero tweened
            // out when loading began, but only while the view is showing.
            if(Active)
            {
                backButtonTween.PlayTweenIn();
                performanceRectTween.PlayTweenIn();
                GarageUIManager.GetView<UIBlurImageHelper>().EnableBlur(true, maskType);
            }

            View.UnityAnalyticsManager.LogEvent("Selected Car", selectedCarConfig.carName);
            SetSelectedItemData();
            CalculateCarConfigData();
        }

        /// <summary>
        /// Always returns false; OnBackButton itself hides the view and shows MainView, or opens
        /// the unlock prompt for a locked car.
        /// </summary>
        public override bool CanIGoBack()
        {
            OnBackButton();
            return false;
        }

        #region Main

        /// <summary>
        /// InitCarData works on the current carList, so SetCarData should have built it first;
        /// engine revving stays off while this view is up until OnStartEngine turns it back on.
        /// </summary>
        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            InitCarData();
            Manager.GetManager<GarageCarManager>().DisableEngineRavving();

            GlobalUIManager.GetView<TopBar>().Show(this);
       }

        /// <summary>
        /// RemoveAllListeners clears the listeners WaitAndAddScrollSnapListener added, so each Show
        /// attaches one fresh pair instead of stacking them.
        /// </summary>
        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            scrollSnap.OnSelectionChangeEndEvent.RemoveAllListeners();
            scrollSnap.OnSelectionPageChangedEvent.RemoveAllListeners();
            GlobalUIManager.HideView<TopBar>();
        }

        /// <summary>
        /// Rebuilt elements stay unbound until Show calls InitCarData.
        /// </summary>
        public void SetCarData()
        {
            if (needToUpdateCarData || carList.Count <= 0)
            {
                ClearUpgrageElements();
                InstantiateUpgrateItems();
            }
        }

        /// <summary>
        /// Spends the unlock price by adding its negative to the coin balance, marks and saves the
        /// car as unlocked, makes it the selected car and swaps the unlock panel for the upgrade
        /// panel. It does no balance check itself; both callers compare coins with unlockPrice
        /// before it can run.
        /// </summary>
        public void OnConfirmUnlockCar()
        {
            View.DataManager.currencies.AddCurrency(CurrencyType.Coin, -selectedCarConfig.carConfigData.unlockPrice);
            selectedCarConfig.carConfigData.isUnlocked = true;
            selectedCarConfig.carConfigData.SaveConfig();
            View.DataManager.SelectedCarID = selectedCarConfig.id;
            upgradeRectTween.PlayTweenIn();
            unlockRectTween.PlayTweenOut();
        }

        /// <summary>
        /// Declining the unlock prompt reloads the saved car, which undoes the locked preview, and
        /// returns to MainView.
        /// </summary>
        public void OnCancelUnlockCar()
        {
            SetLastSelectedCar();
            Hide(true);
            GarageUIManager.ShowView<MainView>();
        }

        /// <summary>
        /// Coins are checked here because this runs from the back-button prompt, which OnBackButton
        /// opens without a balance check. With too few coins the saved car is reloaded. Either way
        /// the view closes to MainView.
        /// </summary>
        public void OnConfirmUnlockCarAndBack()
        {
            if (View.DataManager.currencies.GetCurrency(CurrencyType.Coin) >= selectedCarConfig.carConfigData.unlockPrice)
            {
                OnConfirmUnlockCar();
            }
            else
            {
                GlobalUIManager.GetView<InfoPopup>().Show("INSUFFICIENT COIN DETAIL", "INSUFFICIENT COIN");
                SetLastSelectedCar();
            }
            Hide(true);
            GarageUIManager.ShowView<MainView>();
        }

        /// <summary>
        /// Reloads the car whose id is in SelectedCarID, which this view sets only for unlocked
        /// cars.
        /// </summary>
        void SetLastSelectedCar()
        {
            View.GarageCarManager.LoadSelectedCar(View.DataManager.SelectedCarID);
        }
        #endregion

        #region Init

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so the old objects linger briefly. The
        /// scroll snap's own child list is emptied separately, and the items it reports as removed
        /// are discarded.
        /// </summary>
        private void ClearUpgrageElements()
        {
            for (int i = 0; i < carList.Count; i++)
            {
                Destroy(carList[i].gameObject);
            }
            carList.Clear();

            scrollSnap.RemoveAllChildren(out var removedItems);
        }

        /// <summary>
        /// Creates one element per car config, so carList[i] lines up with carConfigs[i];
        /// InitCarData and SetSelectedCarData rely on that index match. Each copy of the template
        /// is activated, handed to the scroll snap and reset to unit scale after AddChild.
        /// </summary>
        void InstantiateUpgrateItems()
        {
            int totalCars = View.DataManager.carContainer.carConfigs.Count;

            for (int i = 0; i < totalCars; i++)
            {
                var selectableCarElement = Instantiate(carElementGO);
                selectableCarElement.SetActive(true);
                scrollSnap.AddChild(selectableCarElement);
                selectableCarElement.transform.localScale = Vector3.one;
                carList.Add(selectableCarElement.GetComponent<SelectableCarElement>());
            }
        }

        /// <summary>
        /// Binds each element to the config at its index and wires clicks to OnSelectItem, passing
        /// isReady as true for every element. It then moves to the saved car's page (an index of 3
        /// from GetIndexOfCar gives page 3), highlights that element and seeds lastSelectedCar, so
        /// settling there again triggers no reload. The stats animate with whatever ceilings
        /// upgradedEngineData held from its last calculation.
        /// </summary>
        void InitCarData()
        {
            for (int i = 0; i < carList.Count; i++)
            {
                var carConfig = View.DataManager.carContainer.carConfigs[i];
                carList[i].itemIndex = i;

                carList[i].SetConfig(carConfig.carNameShort, carConfig.carConfigData.unlockPrice, carConfig.PreviewSprite, true, carConfig.carConfigData.isUnlocked, OnSelectItem);

            }

            SetSliderData();

            lastSelectedCar = View.DataManager.carContainer.GetIndexOfCar(View.DataManager.SelectedCarID);
            scrollSnap.ChangePage(lastSelectedCar);
            SetSelectedCarPreview(lastSelectedCar);
            // Scroll listeners are attached one second later, so page events raised in that
            // second, including any from the ChangePage above, reach neither handler.
            StartCoroutine("WaitAndAddScrollSnapListener");
        }

        /// <summary>
        /// Does nothing when carIndex is past the end of the list, so prevSelectedIndex only moves
        /// to an existing element.
        /// </summary>
        void SetSelectedCarPreview(int carIndex)
        {
            if (carList.Count > carIndex)
            {
                carList[prevSelectedIndex].DeSelect();
                carList[carIndex].Select();
                prevSelectedIndex = carIndex;
            }
        }
        #endregion

        #region UpdateData
        /// <summary>
        /// Shows the unlock panel for a locked car and the upgrade panel for an unlocked one;
        /// OnConfirmUnlockCar flips them the same way after a purchase.
        /// </summary>
        void SetSelectedItemData()
        {
            carNameText.text = selectedCarConfig.carNameVisual;
            carDetailText.text = View.GarageCarManager.carConfigController.GetCarDetails();
            carLogoImage.sprite = View.GarageCarManager.carConfigController.CarLogo;
            carPriceText.text = selectedCarConfig.carConfigData.unlockPrice.ToString();

            if (selectedCarConfig.carConfigData.isUnlocked)
            {
                upgradeRectTween.PlayTweenIn();
                unlockRectTween.PlayTweenOut();
            }
            else
            {
                unlockRectTween.PlayTweenIn();
                upgradeRectTween.PlayTweenOut();
            }
        }

        /// <summary>
        /// Acts only for an index inside the list that differs from lastSelectedCar. It blanks the
        /// stats and requests the car by its config id; the rest happens when onFinalCarGenerated
        /// fires.
        /// </summary>
        void SetSelectedCarData(int carIndex)
        {
            if (carList.Count > carIndex && lastSelectedCar != carIndex)
            {
                lastSelectedCar = carIndex;
                setSliderDataToZero();
                View.GarageCarManager.LoadSelectedCar(View.DataManager.carContainer.carConfigs[carIndex].id);
            }
        }

        /// <summary>
        /// Clears the stats while a car loads: the back button and performance panel tween out, the
        /// blur switches to the bottom mask, and every slider and label reads 0 or -/-. The
        /// onFinalCarGenerated handler restores the panels, and SetSliderData refills the values.
        /// </summary>
        private void setSliderDataToZero()
        {
            backButtonTween.PlayTweenOut();
            performanceRectTween.PlayTweenOut();
            GarageUIManager.GetView<UIBlurImageHelper>().EnableBlur(true, MaskType.Bottom);


            speedSlider.value = 0;
            powerSlider.value = 0;
            torqueSlider.value = 0;
            shiftTimeSlider.value = 0;
            accelerationSlider.value = 0;
            performanceSlider.value = 0;
            speedText.text = "-/-";
            powerText.text = "-/-";
            torqueText.text = "-/-";
            shiftTimeText.text = "-/-";
            accelerationText.text = "-/-";
            performanceText.text = "-/-";
        }

        /// <summary>
        /// Sets the ceilings from upgradedEngineData, rounding speed, power and torque up to whole
        /// numbers (241.3 becomes 242) and acceleration to two decimals, then starts the fill
        /// animation by name. The ceilings must be in place first, because CalculateCarPerformance
        /// runs at the start of the animation and scales each stat against them.
        /// </summary>
        void SetSliderData()
        {
            VPVehicleSpecification carSpecifications = View.GarageCarManager.carConfigController.CarSpecification;

            speedSlider.maxValue = Mathf.CeilToInt(upgradedEngineData.maxSpeed);
            powerSlider.maxValue = Mathf.CeilToInt(upgradedEngineData.maxPower);
            torqueSlider.maxValue = Mathf.CeilToInt(upgradedEngineData.maxTurboTorque);
            shiftTimeSlider.minValue = upgradedEngineData.minShiftTime;
            shiftTimeSlider.maxValue = upgradedEngineData.maxShiftTime;
            accelerationSlider.maxValue = (float)Math.Round(upgradedEngineData.maxAcceleration, 2);

            StartCoroutine("SetSliderAnimation");

            carDetailText.text = View.GarageCarManager.carConfigController.GetCarDetails();
        }

        /// <summary>
        /// Scores the current car from 0 to 100. Each stat becomes a clamped 0–1 fraction of its
        /// slider range, with shift time inverted so a quicker shift scores higher, and the sum of
        /// the five fractions is mapped from 0–5 onto 0–100. For example, fractions of 0.8, 0.5,
        /// 0.6, 0.7 and 0.4 sum to 3.0, giving 60.
        /// </summary>
        private float CalculateCarPerformance()
        {
            VPVehicleSpecification carSpecifications = View.GarageCarManager.carConfigController.CarSpecification;

            float powerPer = Mathf.InverseLerp(powerSlider.minValue, powerSlider.maxValue, carSpecifications.MaxHorsePower);
            float torquePer = Mathf.InverseLerp(torqueSlider.minValue, torqueSlider.maxValue, carSpecifications.TurboRatio);
            float speedPer = Mathf.InverseLerp(speedSlider.minValue, speedSlider.maxValue, carSpecifications.TopSpeed);
            float accelerationPer = Mathf.InverseLerp(accelerationSlider.minValue, accelerationSlider.maxValue, carSpecifications.Acceleration);
            float shiftTimePer = 1 - Mathf.InverseLerp(shiftTimeSlider.minValue, shiftTimeSlider.maxValue, carSpecifications.GearShiftInterval);

               float totalPerfo = Mathf.InverseLerp(0, 5, (accelerationPer + powerPer + torquePer + speedPer + shiftTimePer)) * 100;
               

            return (float)Math.Round(totalPerfo, 2);
        }

        #endregion

        #region CalculateData

        /// <summary>
        /// Treats the first entry of the controller's Engines array as the base and the last as the
        /// top engine, so the array and every upgrade list read here must be non-empty. Power is
        /// the last engine's base horsepower plus the horsePower of every engine and intake upgrade
        /// item. Turbo is the last turbo item's ratio. maxShiftTime comes from the first engine's
        /// first transmission item, and minShiftTime from the last engine's last one.
        /// </summary>
        void CalculateCarConfigData()
        {
            VPVehicleSpecification carSpecifications = View.GarageCarManager.carConfigController.CarSpecification;

            int maxUpgradeIndex = View.GarageCarManager.carConfigController.Engines.Length - 1;
            FenteRel.Upgrades.Engine minEngine = View.GarageCarManager.carConfigController.Engines[0];
            FenteRel.Upgrades.Engine maxEngine = View.GarageCarManager.carConfigController.Engines[maxUpgradeIndex];

            upgradedEngineData = new FullyUpgradedEngineData();

            //Data from engine for max
            var engine = new VehiclePhysics.Engine();
            var engineSpecs = new VehiclePhysics.Engine.EngineSpecs();
            engine.settings = maxEngine.engine;
            // GetEngineSpecifications fills engineSpecs from the last engine's settings; its
            // maxPowerInHp is the base that the upgrade bonuses are added to.
            engine.GetEngineSpecifications(ref engineSpecs);

            upgradedEngineData.maxPower = engineSpecs.maxPowerInHp;
            upgradedEngineData.maxTurboTorque = maxEngine.turboUpgrade.items[maxEngine.turboUpgrade.items.Count - 1].turboRatio;
            upgradedEngineData.maxShiftTime = minEngine.transmissionUpgrade.items[0].transmission.shiftTime;
            upgradedEngineData.minShiftTime = maxEngine.transmissionUpgrade.items[maxEngine.transmissionUpgrade.items.Count - 1].transmission.shiftTime;
            upgradedEngineData.maxSpeed = maxEngine.topSpeed;

            //Power Calculation
            for (int i = 0; i < maxEngine.engineUpgrade.ItemCount; i++)
            {
                upgradedEngineData.maxPower += maxEngine.engineUpgrade.items[i].engine.horsePower;
            }

            for (int i = 0; i < maxEngine.intakeUpgrade.ItemCount; i++)
            {
                upgradedEngineData.maxPower += maxEngine.intakeUpgrade.items[i].intake.horsePower;
            }

            // Top speed is taken at the rev limiter, in the highest forward gear of the final
            // transmission item, on the largest tyre, and rounded to a whole number.
            int gearRatios = maxEngine.transmissionUpgrade.items[maxEngine.transmissionUpgrade.items.Count - 1].transmission.forwardGearRatios.Length;
            float lastGear = maxEngine.transmissionUpgrade.items[maxEngine.transmissionUpgrade.items.Count - 1].transmission.forwardGearRatios[gearRatios - 1];
            float maxWheelRadius = View.GarageCarManager.carConfigController.GetMaxWheelRadiusFromTyreList();
            upgradedEngineData.maxSpeed = (float)Math.Round(carSpecifications.GetTopSpeedAtRPM(maxEngine.engine.rpmLimiterMax, lastGear, maxWheelRadius));

            // The acceleration ceiling applies the full upgraded power at the speed reached at the
            // rev limiter in first gear of the first transmission item, on the smallest tyre.
            float firstGear = maxEngine.transmissionUpgrade.items[0].transmission.forwardGearRatios[0];
            float minWheelRadius = View.GarageCarManager.carConfigController.GetMinWheelRadiusFromTyreList();
            float speedAtFirstGear = carSpecifications.GetTopSpeedAtRPM(maxEngine.engine.rpmLimiterMax, firstGear, minWheelRadius);
            upgradedEngineData.maxAcceleration = carSpecifications.GetAccelerationAt(upgradedEngineData.maxPower, speedAtFirstGear);

            SetSliderData();
        }

        /// <summary>
        /// Fills every slider from 0 to the car's value over about half a second, since i grows by
        /// 2 per second. Lerp clamps i at 1, so the last frame lands on the exact values. Slider
        /// clamps each value to its own range, so the shift-time slider starts at its minValue
        /// rather than 0. Top speed is truncated to an int, while acceleration and shift time are
        /// rounded to two decimals.
        /// </summary>
        IEnumerator SetSliderAnimation()
        {
            VPVehicleSpecification specs = View.GarageCarManager.carConfigController.CarSpecification;
            float rate = 2;
            float i = 0;
            float acceleration = (float)Math.Round(specs.Acceleration, 2);
            float shiftTime = (float)Math.Round(specs.GearShiftInterval, 2);
            float performance = CalculateCarPerformance();
            int topSpeed = (int)specs.TopSpeed;

            while (i < 1)
            {
                i += rate * Time.deltaTime;
                speedSlider.value = Mathf.Lerp(0, topSpeed, i);
                powerSlider.value = Mathf.Lerp(0, specs.MaxHorsePower, i);
                torqueSlider.value = Mathf.Lerp(0, specs.TurboRatio, i);
                shiftTimeSlider.value = Mathf.Lerp(0, shiftTime, i);
                accelerationSlider.value = Mathf.Lerp(0, acceleration, i);
                performanceSlider.value = Mathf.Lerp(0, performance, i);

                speedText.text = speedSlider.value + "/" + speedSlider.maxValue;
                powerText.text = powerSlider.value + "/" + powerSlider.maxValue;
                torqueText.text = torqueSlider.value + "/" + torqueSlider.maxValue;
                shiftTimeText.text = shiftTimeSlider.value.ToString("F2") + "/" + shiftTimeSlider.maxValue.ToString("F2");

                accelerationText.text = accelerationSlider.value.ToString("F2") + "/" + accelerationSlider.maxValue.ToString("F2");
                performanceText.text = performanceSlider.value.ToString("F2") + "/" + performanceSlider.maxValue;
                // Yielding 0 resumes on the next frame, so the sliders and labels update once per
                // frame.
                yield return 0;
            }
        }
        #endregion

        #region ListenEvents
        IEnumerator WaitAndAddScrollSnapListener()
        {
            yield return new WaitForSeconds(1);
            scrollSnap.OnSelectionChangeEndEvent.AddListener(OnSelectionChangeEndEvent);
            scrollSnap.OnSelectionPageChangedEvent.AddListener(OnSelectionPageChangedEvent);
        }
        /// <summary>
        /// Only plays a sound and moves the highlight as pages change mid-scroll; the car loads
        /// from OnSelectionChangeEndEvent once the scroll settles.
        /// </summary>
        public void OnSelectionPageChangedEvent(int carIndex)
        {
            GarageAudio.PlayUpgradeSelectionSound();
            SetSelectedCarPreview(carIndex);
        }

        public void OnSelectionChangeEndEvent(int carIndex)
        {
            SetSelectedCarData(carIndex);
        }

        /// <summary>
        /// Bound to each element's click in InitCarData.
        /// </summary>
        public void OnSelectItem(int itemIndex)
        {
            scrollSnap.ChangePage(itemIndex);
            SetSelectedCarPreview(itemIndex);
        }
        #endregion

        #region OnClickButtons

        /// <summary>
        /// A locked car cannot be left without a choice: the prompt's OK tries to buy it, and
        /// Cancel reloads the saved car.
        /// </summary>
        public void OnBackButton()
        {
            if (selectedCarConfig.carConfigData.isUnlocked)
            {
                View.DataManager.SelectedCarID = selectedCarConfig.id;
                Hide(true);
                GarageUIManager.ShowView<MainView>();
            }
            else
            {
                GlobalUIManager.GetView<MessageView>().Show("DO YOU WANTS TO UNLOCK", "LOCKED", onOk: OnConfirmUnlockCarAndBack, onCancel: OnCancelUnlockCar);
            }
        }

        /// <summary>
        /// The analytics event is skipped when no config is set, but navigation goes ahead
        /// regardless.
        /// </summary>
        public void OnUpgradeButton()
        {
            if (selectedCarConfig)
            {
                View.UnityAnalyticsManager.LogEvent("Upgrade Car", selectedCarConfig.carName);
            }
            GarageUIManager.ShowView<UpgradeSelectionView>();
            Hide(false);
        }

        public void OnUnlockButton()
        {
            if (View.DataManager.currencies.GetCurrency(CurrencyType.Coin) >= selectedCarConfig.carConfigData.unlockPrice)
            {
                GlobalUIManager.GetView<MessageView>().Show("DO YOU WANTS TO UNLOCK", "LOCKED", onOk: OnConfirmUnlockCar);
            }
            else
            {
                GlobalUIManager.GetView<InfoPopup>().Show("INSUFFICIENT COIN DETAIL", "INSUFFICIENT COIN");
            }
        }

        public void OnTestDriveButton()
        {
            if (selectedCarConfig)
            {
                View.UnityAnalyticsManager.LogEvent("Test Drive Car", selectedCarConfig.carName);
            }
            Manager.SceneManager.LoadTestDriveScene();
            Hide(false);
        }

        /// <summary>
        /// Hides the view and turns engine revving back on after Show disabled it.
        /// </summary>
        public void OnStartEngine()
        {
            Hide(false);
            Manager.GetManager<GarageCarManager>().EnableEngineRavving();
        }

        #endregion
    }
}
