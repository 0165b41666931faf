/*
 * Runs the garage screen for buying performance parts: engines, engine upgrades, turbo,
 * transmission and intake levels, each shown as a card in a horizontal snap scroller. A
 * SetUpgradeData overload must run before Show. It rebuilds the cards and sets
 * currentUpgradeLevel, which Show's InitUpgradeData uses to page to the next buyable card.
 * Selecting a card previews its effect as deltas on stat sliders measured from the installed
 * values. Selection state lives in lastSelectedIndex and currentUpgradeLevel, which every step
 * reads and rewrites. Purchases and engine unlocks pass through a confirmation dialog, then a coin
 * or key payment, then the car config controller.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using FenteRel.CSD.Data;
using FenteRel.CSD.Utility;
using FenteRel.Upgrades;
using FenteRel.VPExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace FenteRel.CSD.UI
{
    public class PerformanceUpgradeView : View
    {
        /// <summary>
        /// Template cloned once per card. Each clone is activated right after Instantiate, so the
        /// template itself can stay inactive.
        /// </summary>
        public GameObject upgradeElementGO;
        public HorizontalScrollSnap scrollSnap;
        public List<Sprite> upgradeSpriteList;
        /// <summary>
        /// Cards in scroller order. Index i is the item index, the scroller page and the level
        /// number compared against currentUpgradeLevel.
        /// </summary>
        public List<SelectablePerformanceUpgradeElement> upgradeList = new List<SelectablePerformanceUpgradeElement>();

        /// <summary>
        /// Copied from the selected card's own install price text on every selection.
        /// </summary>
        public TMP_Text upgradePriceText;
        /// <summary>
        /// Holds the engine unlock total as bare digits. OnUnlockUpgrade and both engine-unlock
        /// confirm handlers parse it back with Convert.ToInt64, so it must hold a number whenever
        /// they run.
        /// </summary>
        public TMP_Text unlockPriceText;

        /// <summary>
        /// The ranges of these sliders are set by SetMaxUpgradeCarDataToSliders, and
        /// CalculateCarPerformance scores every stat against those ranges.
        /// </summary>
        public PerformanceUpgradeSliderItem powerSlider;
        public PerformanceUpgradeSliderItem torqueSlider;
        public PerformanceUpgradeSliderItem performanceSlider;
        public PerformanceUpgradeSliderItem shiftTimeSlider;
        public PerformanceUpgradeSliderItem speedSlider;
        public PerformanceUpgradeSliderItem accelerationSlider;
        public PerformanceUpgradeSliderItem transmissionAccelerationSlider;

        public com.FenteRel.DOTweenExtension.UITweenOdin unlockButtonTween;
        public com.FenteRel.DOTweenExtension.UITweenOdin upgradeButtonTween;
        /// <summary>
        /// Played in place of the two buttons when the selected card is Disabled or Locked.
        /// disableContent and lockedContent show which of the two it is.
        /// </summary>
        public com.FenteRel.DOTweenExtension.UITweenOdin disableUpgradeTween;

        public GameObject disableContent, lockedContent;

        public CustomButton upgradeButton;
        public CustomButton unlockButton;

        /// <summary>
        /// Redrawn with the selected card's gear ratios only while the transmission panel is
        /// enabled.
        /// </summary>
        public GearboxDrawer gearBoxDrawer;

        public CanvasGroup otherUpgradeInfoPanel;
        public CanvasGroup transmissionUpgradeInfoPanel;

        /// <summary>
        /// Card currently highlighted. SetSelectedUpgradeData deselects it before moving on, and
        /// purchases, unlocks and engine visuals all act on this index.
        /// </summary>
        private int lastSelectedIndex = 0;
        private bool isFinalValue = false;
        /// <summary>
        /// Installed level plus one, so it is the index of the next card to buy. UnlockPartUpgrade
        /// advances it after a successful purchase.
        /// </summary>
        private int currentUpgradeLevel = 0;
        /// <summary>
        /// Kept so UnlockPartUpgrade can recompute each engine card's power delta after a new
        /// engine changes the car's horsepower.
        /// </summary>
        private Engine[] engines;

        private EngineUpgrade engineUpgrade;
        private TurboUpgrade turboUpgrade;
        private TransmissionUpgrade transmissionUpgrade;
        private IntakeUpgrade intakeUpgrade;

        private GarageAudioManager m_GarageAudioManager;

        /// <summary>
        /// The flag has no backing field. It is read back from the transmission panel's
        /// interactable state, and setting it shows one panel and hides the other.
        /// </summary>
        public bool EnableTransmissionInfo
        {
            get
            {
                return transmissionUpgradeInfoPanel.interactable;
            }
            set
            {
                otherUpgradeInfoPanel.alpha = value ? 0 : 1;
                transmissionUpgradeInfoPanel.alpha = value ? 1 : 0;
                otherUpgradeInfoPanel.interactable = !value;
                transmissionUpgradeInfoPanel.interactable = value;
            }
        }

        /// <summary>
        /// Looks up the manager lazily and caches it. Unity's overloaded bool check treats a
        /// destroyed manager as missing, so the lookup runs again in that case.
        /// </summary>
        public GarageAudioManager GarageAudio
        {
            get
            {
                if (!m_GarageAudioManager) { m_GarageAudioManager = Manager.GetManager<GarageAudioManager>(); }
                return m_GarageAudioManager;
            }
        }

        /// <summary>
        /// InitUpgradeData relies on upgradeList and currentUpgradeLevel from an earlier
        /// SetUpgradeData call. The refresh subscription keeps the sliders in step with spec
        /// changes while the view is open.
        /// </summary>
        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            View.GarageCarManager.carVariable.Value.GetComponent<VPVehicleSpecification>().onRefreshCarSpecifications += PerformanceUpgradeView_onRefreshCarSpecifications;
            Manager.GetManager<GarageAudioManager>().SetDuckVolumeEffect();
            InitUpgradeData();
            this.GlobalUIManager.GetView<TopBar>().Show(this);
        }

        /// <summary>
        /// Unsubscribes the same handler Show added and snaps the button tweens out with zero
        /// duration.
        /// </summary>
        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            View.GarageCarManager.carVariable.Value.GetComponent<VPVehicleSpecification>().onRefreshCarSpecifications -= PerformanceUpgradeView_onRefreshCarSpecifications;
            Manager.GetManager<GarageAudioManager>().SetNormalEffect();
            upgradeButtonTween.PlayTweenOut(0);
            disableUpgradeTween.PlayTweenOut(0);
            this.GlobalUIManager.HideView<TopBar>();

            // When engines were being browsed, the car's engine visual goes back to the installed
            // engine. The browsed index is passed as the previous one and the installed index
            // becomes lastSelectedIndex, which is what ShowVisualOfEngine reads.
            if (selectedUpgrade is Engine)
            {
                int currentIndex = lastSelectedIndex;
                lastSelectedIndex = View.GarageCarManager.carConfigController.carConfigData.installedEngineIndex;
                ShowVisualOfEngine(currentIndex);
            }
        }

        /// <summary>
        /// The category on screen. The `is Engine` and other type tests below pick the
        /// category-specific branches.
        /// </summary>
        public Upgrade selectedUpgrade;

        /// <summary>
        /// The first engine stands in as the category marker, so the array must not be empty. Old
        /// cards are cleared first so indices restart at 0.
        /// </summary>
        public void SetUpgradeData(Engine[] engines)
        {
            this.selectedUpgrade = engines[0];
            ClearUpgrageElements();
            this.engines = engines;
            InstantiateUpgrateItems(engines);
            EnableTransmissionInfo = false;
        }

        public void SetUpgradeData(EngineUpgrade upgrade)
        {
            this.selectedUpgrade = upgrade;
            ClearUpgrageElements();
            engineUpgrade = upgrade;
            InstantiateUpgrateItems(engineUpgrade);
            EnableTransmissionInfo = false;
        }

        public void SetUpgradeData(TurboUpgrade upgrade)
        {
            this.selectedUpgrade = upgrade;
            ClearUpgrageElements();
            turboUpgrade = upgrade;
            InstantiateUpgrateItems(turboUpgrade);
            EnableTransmissionInfo = false;
        }

        /// <summary>
        /// Only the transmission category enables the transmission panel. That also makes
        /// SetSelectedObjectSliderData recompute shift time and acceleration from the card's gear
        /// ratios.
        /// </summary>
        public void SetUpgradeData(TransmissionUpgrade upgrade)
        {
            this.selectedUpgrade = upgrade;
            ClearUpgrageElements();
            transmissionUpgrade = upgrade;
            InstantiateUpgrateItems(transmissionUpgrade);
            EnableTransmissionInfo = true;
        }

        public void SetUpgradeData(IntakeUpgrade upgrade)
        {
            this.selectedUpgrade = upgrade;
            ClearUpgrageElements();
            intakeUpgrade = upgrade;
            InstantiateUpgrateItems(intakeUpgrade);
            EnableTransmissionInfo = false;
        }

        /// <summary>
        /// Sets each stat's upper bound from the fully upgraded data, so bars and performance marks
        /// are fractions of the best reachable values. Power, torque and speed bounds are rounded
        /// up to whole units and acceleration to 2 decimals. The performance slider spans 0 to 100,
        /// matching the percentage CalculateCarPerformance returns.
        /// </summary>
        public void SetMaxUpgradeCarDataToSliders(FullyUpgradedEngineData upgradedEngineData)
        {
            powerSlider.currentValueSlider.maxValue = Mathf.CeilToInt(upgradedEngineData.maxPower);
            torqueSlider.currentValueSlider.maxValue = Mathf.CeilToInt(upgradedEngineData.maxTurboTorque);

            performanceSlider.currentValueSlider.minValue = 0f;
            performanceSlider.currentValueSlider.maxValue = 100f;

            shiftTimeSlider.currentValueSlider.minValue = upgradedEngineData.minShiftTime;
            shiftTimeSlider.currentValueSlider.maxValue = upgradedEngineData.maxShiftTime;

            speedSlider.currentValueSlider.maxValue = Mathf.CeilToInt(upgradedEngineData.maxSpeed);

            accelerationSlider.currentValueSlider.maxValue = (float)Math.Round(upgradedEngineData.maxAcceleration, 2);
            transmissionAccelerationSlider.currentValueSlider.maxValue = (float)Math.Round(upgradedEngineData.maxAcceleration, 2);
        }

        /// <summary>
        /// Destroys the card objects and also detaches every child from the scroller, so the page
        /// count matches the new cards that are added next.
        /// </summary>
        private void ClearUpgrageElements()
        {
            for (int i = 0; i < upgradeList.Count; i++)
            {
                Destroy(upgradeList[i].gameObject);
            }
            upgradeList.Clear();
            GameObject[] removedChildren;
            scrollSnap.RemoveAllChildren(out removedChildren);
        }

        /// <summary>
        /// Builds one card per engine. Any engine before currentUpgradeLevel is Disabled and every
        /// later one is Open, so engines are never Locked, unlike the other categories.
        /// </summary>
        private void InstantiateUpgrateItems(Engine[] engines)
        {
            currentUpgradeLevel = View.GarageCarManager.carConfigController.EngineLevel + 1;
            isFinalValue = false;
            CarConfigData carConfigData = View.GarageCarManager.carConfigController.carConfigData;
            for (int i = 0; i < engines.Length; i++)
            {
                GameObject cardObject = Instantiate(upgradeElementGO);
                cardObject.SetActive(true);
                scrollSnap.AddChild(cardObject);
                cardObject.transform.localScale = Vector3.one;
                var card = cardObject.GetComponent<SelectablePerformanceUpgradeElement>();
                PerformanceUpgradeCardCofigurations cardConfig = new PerformanceUpgradeCardCofigurations();
                // Card text always uses the "en" entry of each localized text.
                cardConfig.itemName = engines[i].engineName.text["en"];
                cardConfig.itemDetails = engines[i].engineDetail.text["en"];
                // Engines at or below lastInstalledEngineIndex have been paid for once, so their
                // cards show an empty price.
                cardConfig.itemPrice = carConfigData.lastInstalledEngineIndex >= i ? new UpgradeCurrency() : engines[i].currency;
                cardConfig.upgrade = engines[i];
                // Shows power as a change from the car's current maximum. For example, a 300 HP
                // engine on a car at 250 HP shows +50, the installed engine shows 0 and weaker
                // engines show negative values.
                cardConfig.powerUpgradeValue = engines[i].thisEngineHP - View.GarageCarManager.carConfigController.CarSpecification.MaxHorsePower;
                cardConfig.torqueUpgradeValue = 0;
                cardConfig.shiftTimeUpgradeValue = engines[i].defaultShiftInterval;
                cardConfig.speedUpgradeValue = engines[i].topSpeed;
                cardConfig.itemIndex = i;
                // Engine sprites are looked up by the engine's name, while the other categories
                // use the card index.
                card.SetConfig(cardConfig, View.GarageCarManager.commonSpriteContainer.engineSprites[engines[i].name], OnSelectUpgradeItem);
                card.SetState(currentUpgradeLevel > i ? UpgradeItemState.Disabled : UpgradeItemState.Open);
                upgradeList.Add(card);
            }
        }

        /// <summary>
        /// Builds one card per engine upgrade level. Power and speed are increments per level,
        /// which SetSelectedObjectSliderData adds up across levels.
        /// </summary>
        private void InstantiateUpgrateItems(EngineUpgrade engineUpgrade)
        {
            currentUpgradeLevel = View.GarageCarManager.carConfigController.EngineUpgradeLevel + 1;
            isFinalValue = false;
            for (int i = 0; i < engineUpgrade.ItemCount; i++)
            {
                GameObject cardObject = Instantiate(upgradeElementGO);
                cardObject.SetActive(true);
                scrollSnap.AddChild(cardObject);
                cardObject.transform.localScale = Vector3.one;
                var card = cardObject.GetComponent<SelectablePerformanceUpgradeElement>();
                PerformanceUpgradeCardCofigurations cardConfig = new PerformanceUpgradeCardCofigurations();
                cardConfig.itemName = engineUpgrade.items[i].name.text["en"];
                cardConfig.itemDetails = engineUpgrade.items[i].details.text["en"];
                cardConfig.itemPrice = engineUpgrade.items[i].currency;
                cardConfig.upgrade = engineUpgrade;
                cardConfig.powerUpgradeValue = engineUpgrade.items[i].engine.horsePower;
                cardConfig.torqueUpgradeValue = 0;
                cardConfig.shiftTimeUpgradeValue = 0;
                cardConfig.speedUpgradeValue = engineUpgrade.items[i].engine.speedLimit;
                cardConfig.itemIndex = i;
                card.SetConfig(cardConfig, View.GarageCarManager.commonSpriteContainer.engineUpgradeSprites[i], OnSelectUpgradeItem);
                // State rule shared by the level categories. With installed level 1,
                // currentUpgradeLevel is 2, so cards 0 and 1 are Disabled, card 2 is Open and
                // cards 3 and up are Locked.
                card.SetState(currentUpgradeLevel == i ? UpgradeItemState.Open : (i < currentUpgradeLevel ? UpgradeItemState.Disabled : UpgradeItemState.Locked));
                upgradeList.Add(card);
            }
        }

        /// <summary>
        /// Turbo cards carry the item's absolute turbo ratio in torqueUpgradeValue. The preview
        /// subtracts the current torque slider value from it.
        /// </summary>
        private void InstantiateUpgrateItems(TurboUpgrade turboUpgrade)
        {
            currentUpgradeLevel = View.GarageCarManager.carConfigController.TurboUpgradeLevel + 1;
            isFinalValue = true;
            for (int i = 0; i < turboUpgrade.ItemCount; i++)
            {
                GameObject cardObject = Instantiate(upgradeElementGO);
                cardObject.SetActive(true);
                scrollSnap.AddChild(cardObject);
                cardObject.transform.localScale = Vector3.one;
                var card = cardObject.GetComponent<SelectablePerformanceUpgradeElement>();
                PerformanceUpgradeCardCofigurations cardConfig = new PerformanceUpgradeCardCofigurations();
                cardConfig.itemName = turboUpgrade.items[i].name.text["en"];
                cardConfig.itemDetails = turboUpgrade.items[i].details.text["en"];
                cardConfig.itemPrice = turboUpgrade.items[i].currency;
                cardConfig.upgrade = turboUpgrade;
                cardConfig.powerUpgradeValue = 0;
                cardConfig.torqueUpgradeValue = turboUpgrade.items[i].turboRatio;
                cardConfig.shiftTimeUpgradeValue = 0;
                cardConfig.itemIndex = i;
                card.SetConfig(cardConfig, View.GarageCarManager.commonSpriteContainer.turboUpgradeSprites[i], OnSelectUpgradeItem);
                card.SetState(currentUpgradeLevel == i ? UpgradeItemState.Open : (i < currentUpgradeLevel ? UpgradeItemState.Disabled : UpgradeItemState.Locked));
                upgradeList.Add(card);
            }
        }

        /// <summary>
        /// Shift time is the item's absolute value. The gear ratios are stored only on transmission
        /// cards, for the gearbox drawer and the first-gear acceleration preview.
        /// </summary>
        private void InstantiateUpgrateItems(TransmissionUpgrade transmissionUpgrade)
        {
            currentUpgradeLevel = View.GarageCarManager.carConfigController.TransmissionUpgradeLevel + 1;
            isFinalValue = true;
            for (int i = 0; i < transmissionUpgrade.ItemCount; i++)
            {
                GameObject cardObject = Instantiate(upgradeElementGO);
                cardObject.SetActive(true);
                scrollSnap.AddChild(cardObject);
                cardObject.transform.localScale = Vector3.one;
                var card = cardObject.GetComponent<SelectablePerformanceUpgradeElement>();
                PerformanceUpgradeCardCofigurations cardConfig = new PerformanceUpgradeCardCofigurations();
                cardConfig.itemName = transmissionUpgrade.items[i].name.text["en"];
                cardConfig.itemDetails = transmissionUpgrade.items[i].details.text["en"];
                cardConfig.itemPrice = transmissionUpgrade.items[i].currency;
                cardConfig.upgrade = transmissionUpgrade;
                cardConfig.powerUpgradeValue = 0;
                cardConfig.torqueUpgradeValue = 0;
                cardConfig.shiftTimeUpgradeValue = transmissionUpgrade.items[i].transmission.shiftTime;
                cardConfig.forwardGearRatios = transmissionUpgrade.items[i].transmission.forwardGearRatios;
                cardConfig.speedUpgradeValue = 0;
                cardConfig.itemIndex = i;
                card.SetConfig(cardConfig, View.GarageCarManager.commonSpriteContainer.transmissionUpgradeSprites[i], OnSelectUpgradeItem);
                card.SetState(currentUpgradeLevel == i ? UpgradeItemState.Open : (i < currentUpgradeLevel ? UpgradeItemState.Disabled : UpgradeItemState.Locked));
                upgradeList.Add(card);
            }
        }

        /// <summary>
        /// Builds intake cards the same way as engine upgrades, with per-level horsepower and speed
        /// increments.
        /// </summary>
        private void InstantiateUpgrateItems(IntakeUpgrade intakeUpgrade)
        {
            currentUpgradeLevel = View.GarageCarManager.carConfigController.IntakeUpgradeLevel + 1;
            isFinalValue = false;
            for (int i = 0; i < intakeUpgrade.ItemCount; i++)
            {
                GameObject cardObject = Instantiate(upgradeElementGO);
                cardObject.SetActive(true);
                scrollSnap.AddChild(cardObject);
                cardObject.transform.localScale = Vector3.one;
                var card = cardObject.GetComponent<SelectablePerformanceUpgradeElement>();
                PerformanceUpgradeCardCofigurations cardConfig = new PerformanceUpgradeCardCofigurations();
                cardConfig.itemName = intakeUpgrade.items[i].name.text["en"];
                cardConfig.itemDetails = intakeUpgrade.items[i].details.text["en"];
                cardConfig.itemPrice = intakeUpgrade.items[i].currency;
                cardConfig.upgrade = intakeUpgrade;
                cardConfig.powerUpgradeValue = intakeUpgrade.items[i].intake.horsePower;
                cardConfig.torqueUpgradeValue = 0;
                cardConfig.shiftTimeUpgradeValue = 0;
                cardConfig.speedUpgradeValue = intakeUpgrade.items[i].intake.speedLimit;
                cardConfig.itemIndex = i;
                card.SetConfig(cardConfig, View.GarageCarManager.commonSpriteContainer.intakeUpgradeSprites[i], OnSelectUpgradeItem);
                card.SetState(currentUpgradeLevel == i ? UpgradeItemState.Open : (i < currentUpgradeLevel ? UpgradeItemState.Disabled : UpgradeItemState.Locked));
                upgradeList.Add(card);
            }
        }

        /// <summary>
        /// Writes the car's installed values into the sliders. These are the baseline that every
        /// preview delta is measured against.
        /// </summary>
        private void SetupCarData()
        {
            VPVehicleSpecification specification = View.GarageCarManager.carConfigController.CarSpecification;
            powerSlider.CurrentValue = Mathf.RoundToInt(specification.MaxHorsePower);
            torqueSlider.CurrentValue = Mathf.RoundToInt(specification.TurboRatio);
            shiftTimeSlider.CurrentValue = (float)Math.Round(specification.GearShiftInterval, 2);
            speedSlider.CurrentValue = Mathf.RoundToInt(specification.TopSpeed);
            // Acceleration is taken at first gear's top speed at the limiter RPM, using the
            // smallest tyre radius. SetSelectedObjectSliderData repeats the same steps, so
            // differences come only from the previewed change.
            float wheelRadius = View.GarageCarManager.carConfigController.GetMinWheelRadiusFromTyreList();
            float ratio = specification.ForwardGearRatios[0];
            float speed = specification.GetTopSpeedAtRPM(specification.LimiterRPM, ratio, wheelRadius);
            float acceleration = specification.GetAccelerationAt(specification.MaxHorsePower, speed);
            accelerationSlider.CurrentValue = (float)Math.Round(acceleration, 2);
            transmissionAccelerationSlider.CurrentValue = accelerationSlider.CurrentValue;
            // Runs last because CalculateCarPerformance reads the values just written to the other
            // sliders.
            performanceSlider.CurrentValue = CalculateCarPerformance();
        }

        /// <summary>
        /// Pages to the next buyable card, or to the last card once every level is bought. For
        /// example, with 4 cards and currentUpgradeLevel 4 it pages to 3.
        /// </summary>
        private void InitUpgradeData()
        {
            if (upgradeList.Count > currentUpgradeLevel)
            {
                lastSelectedIndex = currentUpgradeLevel;
                scrollSnap.ChangePage(currentUpgradeLevel);
            }
            else
            {
                lastSelectedIndex = currentUpgradeLevel - 1;
                scrollSnap.ChangePage(currentUpgradeLevel - 1);
            }

            SetupCarData();
            // Reset after paging so OnUpgradeSelected deselects the previously installed card (the
            // first card when none is installed yet) and treats the level card as a fresh
            // selection; SetupCarData must run first so the sliders hold the installed values
            // before the preview deltas are drawn.
            lastSelectedIndex = Mathf.Max(currentUpgradeLevel - 1, 0);
            // SetSelectedUpgradeData ignores indices past the end. When every card is bought, this
            // call therefore only plays the selection sound and refreshes the engine visual.
            OnUpgradeSelected(currentUpgradeLevel);
        }

        /// <summary>
        /// Adds up the coin prices of items whose index is strictly above uLevel. With prices 100,
        /// 200, 300 and 400 and uLevel 1, the result is 300 + 400 = 700. A uLevel of -1 counts
        /// every item, and an empty array gives 0.
        /// </summary>
        private long GetRemainingUpgradePriceCount(int uLevel, UpgradeItem[] items)
        {
            long remainingPrice = 0;
            for (int j = 0; j < items.Length; j++)
            {
                if (j > uLevel)
                {
                    remainingPrice += items[j].currency.GetCoins();
                }
            }

            return remainingPrice;
        }
        /// <summary>
        /// Total shown to unlock engine upgradeIndex. For each earlier engine it adds that engine's
        /// price if it lies beyond lastInstalledEngineIndex, plus every unbought level on its four
        /// upgrade tracks. The selected engine's own price is not included, and index 0 costs 0.
        /// For example, index 2 with engine 0 installed adds engine 1's price plus the remaining
        /// upgrades of engines 0 and 1.
        /// </summary>
        private long GetEngineUnlockAmount(int upgradeIndex)
        {
            int currentCarID = (int)View.DataManager.SelectedCarID;
            CarConfig carConfig = View.GarageCarManager.carConfigController.carConfig;
            CarConfigData carConfigData = View.GarageCarManager.carConfigController.carConfigData;
            int lastInstalledEngineIndex = carConfigData.lastInstalledEngineIndex;
            long requiredAmount = 0;

            // Iterates carConfig.engine and carConfigData.engineData in parallel, so both must hold at
            // least upgradeIndex entries.
            for (int i = 0; i < upgradeIndex; i++)
            {
                var engine = carConfig.engine[i];
                var engineData = carConfigData.engineData[i];
                if (lastInstalledEngineIndex < i)
                {
                    UpgradeCurrency eCurrency = engine.currency;
                    requiredAmount += eCurrency.GetCoins();
                }

                requiredAmount += GetRemainingUpgradePriceCount(engineData.engineUpgrade, engine.engineUpgrade.items.ToArray());
                requiredAmount += GetRemainingUpgradePriceCount(engineData.intakeUpgrade, engine.intakeUpgrade.items.ToArray());
                requiredAmount += GetRemainingUpgradePriceCount(engineData.transmissionUpgrade, engine.transmissionUpgrade.items.ToArray());
                requiredAmount += GetRemainingUpgradePriceCount(engineData.turboUpgrade, engine.turboUpgrade.items.ToArray());
            }

            return requiredAmount;
        }



        /// <summary>
        /// Does nothing for an index past the last card. The previous card is deselected before
        /// lastSelectedIndex is overwritten, so lastSelectedIndex must still name the old highlight
        /// when this is entered.
        /// </summary>
        private void SetSelectedUpgradeData(int upgradeIndex)
        {
            if (upgradeList.Count > upgradeIndex)
            {
                upgradeList[lastSelectedIndex].DeSelect();
                SetSelectedObjectSliderData(upgradeIndex);

                upgradePriceText.text = upgradeList[upgradeIndex].installPriceText.text;
                
                upgradeList[upgradeIndex].Select();
                lastSelectedIndex = upgradeIndex;
                CarConfigData carConfigData = View.GarageCarManager.carConfigController.carConfigData;

                // The upgrade button is offered for an Open card, or for an engine that was
                // installed before but is not installed now. The second case lets the player
                // switch back to an engine they already own.
                if (upgradeList[upgradeIndex].state == UpgradeItemState.Open 
                    || (selectedUpgrade is Engine && carConfigData.lastInstalledEngineIndex >= upgradeIndex && carConfigData.installedEngineIndex != upgradeIndex))
                {
                    if(selectedUpgrade is Engine)
                    {
                        var engineData = carConfigData.engineData[upgradeIndex];
                        // A locked engine shows the unlock button with its computed price and
                        // returns early, so the upgrade-button setup below never runs for it.
                        if (!engineData.isUnlocked)
                        {
                            // blocksRaycasts is switched together with the tweens so that only the
                            // visible button receives clicks.
                            unlockButtonTween.GetComponent<CanvasGroup>().blocksRaycasts = true;
                            upgradeButtonTween.GetComponent<CanvasGroup>().blocksRaycasts = false;
                            unlockButtonTween.PlayTweenIn();
                            upgradeButtonTween.PlayTweenOut();
                            disableUpgradeTween.PlayTweenOut(0);
                            unlockButton.interactable = true;
                            upgradeButton.interactable = false;

                            unlockPriceText.text = GetEngineUnlockAmount(upgradeIndex).ToString();
                            Debug.Log("Upgrade Index : " + upgradeIndex + " Required Amount" + GetEngineUnlockAmount(upgradeIndex));
                            return;
                        }
                        
                    }

                    // The upgrade button is shown and the unlock button is hidden.
                    unlockButtonTween.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    upgradeButtonTween.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    unlockButtonTween.PlayTweenOut();
                    upgradeButtonTween.PlayTweenIn();
                    disableUpgradeTween.PlayTweenOut(0);
                    upgradeButton.interactable = true;
                    unlockButton.interactable = false;
                }
                else
                {
                    // Covers Disabled (already bought) and Locked (beyond the next level) cards.
                    // Both buttons are hidden and the disable panel shows which state applies.
                    unlockButtonTween.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    upgradeButtonTween.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    unlockButtonTween.PlayTweenOut();
                    upgradeButtonTween.PlayTweenOut(0);
                    disableUpgradeTween.PlayTweenIn();
                    disableContent.SetActive(upgradeList[upgradeIndex].state == UpgradeItemState.Disabled);
                    lockedContent.SetActive(upgradeList[upgradeIndex].state == UpgradeItemState.Locked);
                    unlockButton.interactable = false;
                    upgradeButton.interactable = false;
                }
            }
        }

        /// <summary>
        /// Computes preview deltas relative to the installed card at currentUpgradeLevel - 1, which
        /// itself gets all-zero deltas.
        /// </summary>
        public void SetSelectedObjectSliderData( int index)
        {
            Debug.Log("index" + index + " - " + currentUpgradeLevel);
            float powerValue = 0;
            float torqueValue = 0;
            float shiftValue = 0;
            float speedTotal = 0;

            // Forward case: adds increments from the next level through index. With
            // currentUpgradeLevel 1, index 3 and power increments 10, 15 and 20 on cards 1 to 3,
            // the power delta is +45. Torque and shift take only the target card's value.
            if (index > currentUpgradeLevel)
            {
                for (int i = currentUpgradeLevel; i <= index; i++)
                {
                    powerValue += upgradeList[i].cardConfig.powerUpgradeValue;
                    torqueValue = upgradeList[index].cardConfig.torqueUpgradeValue;
                    speedTotal += upgradeList[i].cardConfig.speedUpgradeValue;
                    shiftValue = upgradeList[index].cardConfig.shiftTimeUpgradeValue;
                }
            }
            else if (index < currentUpgradeLevel - 1)
            {
                for (int i = currentUpgradeLevel - 2; i >= index; i--)
                {
                    powerValue -= upgradeList[i].cardConfig.powerUpgradeValue;
                    torqueValue = upgradeList[index].cardConfig.torqueUpgradeValue;
                    speedTotal -= upgradeList[i].cardConfig.speedUpgradeValue;
                    shiftValue = upgradeList[index].cardConfig.shiftTimeUpgradeValue;
                }
            }
            else if (index == currentUpgradeLevel )
            {
                powerValue = upgradeList[index].cardConfig.powerUpgradeValue;
                torqueValue = upgradeList[index].cardConfig.torqueUpgradeValue;
                speedTotal = upgradeList[index].cardConfig.speedUpgradeValue;
                shiftValue = upgradeList[index].cardConfig.shiftTimeUpgradeValue;
            }

            // Engine power is not summed. It is replaced by the target card's own delta against
            // current horsepower, and the installed engine's card gives 0.
            if (selectedUpgrade is Engine)
            {
                powerValue = 0f;
                if (index != currentUpgradeLevel - 1)
                {
                    powerValue = upgradeList[index].cardConfig.powerUpgradeValue;
                }
            }

            VPVehicleSpecification specification = View.GarageCarManager.carConfigController.CarSpecification;
            float wheelRadius = View.GarageCarManager.carConfigController.GetMinWheelRadiusFromTyreList();
            float ratio = specification.ForwardGearRatios[0];
            float speedLimit = specification.GetTopSpeedAtRPM(specification.LimiterRPM, ratio, wheelRadius);
            float acceleration = specification.GetAccelerationAt(powerSlider.CurrentValue + powerValue, speedLimit);

            // For transmissions, shift time becomes the card's value minus the current one,
            // rounded to 2 decimals. First-gear acceleration is recomputed with the card's ratios
            // and the gearbox is redrawn.
            if (EnableTransmissionInfo)
            {
                shiftValue = (float)Math.Round(upgradeList[index].cardConfig.shiftTimeUpgradeValue - shiftTimeSlider.CurrentValue, 2);
                var transRatio = upgradeList[index].cardConfig.forwardGearRatios;
                gearBoxDrawer.Initialize(View.GarageCarManager.carConfigController, transRatio);
                ratio = upgradeList[index].cardConfig.forwardGearRatios[0];
                speedLimit = specification.GetTopSpeedAtRPM(specification.LimiterRPM, ratio, wheelRadius);
                acceleration = specification.GetAccelerationAt(powerSlider.CurrentValue + powerValue, speedLimit);
            }

            Debug.Log("totalPower" + powerValue + " - " + powerSlider.CurrentValue);
            Debug.Log("totalTurboTorque" + torqueValue + " - " + specification.TurboRatio);
            Debug.Log("totalShiftTime" + shiftValue + " - " + specification.GearShiftInterval);
            Debug.Log("totalSpeed" + (specification.TopSpeed - speedSlider.CurrentValue) + " - " + specification.TopSpeed);
            Debug.Log("vehicleAcceleration" + (acceleration - accelerationSlider.CurrentValue) + " - " + accelerationSlider.CurrentValue);




            // Overrides the torque computed above. The torque delta is zero for every category
            // except turbo, where it is the card's ratio minus the slider's current value.
            torqueValue = 0f;
            if(selectedUpgrade is TurboUpgrade)
            {
                torqueValue = upgradeList[index].cardConfig.torqueUpgradeValue - torqueSlider.CurrentValue;
            }

            // Each slider returns a mark for its previewed value. The five marks are combined the
            // same way as in CalculateCarPerformance.
            float powerMarkValue = powerSlider.SetUpgradSliderValue((int)powerValue, false);
            float torqueMarkValue = torqueSlider.SetUpgradSliderValue(torqueValue, false);
            // The speed preview is the spec's TopSpeed minus the slider value, not the per-card
            // speed sums.
            float speedMarkValue = speedSlider.SetUpgradSliderValue(specification.TopSpeed - speedSlider.CurrentValue, false);
            float shiftMarkValue = shiftTimeSlider.SetUpgradSliderValue(shiftValue, true);
            float accMarkValue = accelerationSlider.SetUpgradSliderValue((float)Math.Round(acceleration - accelerationSlider.CurrentValue, 2), false);
            transmissionAccelerationSlider.SetUpgradSliderValue((float)Math.Round(acceleration - accelerationSlider.CurrentValue, 2), false);

            // A mark sum between 0 and 5 is mapped to a percentage. For example, marks totalling
            // 3.5 give InverseLerp 0.7, which is 70.
            float performance = (float)Math.Round(Mathf.InverseLerp(0, 5, powerMarkValue + torqueMarkValue + speedMarkValue + shiftMarkValue + accMarkValue ) * 100, 2);
            // Drawn as a change from the current performance score, not as an absolute value.
            performanceSlider.SetUpgradSliderValue(performance - performanceSlider.CurrentValue, false);
        }

        /// <summary>
        /// Scores each stat from 0 to 1 within its slider's range. InverseLerp clamps, so
        /// out-of-range values count as 0 or 1. Shift time is inverted so a shorter shift scores
        /// higher. Marks of 1, 0.5, 0.5, 1 and 0.5 sum to 3.5, which gives 70.
        /// </summary>
        private float CalculateCarPerformance()
        {
            float powerMarkValue = Mathf.InverseLerp(powerSlider.currentValueSlider.minValue, powerSlider.currentValueSlider.maxValue, powerSlider.currentValueSlider.value);
            float torqueMarkValue = Mathf.InverseLerp(torqueSlider.currentValueSlider.minValue, torqueSlider.currentValueSlider.maxValue, torqueSlider.currentValueSlider.value);
            float speedMarkValue = Mathf.InverseLerp(speedSlider.currentValueSlider.minValue, speedSlider.currentValueSlider.maxValue, speedSlider.currentValueSlider.value);
            float shiftMarkValue = 1 - Mathf.InverseLerp(shiftTimeSlider.currentValueSlider.minValue, shiftTimeSlider.currentValueSlider.maxValue, shiftTimeSlider.currentValueSlider.value);
            float accMarkValue = Mathf.InverseLerp(accelerationSlider.currentValueSlider.minValue, accelerationSlider.currentValueSlider.maxValue, accelerationSlider.currentValueSlider.value);
            return (float)Math.Round(Mathf.InverseLerp(0, 5, accMarkValue + powerMarkValue + torqueMarkValue + speedMarkValue + shiftMarkValue) * 100, 2);
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of these types plays no sound, unlike the
        /// `is` tests used elsewhere.
        /// </summary>
        private void PlayFeedbackSound(Upgrade upgrade)
        {
            if (upgrade.GetType().Equals(typeof(Engine)))
            {
                Manager.GetManager<GarageAudioManager>().PlayEngineInstallSound();
            }
            else if (upgrade.GetType().Equals(typeof(EngineUpgrade)))
            {
                Manager.GetManager<GarageAudioManager>().PlayEngineUpgradeSound();
            }
            else if(upgrade.GetType().Equals(typeof(TurboUpgrade)))
            {
                Manager.GetManager<GarageAudioManager>().PlayTurboUpgradeSound();
            }
            else if (upgrade.GetType().Equals(typeof(TransmissionUpgrade)))
            {
                Manager.GetManager<GarageAudioManager>().PlayTransmissionUpgradeSound();
            }
            else if (upgrade.GetType().Equals(typeof(IntakeUpgrade)))
            {
                Manager.GetManager<GarageAudioManager>().PlayIntakeUpgradeSound();
            }
        }

        /// <summary>
        /// Passed to every card as its click callback. It only changes the scroller page.
        /// </summary>
        public void OnSelectUpgradeItem(int itemIndex)
        {
            scrollSnap.ChangePage(itemIndex);
        }

        /// <summary>
        /// Saves the previous index before SetSelectedUpgradeData overwrites lastSelectedIndex, so
        /// the engine visual can change from the old engine to the new one.
        /// </summary>
        public void OnUpgradeSelected(int upgradeIndex)
        {
            GarageAudio.PlayUpgradeSelectionSound();
            int recentEngineIndex = lastSelectedIndex;
            SetSelectedUpgradeData(upgradeIndex);
            ShowVisualOfEngine(recentEngineIndex);
        }

        /// <summary>
        /// Acts only when the card at lastSelectedIndex holds exactly an Engine. lastSelectedIndex
        /// is the new engine and the parameter is the one shown before.
        /// </summary>
        public void ShowVisualOfEngine(int previsouIndex)
        {
            if(upgradeList.Count > lastSelectedIndex)
            {
                var upgrade = upgradeList[lastSelectedIndex].cardConfig.upgrade;
                if (upgrade.GetType().Equals(typeof(Engine)))
                {
                    View.GarageCarManager.carConfigController.DoPerformanceVisualUpgrade((Engine)upgrade, lastSelectedIndex, previsouIndex);
                }
            }
        }

        /// <summary>
        /// Buys the card at lastSelectedIndex, which may be several levels ahead. Card states and
        /// the level change only if DoPerformanceUpgrade reports success.
        /// </summary>
        public void UnlockPartUpgrade()
        {
            currentUpgradeLevel = lastSelectedIndex;
            if (View.GarageCarManager.carConfigController.DoPerformanceUpgrade(upgradeList[currentUpgradeLevel].cardConfig.upgrade, lastSelectedIndex))
            {
                // Every card up to the bought one becomes Disabled and the following card opens.
                // For example, buying card 4 from level 2 disables cards 0 to 4, opens card 5 and
                // leaves currentUpgradeLevel at 5.
                for (int i = 0; i <= currentUpgradeLevel; i++)
                {
                    upgradeList[i].SetState(UpgradeItemState.Disabled);
                }

                PlayFeedbackSound(upgradeList[currentUpgradeLevel].cardConfig.upgrade);

                currentUpgradeLevel++;
                if (upgradeList.Count > currentUpgradeLevel)
                {
                    upgradeList[(currentUpgradeLevel)].SetState(UpgradeItemState.Open);
                }

                upgradeButtonTween.PlayTweenOut(0);
                disableUpgradeTween.PlayTweenIn();
                disableContent.SetActive(true);
                lockedContent.SetActive(false);
                upgradeButton.interactable = false;

                if(selectedUpgrade is Engine)
                {
                    CarConfigData carConfigData = View.GarageCarManager.carConfigController.carConfigData;
                    for (int i = 0; i < upgradeList.Count; i++)
                    {
                        
                        // Uses engines[i] alongside upgradeList[i], which line up because the
                        // engine cards were built from this same array. Power deltas are
                        // recomputed against the new horsepower, and the prices of engines already
                        // owned are cleared.
                        upgradeList[i].cardConfig.powerUpgradeValue = engines[i].thisEngineHP - View.GarageCarManager.carConfigController.CarSpecification.MaxHorsePower;
                        if(i <= carConfigData.lastInstalledEngineIndex)
                        {
                            upgradeList[i].UpdateCurrency( new UpgradeCurrency());
                        }
                    }
                }

                // Redraws the preview for the card just installed, so its deltas read as zero.
                SetSelectedObjectSliderData(currentUpgradeLevel - 1);
                this.GlobalUIManager.GetView<InfoPopup>().Show("SUCCESSFULLY UPGRADED", "SUCCESS");
                UpdateAnalyticsEvent();
            }
        }

        /// <summary>
        /// Confirm callback of the install dialog. It charges the selected card's coin price, then
        /// installs.
        /// </summary>
        public void OnConfirmUnlockButton()
        {
            View.DataManager.currencies.AddCurrency(CurrencyType.Coin, -upgradeList[lastSelectedIndex].currency.GetCoins());
            UnlockPartUpgrade();
        }

        /// <summary>
        /// Each matching test overwrites the label, so the last match wins. The label stays empty
        /// if no test matches. Every category logs under the same event name.
        /// </summary>
        private void UpdateAnalyticsEvent()
        {
            string upgradeType = string.Empty;
            if (selectedUpgrade is Engine)
            {
                upgradeType = "Engine";
            }

            if (selectedUpgrade is EngineUpgrade)
            {
                upgradeType = "Engine Upgrade";
            }

            if (selectedUpgrade is IntakeUpgrade)
            {
                upgradeType = "Intake Upgrade";
            }

            if (selectedUpgrade is TransmissionUpgrade)
            {
                upgradeType = "Transmission Upgrade";
            }

            if (selectedUpgrade is TurboUpgrade)
            {
                upgradeType = "Turbo Upgrade";
            }

            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("Car Name", View.GarageCarManager.carConfigController.CarName);
            eventData.Add("Upgrade Name", upgradeType);
            eventData.Add("Upgrade To", lastSelectedIndex);
            View.UnityAnalyticsManager.LogEvent("Engine Installed", eventData);
        }

        /// <summary>
        /// Key path of the install dialog. It converts the coin price into a key amount. With
        /// enough keys, coins are set to zero, the keys are deducted and the install runs.
        /// Otherwise the key shop opens for this view.
        /// </summary>
        public void OnConfirmUseKeyForUnlockButton()
        {
            int requiredAmount = View.DataManager.currencies.GetKeyCurrencyForInSufficientCoin(upgradeList[lastSelectedIndex].currency.GetCoins());
            if (View.DataManager.currencies.GetCurrency(CurrencyType.Key) >= requiredAmount)
            {
                View.DataManager.currencies.SetCurrency(CurrencyType.Coin, 0);
                View.DataManager.currencies.AddCurrency(CurrencyType.Key, -requiredAmount);
                UnlockPartUpgrade();
            }
            else
            {
                this.GarageUIManager.GetView<ShopView>().ShowKeyPurchesView(this);
            }
        }

        /// <summary>
        /// Chooses between a plain confirm dialog and a use-keys dialog, depending on whether the
        /// coin balance covers the selected card's price. The key amount is passed on for display.
        /// </summary>
        public void OnApplyUpgrade()
        {
            View.UnityAnalyticsManager.LogEvent("Engine Upgrade");
            if (View.DataManager.currencies.GetCurrency(CurrencyType.Coin) >= upgradeList[lastSelectedIndex].currency.GetCoins())
            {
                this.GlobalUIManager.GetView<MessageView>().Show("DO YOU WANTS TO INSTALL"
                    , "INSTALL", 0
                    , OnConfirmUnlockButton, null, DialogType.CONFIRM);
            }
            else
            {
                int requiredAmount = View.DataManager.currencies.GetKeyCurrencyForInSufficientCoin(upgradeList[lastSelectedIndex].currency.GetCoins());
                this.GlobalUIManager.GetView<MessageView>().Show("INSUFFICIENT COIN USE KEY DETAIL"
                    , "INSUFFICIENT COIN", 0
                    , OnConfirmUseKeyForUnlockButton, null, DialogType.USEKEYCURRENCY, requiredAmount);
            }
        }

        /// <summary>
        /// Same choice for engine unlocks, using the total parsed from unlockPriceText.
        /// </summary>
        public void OnUnlockUpgrade()
        {
            Debug.Log("On Uncklok Clicked");
            if (View.DataManager.currencies.GetCurrency(CurrencyType.Coin) >= System.Convert.ToInt64(unlockPriceText.text))
            {
                this.GlobalUIManager.GetView<MessageView>().Show("DO YOU WANTS TO UNLOCK"
                    , "LOCKED", 0
                    , OnConfirmEngineUnlockButton, null, DialogType.CONFIRM);
            }
            else
            {
                int requiredAmount = View.DataManager.currencies.GetKeyCurrencyForInSufficientCoin(System.Convert.ToInt64(unlockPriceText.text));
                this.GlobalUIManager.GetView<MessageView>().Show("INSUFFICIENT COIN USE KEY DETAIL"
                    , "INSUFFICIENT COIN", 0
                    , OnConfirmUseKeyForEngineUnlockButton, null, DialogType.USEKEYCURRENCY, requiredAmount);
            }
        }

        /// <summary>
        /// Confirm callback of the unlock dialog. It charges the displayed unlock total, then
        /// unlocks.
        /// </summary>
        public void OnConfirmEngineUnlockButton()
        {
            View.DataManager.currencies.AddCurrency(CurrencyType.Coin, -System.Convert.ToInt64(unlockPriceText.text));
            UnlockEngine();
        }

        /// <summary>
        /// Key path for engine unlocks, following the same rules as OnConfirmUseKeyForUnlockButton.
        /// </summary>
        public void OnConfirmUseKeyForEngineUnlockButton()
        {
            int requiredAmount = View.DataManager.currencies.GetKeyCurrencyForInSufficientCoin(System.Convert.ToInt64(unlockPriceText.text));
            if (View.DataManager.currencies.GetCurrency(CurrencyType.Key) >= requiredAmount)
            {
                View.DataManager.currencies.SetCurrency(CurrencyType.Coin, 0);
                View.DataManager.currencies.AddCurrency(CurrencyType.Key, -requiredAmount);
                UnlockEngine();
            }
            else
            {
                this.GarageUIManager.GetView<ShopView>().ShowKeyPurchesView(this);
            }
        }

        /// <summary>
        /// Marks every engine up to the selected one as unlocked, not only the selected engine.
        /// Re-running SetSelectedUpgradeData then passes the unlock gate and shows the upgrade
        /// button, and the config is saved.
        /// </summary>
        public void UnlockEngine()
        {
            CarConfigData carConfigData = View.GarageCarManager.carConfigController.carConfigData;
            EngineData engineData = carConfigData.engineData[lastSelectedIndex];
            for (int i = 0; i <= lastSelectedIndex; i++)
            {
                carConfigData.engineData[i].isUnlocked = true;
            }
            this.GlobalUIManager.GetView<InfoPopup>().Show("SUCCESSFULLY UNLOCKED", "SUCCESS");
            SetSelectedUpgradeData(lastSelectedIndex);
            View.GarageCarManager.carConfigController.carConfigData.SaveConfig();

            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("Car Name", View.GarageCarManager.carConfigController.CarName);
            eventData.Add("Engine Name", lastSelectedIndex);
            
            View.UnityAnalyticsManager.LogEvent("Engine Installed", eventData);
        }

        /// <summary>
        /// Runs when the car's specifications refresh while the view is open. It re-reads the
        /// baselines and redraws the preview relative to the installed card.
        /// </summary>
        void PerformanceUpgradeView_onRefreshCarSpecifications()
        {
            SetupCarData();
            SetSelectedObjectSliderData(currentUpgradeLevel - 1);
        }
    }
}
