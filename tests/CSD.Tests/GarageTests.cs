/*
 * Exercises the garage scene by calling the handlers its buttons call. Tap names an object and a
 * method, Run advances game time, and the assertions read the DataManager, the garage car's
 * CarConfigController and the views. Each test starts through Garage, from StartGame or from
 * Restart. A Restart keeps the saved data, so values asserted after Garage(restart: true) prove
 * they were saved. The start-up wallet holds 1000 coins and 5 keys, and several price checks count
 * from it.
 */
using System;
using System.IO;
using System.Linq;
using FenteRel.CSD;
using FenteRel.CSD.Data;
using FenteRel.CSD.UI;
using FenteRel.VPExtensions;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Object = UnityEngine.Object;

namespace CSD.Tests
{
    // Jobs 6-16: the garage scene, driven by taps the way its buttons call the views.
    [Collection("world")]
    public class GarageTests : WorldTest
    {
        static DataManager Data { get { return Manager.DataManager; } }
        static CarConfigController Car { get { return Manager.GetManager<GarageCarManager>().carConfigController; } }
        static long Coins { get { return Data.currencies.GetCurrency(CurrencyType.Coin); } }
        static long Keys { get { return Data.currencies.GetCurrency(CurrencyType.Key); } }
        /// <summary>
        /// The second car in the container, named Hawk in the browsing tests.
        /// </summary>
        static int HawkId { get { return Data.carContainer.carConfigs[1].id; } }
        /// <summary>
        /// Horse power rounded to a whole number, for exact comparisons.
        /// </summary>
        static int Hp { get { return Mathf.RoundToInt(Car.CarSpecification.MaxHorsePower); } }
        /// <summary>
        /// Searches every game object, inactive ones included, so a view's fields can be read or
        /// prepared before it is shown. First throws when no object carries the view.
        /// </summary>
        static T View<T>() where T : View { return UnityHost.AllGameObjects.Select(g => g.GetComponent<T>()).First(v => v != null); }
        /// <summary>
        /// Shown means the view's own Active flag, not only that an object of the type exists.
        /// </summary>
        static bool Shown<T>() where T : View { return Object.FindObjectsOfType<T>().Any(v => v.Active); }

        // The garage at the start (or after a restart), once its car's power has landed: a purchase before that would
        // overlap the start-up upgrades.
        static void Garage(bool restart = false)
        {
            if (restart) Restart(); else StartGame();
            Run(6f);
            Assert.True(RunUntil(() => Powered(Car)));
        }

        // Opens the car picker and scrolls to a car; the car loads once the scroll ends and drives in while its power is
        // worked out, which its stats show at the end of the drive-in.
        static void BrowseTo(int car)
        {
            Tap("CarSelectionView", "SetCarData");
            Tap("CarSelectionView", "Show");
            Run(1.5f);
            // The car index is passed as a string argument, like every Tap argument.
            Tap("CarSelectionView", "OnSelectItem", car.ToString());
            int id = Data.carContainer.carConfigs[car].id;
            // The id check keeps the previous car's power from satisfying the wait.
            Assert.True(RunUntil(() => Car.carConfig.id == id && Powered(Car), paced: true));
            // Six more seconds for the drive-in to end, when the stats are shown.
            Run(6f);
        }

        [Fact]
        public void BrowsingShowsTheOtherCarsStatsButALockedCarIsNotSaved()
        {
            Garage();
            // The saved car before browsing, to show that browsing a locked car leaves it
            // unchanged.
            int falcon = Data.SelectedCarID;
            BrowseTo(1);
            Assert.Equal("Hawk", Car.carConfig.carName);
            // Current against top power: the Hawk comes up with 260 of 544.
            Assert.Equal("260/544", View<CarSelectionView>().powerText.text);
            Assert.Contains("260 HP", View<CarSelectionView>().carDetailText.text);   // the upgraded car's spec, on the first browse
            Assert.Equal(falcon, (int)Data.SelectedCarID);

            // Back on the locked car, declining the unlock brings the saved car back.
            Tap("CarSelectionView", "OnBackButton");
            // Cancel on the unlock offer declines it, and the saved Falcon is loaded back.
            Tap("MessageView", "OnCancelButton");
            Run(3f);
            Assert.Equal("Falcon", Car.carConfig.carName);
            Assert.True(Shown<MainView>());
        }

        [Fact]
        public void TheCarPickerShowsTheCarsStatsOnItsFirstOpenAndBackBeforeBrowsingLeavesIt()
        {
            Garage();
            // The Falcon starts at 150 HP.
            Assert.Equal(150, Hp);
            Tap("CarSelectionView", "SetCarData");
            Tap("CarSelectionView", "Show");
            Run(1.5f);
            // Each stat reads current over maximum, like the Hawk's 260/544.
            Assert.Equal("150/366", View<CarSelectionView>().powerText.text);
            Assert.Equal("1.54/3.75", View<CarSelectionView>().accelerationText.text);   // from first gear's top speed in mph
            Assert.Equal("0/35", View<CarSelectionView>().torqueText.text);
            Assert.Equal("0.45/0.45", View<CarSelectionView>().shiftTimeText.text);

            // With no car browsed, back leaves the picker directly, with no message in between.
            Tap("CarSelectionView", "OnBackButton");
            Run(1f);
            Assert.True(Shown<MainView>());
            Assert.False(Shown<CarSelectionView>());
        }

        [Fact]
        public void UnlockingACarPaysForItAndTheCarStaysSelectedAfterARestart()
        {
            Garage();
            // 30000 on top of the 1000 start, enough for the Hawk.
            Data.currencies.AddCurrency(CurrencyType.Coin, 30000);
            BrowseTo(1);
            Tap("CarSelectionView", "OnUnlockButton");
            Tap("MessageView", "OnOkButton");
            Run(1f);
            // The Hawk's 25000 price: 1000 + 30000 - 25000 leaves 6000.
            Assert.Equal(1000 + 30000 - 25000, Coins);
            Assert.Equal(HawkId, (int)Data.SelectedCarID);

            Garage(restart: true);
            Assert.Equal("Hawk", Car.carConfig.carName);
            Assert.True(Car.carConfigData.isUnlocked);
            // The same 6000 after the restart, so the payment was saved once and not repeated.
            Assert.Equal(6000, Coins);
        }

        [Fact]
        public void TooFewCoinsForACarShowTheInfoPopupAndLeavingReloadsTheSavedCar()
        {
            Garage();
            BrowseTo(1);
            // Only the 1000 start, too few for the Hawk.
            Tap("CarSelectionView", "OnUnlockButton");
            Run(0.5f);
            Assert.Equal("INSUFFICIENT COIN", View<InfoPopup>().titleText.text);

            Tap("CarSelectionView", "OnBackButton");
            // OK on leaving reloads the saved car and pays nothing.
            Tap("MessageView", "OnOkButton");
            Run(3f);
            Assert.Equal(1000, Coins);
            Assert.Equal("Falcon", Car.carConfig.carName);
            // The Hawk stays locked in the saved data.
            Assert.False(Data.carContainer.carConfigs[1].carConfigData.isUnlocked);
        }

        [Fact]
        public void PaintColourAndMaterialAreSavedInTheCarsConfig()
        {
            Garage();
            Tap("CarPaintView", "Show");
            Tap("CarPaintView", "OnPaintButton");   // the custom colour shown first must not win over the preset
            Run(0.5f);
            Tap("CarPaintView", "OnPresetButton");
            Run(0.5f);
            // Preset index 2; its colour is read from the view's own list for the comparison.
            Tap("PresetColorSettingsView", "OnPresetColorButton", "2");
            Color preset = View<PresetColorSettingsView>().presetColorList[2];
            Tap("CarPaintView", "OnMaterialsButton");   // leaving the presets keeps the picked colour
            Run(0.5f);
            Assert.Equal(preset, Car.carConfigData.bodyColor);

            // Chrome, then matte: the last choice is the one saved.
            Tap("MaterialSettingsView", "OnChromeButton");
            Tap("MaterialSettingsView", "OnMatteButton");
            Tap("CarPaintView", "OnPaintButton");
            Run(0.5f);
            // Saturation 0 makes the colour a grey whose channels all equal the brightness, so red
            // and blue both come back as 0.5 after the restart.
            Tap("ColorSettingsView", "OnSaturationSliderValueChanged", "0");
            Tap("ColorSettingsView", "OnBrightnessSliderValueChanged", "0.5");
            Tap("CarPaintView", "Hide");
            Run(1f);

            Garage(restart: true);
            Assert.Equal(PaintMaterialType.Matte, Car.carConfigData.materialType);
            Assert.Equal(0.5f, Car.carConfigData.bodyColor.r, 3);
            Assert.Equal(0.5f, Car.carConfigData.bodyColor.b, 3);
        }

        [Fact]
        public void ABodyPartAndATyreChangeAreSavedAndNewTyresClearTheTune()
        {
            Garage();
            // Front camber 3 and track width 4 are set first, so the tyre change has a tune to
            // clear.
            Tap("CarConfigController", "SetTireCamber", "FRONT", "3");
            Tap("CarConfigController", "SetTrackWidth", "FRONT", "4");
            Tap("CarConfigController", "OnVisualUpgradeChanged", "Hoods", "1");   // saved with the tune
            Tap("CarConfigController", "OnVisualUpgradeChanged", "Tires", "1");
            // Already cleared before any restart: new tyres reset the camber at once.
            Assert.Equal(0, Car.CamberFront);

            Garage(restart: true);
            // Both parts are saved under index 0 of the car's visual upgrade list.
            Assert.Equal(1, Car.carConfigData.visualUpgrades[0]["Hoods"]);
            Assert.Equal(1, Car.carConfigData.visualUpgrades[0]["Tires"]);
            Assert.Equal(0, Car.CamberFront);
            Assert.Equal(0, Car.TrackWidthFront);
        }

        [Fact]
        public void AnUpgradeIsPaidItsLevelSavedAndTheCarsPowerRises()
        {
            Garage();
            // 2000 on top of the 1000 start gives exactly the 3000 the first engine level costs.
            Data.currencies.AddCurrency(CurrencyType.Coin, 2000);
            Tap("PerformanceUpgradeListView", "Show");
            Tap("PerformanceUpgradeListView", "OnEngineUpgradeButton");
            Run(1f);
            Tap("PerformanceUpgradeView", "OnApplyUpgrade");
            Tap("MessageView", "OnOkButton");
            Run(2f);
            Assert.Equal(0, Coins);   // the street tune costs 3000
            // The power rises from 150 to 165 over time, hence the wait.
            Assert.True(RunUntil(() => Hp == 165));

            Garage(restart: true);
            Assert.Equal(1, Car.carConfigData.engineData[0].engineUpgrade);
            Assert.Equal(165, Hp);
        }

        [Fact]
        public void TheTappedCardIsTheOneShownPaidAndInstalled()
        {
            Garage();
            // 1000 added gives 2000 in all, against the 4000 turbo card.
            Data.currencies.AddCurrency(CurrencyType.Coin, 1000);
            var view = View<PerformanceUpgradeView>();
            Tap("PerformanceUpgradeListView", "Show");
            Tap("PerformanceUpgradeListView", "OnTurboUpgradeButton");
            Run(1f);
            Tap("PerformanceUpgradeView", "OnSelectUpgradeItem", "2");   // the race turbo: locked
            Assert.Equal("8000", view.upgradePriceText.text);
            Assert.False(view.upgradeButton.interactable);
            Tap("PerformanceUpgradeView", "OnSelectUpgradeItem", "1");
            Assert.Equal("4000", view.upgradePriceText.text);
            // The Upgrade button's own click, not OnApplyUpgrade, buys the card selected last.
            Tap("Upgrade", "OnPointerClick");
            Run(0.5f);
            Tap("MessageView", "OnOkButton");   // 2000 coins short: 4 keys
            Run(2f);
            Assert.Equal(0, Coins);
            // 5 keys minus the 4 paid leaves 1.
            Assert.Equal(1, Keys);
            Assert.Equal(1, Car.carConfigData.engineData[0].turboUpgrade);

            // The V6, unlocked and installed; then the owned I4 card goes back in, free.
            Data.currencies.AddCurrency(CurrencyType.Coin, 100000);
            Tap("PerformanceUpgradeView", "Hide");
            Tap("PerformanceUpgradeListView", "OnInstallNewEngineButton");
            Run(1f);
            // The new engine card is unlocked first and then applied, each step confirmed with OK.
            Tap("PerformanceUpgradeView", "OnUnlockUpgrade");
            Tap("MessageView", "OnOkButton");
            Run(1f);
            Tap("PerformanceUpgradeView", "OnApplyUpgrade");
            Tap("MessageView", "OnOkButton");
            Run(2f);
            Assert.Equal(1, Car.carConfigData.installedEngineIndex);
            // The V6 takes the car to 260 HP.
            Assert.True(RunUntil(() => Hp == 260));
            long coins = Coins;
            // Card 0 is the I4 already owned: installing it again costs nothing, and the car falls
            // back to 150 HP.
            Tap("PerformanceUpgradeView", "OnSelectUpgradeItem", "0");
            Tap("PerformanceUpgradeView", "OnApplyUpgrade");
            Tap("MessageView", "OnOkButton");
            Run(2f);
            Assert.Equal(0, Car.carConfigData.installedEngineIndex);
            Assert.Equal(coins, Coins);
            Assert.True(RunUntil(() => Hp == 150));
        }

        // A category with nothing installed yet (level -1) opens on its first card, ready to buy.
        [Fact]
        public void AnUpgradeWithNothingInstalledOpensOnItsFirstCard()
        {
            Garage();
            // Written into the car's data before the list opens, so the view reads it when it
            // builds the cards.
            Car.carConfigData.engineData[0].intakeUpgrade = -1;
            Tap("PerformanceUpgradeListView", "Show");
            Tap("PerformanceUpgradeListView", "OnIntakeUpgradeButton");
            Run(1f);
            var view = View<PerformanceUpgradeView>();
            // The price shown is the first card's install price.
            Assert.Equal(view.upgradeList[0].installPriceText.text, view.upgradePriceText.text);
            Assert.True(view.upgradeButton.interactable);
        }

        // A press that closes the button's own panel (its pre-click event) stops the button's delay: input comes back.
        [Fact]
        public void AButtonWhosePressClosesItsPanelGivesTheInputBack()
        {
            Garage();
            Tap("PerformanceUpgradeListView", "Show");
            Tap("PerformanceUpgradeListView", "OnTurboUpgradeButton");
            Run(1f);
            var view = View<PerformanceUpgradeView>();
            // The pre-click listener hides the panel while the button's press is still being
            // handled.
            view.upgradeButton.onPreClick.AddListener(() => view.gameObject.SetActive(false));
            Tap("Upgrade", "OnPointerClick");
            Run(1f);
            // The event system must be on again after the press, although the panel was hidden
            // during it.
            Assert.True(FenteRel.CSD.UI.View.CurrentEventSystem.enabled);
        }

        [Fact]
        public void TooFewCoinsForAnUpgradeArePaidWithKeysAndTooFewKeysOpenTheKeyShop()
        {
            Garage();
            Tap("PerformanceUpgradeListView", "Show");
            Tap("PerformanceUpgradeListView", "OnEngineUpgradeButton");
            Run(1f);
            // With 1000 coins against the 3000 price, the wallet is 2000 short.
            Tap("PerformanceUpgradeView", "OnApplyUpgrade");
            Assert.Equal("INSUFFICIENT COIN", View<MessageView>().titleText.text);
            Tap("MessageView", "OnOkButton");
            Run(2f);
            Assert.Equal(0, Coins);
            Assert.Equal(5 - 4, Keys);   // 2000 coins short: 4 keys
            Assert.Equal(1, Car.carConfigData.engineData[0].engineUpgrade);

            // With 0 coins and 1 key, the next level can't be paid even in keys. The key shop
            // opens and nothing is spent.
            Tap("PerformanceUpgradeView", "OnApplyUpgrade");
            Tap("MessageView", "OnOkButton");
            Run(1f);
            Assert.True(Shown<KeyPurchesView>());
            Assert.Equal(1, Keys);
            Assert.Equal(1, Car.carConfigData.engineData[0].engineUpgrade);
        }

        [Fact]
        public void RevvingStartsTheEngineSoundAndShowsTheInputView()
        {
            Garage();
            Tap("GarageCarManager", "EnableEngineRavving");
            Run(1f);
            // Revving brings up the input view and the I4 engine sound; stopping it ends the
            // sound.
            Assert.True(Shown<VehicleInputView>());
            Assert.Contains(FMODUnity.Hosting.FmodRecord.Instances, i => i.Path == "event:/Vehicles/Engine I4" && i.Playing);

            Tap("GarageCarManager", "DisableEngineRavving");
            Run(1f);
            Assert.DoesNotContain(FMODUnity.Hosting.FmodRecord.Instances, i => i.Path == "event:/Vehicles/Engine I4" && i.Playing);
        }

        [Fact]
        public void ADailyRewardIsPaidOnceADayOnlyWhenTheClockAnswersAndTheChestPaysIntoTheWallet()
        {
            Garage();
            // With the world clock unreachable the claim is refused and nothing is paid.
            NiobiumStudios.Hosting.WorldClockHost.Reachable = false;
            Tap("DailyRewardView", "OnClaimButton");
            Run(1f);
            Assert.Equal("NO INTERNET TITLE", View<MessageView>().titleText.text);
            Assert.Equal(1000, Coins);

            Tap("MessageView", "OnOkButton");
            NiobiumStudios.Hosting.WorldClockHost.Reachable = true;
            Tap("DailyRewardView", "OnClaimButton");
            Run(1f);
            // Day 1 pays 100.
            Assert.Equal(1100, Coins);
            Assert.True(Shown<DailyRewardClaimPopup>());

            // Claimed again before the next day is due: nothing is paid.
            Tap("DailyRewardClaimPopup", "OnClose");
            Tap("DailyRewardView", "OnClaimButton");
            Run(1f);
            Assert.Equal(1100, Coins);

            // Moving the clock a day ahead makes day 2 due, which pays 200.
            NiobiumStudios.Hosting.WorldClockHost.Clock = () => DateTime.Now.AddDays(1);
            Tap("DailyRewardView", "OnClaimButton");
            Run(1f);
            Assert.Equal(1300, Coins);

            // Days 3-6, then the day-7 chest: its claimed tween opens the chest, which pays what it shows, once.
            for (int day = 3; day <= 7; day++)
            {
                // Copied into a fresh local on each pass. A lambda over the loop variable would
                // see 8 once the loop ends, yet Clock is read again by the claim after the loop.
                int passed = day - 1;
                NiobiumStudios.Hosting.WorldClockHost.Clock = () => DateTime.Now.AddDays(passed);
                Tap("DailyRewardClaimPopup", "OnClose");
                Tap("DailyRewardView", "OnClaimButton");
                Run(1f);
            }
            Assert.True(Shown<DailyRewardChestView>());
            Run(15f);
            Assert.True(View<DailyRewardChestView>().closeButton.interactable);
            var shown = Object.FindObjectsOfType<RewardChestItem>();
            // The daily rewards before the chest bring 1500 on top of the 1000 start, giving 2500.
            // The chest's coins come on top of that.
            Assert.Equal(2500 + shown.Where(r => r.type == ChestRewards.Coin).Sum(r => r.rewardAmount), Coins);
            // 8 keys before the chest, the 5 at the start included; the chest's keys come on top.
            Assert.Equal(8 + shown.Where(r => r.type == ChestRewards.Key).Sum(r => r.rewardAmount), Keys);
            long coins = Coins, keys = Keys;

            Tap("Close", "OnPointerClick");
            Run(1f);
            Assert.False(Shown<DailyRewardChestView>());
            Assert.True(Shown<DailyRewardView>());
            Tap("DailyRewardView", "OnClaimButton");
            Run(3f);
            // Claiming again on the same day after the chest pays nothing more.
            Assert.Equal(coins, Coins);
            Assert.Equal(keys, Keys);
        }

        // A chest's part is a locked part of an unlocked car, also when an earlier car has every part unlocked.
        [Fact]
        public void AChestPartIsALockedPartOfTheUnlockedCarThatHasOne()
        {
            StartGame();
            Run(1f);
            var falcon = Data.carContainer.carConfigs[0].carConfigData;
            // The Falcon's hood and tyre unlock lists are both set and saved, to leave the first
            // car no locked part.
            falcon.unlockedVisualUpgrades[0]["Hoods"] = falcon.unlockedVisualUpgrades[0]["Tires"] = "0,1";
            falcon.SaveConfig();
            // The Hawk is unlocked and saved directly, so after the restart it is the unlocked car
            // that still has a locked part.
            Data.carContainer.carConfigs[1].carConfigData.isUnlocked = true;
            Data.carContainer.carConfigs[1].carConfigData.SaveConfig();
            Garage(restart: true);
            var part = Data.GetRandomLockedVisualPart();
            Assert.Equal(1, part.carId);
            Assert.StartsWith("Hawk/", part.partSpritePath);
        }

        // A chest reward of percentage 0 never drops.
        [Fact]
        public void AChestRewardOfPercentage0NeverDrops()
        {
            // A fixed seed makes the 1000 draws the same on every run.
            RandomState.Seed(1);
            var never = new RewardChestContainer { rewardPercentage = 0, rewardAmountRange = new Vector2(1, 3) };
            // The 1-3 amount range alone would give a non-zero amount, so a 0 can come only from
            // the percentage.
            Assert.All(Enumerable.Range(0, 1000), _ => Assert.Equal(0, never.GetRewardAmount()));
        }

        [Fact]
        public void EachSettingStepIsSavedInForceAtTheNextStartAndResetToTheDeviceDefaults()
        {
            Garage();
            var defaults = Data.DefaultGameSettingData;
            Tap("GameSettingsView", "Show");
            Run(1f);
            // Sound goes from 10 down two steps to 8, then language moves one step on.
            Tap("GameSettingsView", "OnSoundButton");
            Tap("GameSettingsView", "OnPreviousSettingButton");
            Tap("GameSettingsView", "OnPreviousSettingButton");
            Tap("GameSettingsView", "OnLanguageButton");
            Tap("GameSettingsView", "OnNextSettingButton");
            Assert.Equal(8, Data.GameSettingsData["SoundSettings"]);
            Assert.NotEqual(defaults["LanguageSettings"], Data.GameSettingsData["LanguageSettings"]);
            Assert.NotEqual("en", I2.Loc.LocalizationManager.CurrentLanguageCode);

            // In force at the next start, before the view is opened (a new process starts in English at full volume).
            Tap("GameSettingsView", "Hide");
            // With these reset by hand, only the saved settings can bring the language and the
            // volume back after the restart.
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            FMODUnity.Hosting.FmodRecord.Reset();
            Garage(restart: true);
            Assert.NotEqual("en", I2.Loc.LocalizationManager.CurrentLanguageCode);
            // Sound step 8 of 10 sets the SFX bus to 0.8.
            Assert.Equal(0.8f, FMODUnity.Hosting.FmodRecord.BusVolume("bus:/Master/SFX"), 3);

            Tap("GameSettingsView", "Show");
            Run(1f);
            Tap("GameSettingsView", "OnResetGameSetting");
            // Reset brings back the device defaults captured at the start, the language included.
            Assert.Equal(defaults, Data.GameSettingsData);
            Assert.Equal("en", I2.Loc.LocalizationManager.CurrentLanguageCode);
        }

        [Fact]
        public void ChosenControlsAreSavedAndHandedToTheInputManagerAndKeepTheSettings()
        {
            Garage();
            Tap("GameSettingsView", "Show");
            Tap("GameSettingsView", "OnSoundButton");
            // Sound goes from 10 down one step to 9 before the controls change.
            Tap("GameSettingsView", "OnPreviousSettingButton");
            Tap("GameSettingsView", "Hide");
            Tap("ControlsView", "Show");
            Run(1f);
            // Touch mode is saved as mode 1. One step on steering gives swipe and one on gear
            // gives manual, while the throttle stays on the mode's touch pedal.
            Tap("Mode_TOUCH", "OnClickElement");
            Tap("SteeringControlOptionsElement", "NextOptions");
            Tap("GearControlOptionsElement", "NextOptions");
            Tap("ControlsView", "Hide");

            var saved = Data.GameSettingsData;
            Assert.Equal(1, saved["SelectedGameControllerMode"]);
            Assert.Equal((int)SteerControlType.SwipeControl, saved["SelectedSteeringControl"]);
            Assert.Equal((int)ThrottleControlType.Touch, saved["SelectedThrottleControl"]);
            Assert.Equal((int)GearControlType.Manual, saved["SelectedGearControl"]);
            Assert.Equal(9, saved["SoundSettings"]);   // the settings changed before stay
            var input = Manager.GetManager<VehicleInputManager>();
            Assert.False(input.IsAutoShiftGear);
            // The chosen swipe steering control is the first tween in the running car's UI group.
            Assert.Same(input.mobileInput.steerinControls[SteerControlType.SwipeControl],
                input.mobileInput.runningCarComponents.group.uiTweenerGroup[0].uiTween);

            // A later settings change keeps the controls.
            Tap("GameSettingsView", "Show");
            Tap("GameSettingsView", "OnSoundButton");
            Tap("GameSettingsView", "OnPreviousSettingButton");
            Tap("GameSettingsView", "Hide");
            Assert.Equal(8, Data.GameSettingsData["SoundSettings"]);
            Assert.Equal((int)GearControlType.Manual, Data.GameSettingsData["SelectedGearControl"]);

            // After a reset the controls screen opens on the saved choice and keeps it.
            Tap("GameSettingsView", "Show");
            Tap("GameSettingsView", "OnResetGameSetting");
            Tap("GameSettingsView", "Hide");
            Tap("ControlsView", "Show");
            // After the reset the screen shows the buttons mode, and closing it saves mode 0.
            Assert.Equal("BUTTONS", View<ControlsView>().controlOptions.titleTextLocalize.mTerm);
            Tap("ControlsView", "Hide");
            Assert.Equal(0, Data.GameSettingsData["SelectedGameControllerMode"]);
        }

        // A preset's title is its localization term as stored, line-break mark included; a preset with nothing to pick
        // hides the pickers.
        [Fact]
        public void APresetsTitleTermIsKeptAndAPresetWithoutChoicesHidesItsPickers()
        {
            Garage();
            var options = View<ControlsView>().controlOptions;
            var touch = View<ControlsView>().controlModes[1];
            // The C# string holds a literal backslash and n, not a line break, and the term must
            // come through unchanged.
            touch.contentTitle = "TOUCH\\nONLY";
            touch.supportedSteeringControls.Clear();
            touch.supportedThrottleControls.Clear();
            touch.supportedGearControls.Clear();
            Tap("ControlsView", "Show");
            Tap("Mode_TOUCH", "OnClickElement");
            Assert.Equal("TOUCH\\nONLY", options.titleTextLocalize.mTerm);
            Assert.False(options.steeringElement.gameObject.activeSelf);
            Assert.False(options.throttleElement.gameObject.activeSelf);
            Assert.False(options.gearElement.gameObject.activeSelf);
        }

        [Fact]
        public void ASavedMusicLibraryIsListed()
        {
            string song = Path.Combine(Application.persistentDataPath, "Saved Song.mp3");
            // The library is saved in the prefs as JSON before the garage starts. The song file
            // itself is never written, so the listing comes from the saved data alone.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("MusicData", Newtonsoft.Json.JsonConvert.SerializeObject(
                new { searchedMusicNames = new[] { "Saved Song.mp3" }, searchedMusicsPaths = new[] { song } }));
            Garage();
            Tap("MusicPlayerView", "Show");
            Run(1f);
            // Listed with the .mp3 extension dropped.
            Assert.Equal("Saved Song", Object.FindObjectOfType<MusicElementView>().gameNameText.text);
        }

        [Fact]
        public void Mp3FilesOnTheDeviceAreListedAndOnePlays()
        {
            string music = Path.Combine(Application.persistentDataPath, "sdcard", "Music");
            Directory.CreateDirectory(music);
            // An MPEG-1 layer III frame header at 128 kbit/s, then silence: 10 s.
            var mp3 = new byte[160000];
            mp3[0] = 0xFF; mp3[1] = 0xFB; mp3[2] = 0x90;
            File.WriteAllBytes(Path.Combine(music, "Desert Song.mp3"), mp3);
            File.WriteAllBytes(Path.Combine(music, "Night Drive.mp3"), mp3);
            // Only the first 1000 bytes; this file must be left out of the list.
            File.WriteAllBytes(Path.Combine(music, "Too Short.mp3"), mp3.Take(1000).ToArray());

            Garage();
            Tap("MusicPlayerView", "Show");
            Run(1f);
            // Ordered by serial number, so the row order doesn't depend on the order the objects
            // are found in.
            var rows = Object.FindObjectsOfType<MusicElementView>().OrderBy(r => r.serialNoText.text).ToList();
            Assert.Equal(new[] { "Desert Song", "Night Drive" }, rows.Select(r => r.gameNameText.text));
            var player = Manager.GetManager<MusicPlayerManager>().playerAudioSource;
            // Plays Night Drive, the second row.
            rows[1].OnPlay();
            Assert.True(RunUntil(() => player.isPlaying));   // the song is read in the background
            // The clip length comes out at 10 s, to one decimal.
            Assert.Equal(10f, player.clip.length, 1);
        }

        [Fact]
        public void TheFirstDragRaceOffersTheTutorialFreeRoamOpensTheRoomListAndTestDriveLoadsItsScene()
        {
            Garage();
            Tap("GameModeSelectionView", "Show");
            // The first drag race asks about the tutorial. Cancel declines it, marks it played and
            // goes on to the room view.
            Tap("GameModeSelectionView", "OnDragRaceButton");
            Assert.Equal("DRAG RACE TUROTIAL", View<MessageView>().titleText.text);
            Tap("MessageView", "OnCancelButton");
            Run(1f);
            Assert.True(Data.IsTutorialPlayed);
            Assert.Equal(GameMode.DragRace, Data.selectedGameMode);
            Assert.True(Shown<AutoJoinRoomView>());

            Tap("AutoJoinRoomView", "Hide");
            Tap("GameModeSelectionView", "Show");
            // Free roam opens the room list.
            Tap("GameModeSelectionView", "OnFreeRoamButton");
            Run(1f);
            Assert.Equal(GameMode.FreeRoam, Data.selectedGameMode);
            Assert.True(Shown<GameListView>());

            // The test drive button sits on the car picker.
            Tap("CarSelectionView", "OnTestDriveButton");
            Run(3f);
            Assert.Equal("TestDrive", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
