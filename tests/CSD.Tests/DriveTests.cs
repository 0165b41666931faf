/*
 * Drives the game's scenes through the test host. Taps call the named objects' handlers, Run
 * advances game time, and the assertions read the car's VPVehicleSpecification, the views and the
 * FMOD events the host records. Most tests start the offline free roam through StartFreeRoam,
 * which saves the button throttle before the scene loads and waits for the car to be powered. The
 * others load the test drive or the drag race tutorial from the garage. The lookups below count
 * only objects active in the hierarchy.
 */
using System;
using System.Globalization;
using System.Linq;
using FenteRel;
using FenteRel.CSD;
using FenteRel.CSD.Data;
using FenteRel.CSD.UI;
using FenteRel.ProCamera;
using FenteRel.VPExtensions;
using FMODUnity.Hosting;
using UnityEngine;
using Xunit;

namespace CSD.Tests
{
    // Jobs 17 to 20: driving a car, the test drive, the drag race shift tutorial and offline free roam.
    [Collection("world")]
    public class DriveTests : WorldTest
    {
        /// <summary>
        /// Returns the first component of the type whose GameObject is active in the hierarchy, or
        /// null when there is none. Callers treat null as not there, as Shown does.
        /// </summary>
        static T Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Null until the scene has spawned its car, which is why the test drive's wait checks it
        /// before reading the speed.
        /// </summary>
        static VPVehicleSpecification Car { get { return Active<VPVehicleSpecification>(); } }

        static bool Shown<T>() where T : View { return Active<T>() != null; }

        /// <summary>
        /// Steps game time in 0.1 s slices until done holds or the limit runs out. It then asks
        /// done once more, so a condition met on the last slice still passes. A 20 s limit gives
        /// about 200 slices.
        /// </summary>
        static bool RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += 0.1f) Run(0.1f);
            return done();
        }

        // The scene's car once its power has landed: it is worked out in the background when the scene spawns the car.
        static void WaitForTheCar(string scene)
        {
            // Both checks are needed: the scene can already be active before the car's power has
            // been worked out.
            Assert.True(RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene && Powered(Car)));
        }

        /// <summary>
        /// Holds the pedal for that much game time and always releases it. The bare OnPointerDown
        /// taps used elsewhere leave the pedal held.
        /// </summary>
        static void Press(string pedal, float seconds)
        {
            Tap(pedal, "OnPointerDown");
            Run(seconds);
            Tap(pedal, "OnPointerUp");
        }

        // Free roam outside a Photon room is the offline free roam, driven with the pedals the player chose in the garage
        // (the saved default is auto-throttle); the engine is started with its button.
        static void StartFreeRoam(bool engine = true)
        {
            StartGame();
            Run(3);
            var settings = Manager.DataManager.GameSettingsData;
            // Switched to the button pedal, so the car moves only while Throttle is held down.
            settings["SelectedThrottleControl"] = (int)ThrottleControlType.Button;
            Manager.DataManager.GameSettingsData = settings;
            // Loaded only after the settings are saved, so the scene reads the button throttle.
            Tap("SceneManager", "LoadOnlineScene");
            Run(4);
            WaitForTheCar("FreeRoam");
            if (engine) Tap("EngineStart", "OnPointerClick");
            // Gives the engine time to start before any pedal is pressed.
            Run(2);
        }

        static float Seconds(TMPro.TMP_Text text)
        {
            // Parses texts such as "4.52s" by dropping the trailing s. The invariant culture keeps
            // the dot as the decimal mark on any machine locale.
            return float.Parse(text.text.TrimEnd('s'), CultureInfo.InvariantCulture);
        }

        [Fact]
        public void PedalsSteeringCameraViewsAndEffectsDriveTheCar()
        {
            StartFreeRoam();
            // Held down until the camera check below, so the car keeps accelerating through the
            // swipe.
            Tap("Throttle", "OnPointerDown");
            Run(2);
            // A drag from 0,0 to 100,0 is a swipe to the right, which the assertion below reads as
            // a positive x.
            Tap("SwipeSteerControl", "OnPointerDown", "0,0");
            Tap("SwipeSteerControl", "OnDrag", "100,0");
            Run(1);
            Assert.True(Car.transform.position.z > 10 && Car.transform.position.x > 1);
            Assert.True(Car.SpeedKPH > 30);
            // The speedometer shows the speed in three digits, so 45 km/h reads "045".
            Assert.Equal(Car.SpeedKPH.ToString("000"), Active<InGameView>().speedoMeter.speedText.text);
            Assert.Contains(FmodRecord.Instances, e => e.Path == "event:/Vehicles/Engine I4" && e.Playing && e.Parameters["RPM"] > 1000);
            Assert.Contains(FmodRecord.Instances, e => e.Path == "event:/Vehicles/Tire Roll" && e.Playing);
            Assert.All(UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name == "DustParticle_Raw(Clone)"), p => Assert.True(p.emission.rateOverTime > 0));
            Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<MT_MeshTrail.MT_MeshTrailRenderer>().Length);

            // One tap from the default camera gives the driver view; the next test taps twice to
            // reach top down.
            Tap("CameraButton", "OnPointerClick");
            Run(0.2f);
            Assert.Equal("Driver", ProCameraController.Instance.CurrentCameraName);
            // Lifting the throttle at speed fires the backfire one-shot checked below.
            Tap("Throttle", "OnPointerUp");
            Run(0.5f);
            Assert.Contains(FmodRecord.OneShots, s => s.Key == "event:/Vehicles/Backfire");
        }

        // The top-down view while the controls screen stops time: the camera keeps its place and follows on after.
        [Fact]
        public void TopDownCameraKeepsItsPlaceWhileTheControlsScreenStopsTime()
        {
            StartFreeRoam();
            Press("Throttle", 2);
            // The first tap goes to the driver view, the second to top down.
            Tap("CameraButton", "OnPointerClick");
            Tap("CameraButton", "OnPointerClick");
            Run(0.5f);
            Assert.Equal("Top Down", ProCameraController.Instance.CurrentCameraName);
            var camera = ProCameraController.Instance.transform;
            Vector3 place = camera.position;
            // While the controls screen is up the camera must not move at all, so exact equality
            // is asserted.
            Tap("ControlsView", "Show");
            Run(0.5f);
            Assert.Equal(place, camera.position);
            Tap("ControlsView", "Hide");
            Run(0.5f);
            // After time resumes, only a finite position is required; any follow movement is
            // allowed.
            Assert.False(float.IsNaN(camera.position.x));
        }

        // Manual gears, steering buttons and pedals chosen in the garage: the free roam car shifts only on the gear
        // buttons and steers with the steer buttons.
        [Fact]
        public void ControlsSavedInTheGarageDriveTheFreeRoamCar()
        {
            StartGame();
            Run(3);
            Tap("ControlsView", "Show");
            // Buttons mode, then one step on each of the steering, throttle and gear pickers. The
            // asserts below show this gives arrow buttons and a manual gearbox.
            Tap("Mode_BUTTONS", "OnClickElement");
            Tap("SteeringControlOptionsElement", "NextOptions");
            Tap("ThrottleControlOptionsElement", "NextOptions");
            Tap("GearControlOptionsElement", "NextOptions");
            Tap("ControlsView", "Hide");
            Tap("SceneManager", "LoadOnlineScene");
            Run(4);
            WaitForTheCar("FreeRoam");
            Tap("EngineStart", "OnPointerClick");
            Run(2);
            var input = Manager.GetManager<VehicleInputManager>();
            Assert.False(input.IsAutoShiftGear);
            Assert.Equal(SteerControlType.ArrowButtons, input.mobileInput.currentSteeringType);
            Assert.Equal(0, Car.ManualGear);   // the manual gearbox starts in neutral

            // Into first gear, out of the neutral asserted above, before the throttle is held.
            Tap("GearUp", "OnPointerClick");
            Tap("Throttle", "OnPointerDown");
            Run(4);
            // The gear reached after 4 s. Four more seconds at full throttle must not change it,
            // since only the gear buttons shift.
            int gear = Car.Gear;
            Assert.True(Car.SpeedKPH > 20);
            Run(4);
            Assert.Equal(gear, Car.Gear);
            Tap("GearUp", "OnPointerClick");
            Run(1);
            Assert.Equal(gear + 1, Car.Gear);
            // The throttle is still held from above, and steering left takes x below -1.
            Tap("SteerLeft", "OnPointerDown");
            Run(1);
            Assert.True(Car.transform.position.x < -1);
        }

        // Tilt steering with the device held level: the car keeps straight on.
        [Fact]
        public void TiltSteeringOnALevelDeviceKeepsTheCarStraight()
        {
            StartGame();
            Run(3);
            Tap("ControlsView", "Show");
            Tap("Mode_TOUCH", "OnClickElement");
            // Two steps on the steering picker from the touch mode's first choice reach tilt, as
            // asserted below.
            Tap("SteeringControlOptionsElement", "NextOptions");
            Tap("SteeringControlOptionsElement", "NextOptions");
            Tap("ControlsView", "Hide");
            Tap("SceneManager", "LoadOnlineScene");
            Run(4);
            WaitForTheCar("FreeRoam");
            Tap("EngineStart", "OnPointerClick");
            Run(2);
            Assert.Equal(SteerControlType.Tilt, Manager.GetManager<VehicleInputManager>().mobileInput.currentSteeringType);
            Press("Throttle", 3);
            Assert.True(Car.SpeedKPH > 20);
            // After 3 s of throttle, x stays within 0.5 of zero: a level device adds no steer.
            Assert.True(Car.transform.position.z > 10 && Mathf.Abs(Car.transform.position.x) < 0.5f);
        }

        [Fact]
        public void TheCarStaysUntilItsEngineIsStarted()
        {
            StartFreeRoam(engine: false);
            // With the engine off the throttle does nothing, so speed and RPM both stay zero.
            Press("Throttle", 2);
            Assert.Equal(0, Car.SpeedKPH);
            Assert.Equal(0f, Car.RPM);
            Assert.Contains(FmodRecord.Instances, e => e.Path == "event:/Vehicles/Tire Roll" && e.Playing && e.Parameters["Volume"] == 0f);   // no rolling sound at a standstill

            Tap("EngineStart", "OnPointerClick");
            Run(2);
            Press("Throttle", 2);
            Assert.True(Car.SpeedKPH > 20);
        }

        [Fact]
        public void TestDriveRunsFromTheIntroToTheTimesOfTheRun()
        {
            StartGame();
            Run(3);
            Tap("SceneManager", "LoadTestDriveScene");
            WaitForTheCar("TestDrive");
            // No pedal is pressed in this test: the car reaches 20 km/h on its own within 20 s.
            Assert.True(RunUntil(() => Car != null && Car.SpeedKPH > 20, 20));
            int gear = Car.ManualGear;
            Tap("GearUp", "OnPointerClick");   // the gearbox shifts by itself here: the button does nothing
            Run(0.5f);
            Assert.Equal(gear, Car.ManualGear);

            Assert.True(RunUntil(Shown<TestDriveModeStatsView>, 40));
            var stats = Active<TestDriveModeStatsView>();
            // Each time must fall between a lower bound and the next stage's time, so the times
            // rise from 0-100 through the quarter and the half to the finish.
            Assert.InRange(Seconds(stats.to100TimeText), 3f, Seconds(stats.quarterTimeText));
            Assert.InRange(Seconds(stats.quarterTimeText), 1f, Seconds(stats.halfTimeText));
            Assert.InRange(Seconds(stats.halfTimeText), 1f, Seconds(stats.completeTimeText));
            Assert.EndsWith(" KM/H", stats.quarterSpeedText.text);
            Assert.Equal("-", stats.highSpeedTimeText.text);   // the strip ends before the car's top speed
            Run(1);
            Assert.Contains(FmodRecord.Instances, e => e.Path == "event:/Music/Race Over" && e.Playing);
            // The plain test drive does not mark the drag race tutorial as played.
            Assert.False(Manager.DataManager.IsTutorialPlayed);

            Tap("Back", "OnPointerClick");   // the stats view's button leads back to the garage
            Run(1);
            Assert.Equal("Garage", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ShiftTutorialSlowsTimeAtEachShiftUntilThePlayerShifts()
        {
            StartGame();
            Run(3);
            // The first drag race offers the tutorial. OK accepts it and loads the TestDrive
            // scene, while the garage test declines it with Cancel.
            Tap("GameModeSelectionView", "OnDragRaceButton");
            Run(0.5f);
            Tap("MessageView", "OnOkButton");
            WaitForTheCar("TestDrive");
            Assert.True(RunUntil(Shown<DragRaceTurotialView>, 20));
            Run(1);
            // Held for the rest of the test.
            Tap("Throttle", "OnPointerDown");

            // At a shift point the time scale drops to near zero and stays there until the player
            // shifts.
            Assert.True(RunUntil(() => Time.timeScale < 0.001f, 20));
            Assert.Equal(1, Car.Gear);
            Tap("GearUp", "OnPointerClick");
            // The shift brings the time scale back to 1 within 3 s.
            Assert.True(RunUntil(() => Time.timeScale == 1f, 3));
            Tap("GearUp", "OnPointerClick");   // too early: input is off until the next shift point
            Run(0.2f);
            // Still second gear: the early tap was ignored.
            Assert.Equal(2, Car.ManualGear);

            Assert.True(RunUntil(() => Time.timeScale < 0.001f, 20));
            Host.Commands.Press("M");   // the game's key for the shift
            // After the last shift the run finishes and the stats come up.
            Assert.True(RunUntil(Shown<TestDriveModeStatsView>, 40));
            Assert.Equal(3, Car.Gear);
            // Set by finishing the tutorial, unlike the plain test drive above.
            Assert.True(Manager.DataManager.IsTutorialPlayed);
            Run(1);
            Assert.False(Shown<DragRaceTurotialView>());   // the stats are shown alone
        }

        [Fact]
        public void ChestTowedByTheChainToATentOpensTheRewardChest()
        {
            StartFreeRoam();
            // Coins before the run, to show that the chest pays something.
            long coins = Manager.DataManager.currencies.GetCurrency(CurrencyType.Coin);
            Tap("ChainButton", "OnPointerClick");
            Run(1);
            Press("Throttle", 5);
            Assert.True(RunUntil(() => Car.SpeedKPH == 0, 10));
            Assert.All(UnityEngine.Object.FindObjectsOfType<CamelController>(), c => Assert.True(c.isDie));   // run over on the way
            Press("Throttle", 3);

            // The chest view replaces the in-game view.
            Assert.True(RunUntil(Shown<DailyRewardChestView>, 15));
            Assert.False(Shown<InGameView>());
            Tap("Close", "OnPointerClick");   // the rewards are still being shown: the chest stays open
            Run(1);
            Assert.True(Shown<DailyRewardChestView>());
            // Close takes effect only once the close button has become interactable, after the
            // rewards are shown.
            Assert.True(RunUntil(() => Active<DailyRewardChestView>().closeButton.interactable, 15));
            Assert.True(Manager.DataManager.currencies.GetCurrency(CurrencyType.Coin) > coins);
            Tap("Close", "OnPointerClick");
            Run(1);
            Assert.False(Shown<DailyRewardChestView>());
            Assert.True(Shown<InGameView>());
            // Closing the chest also leaves the follow camera enabled.
            Assert.True(ProCameraController.Instance.enabled);
        }

        // The herd is sent to the section the car drives into; a camel in view stays where it is, the others go.
        [Fact]
        public void HerdMovesToANewSectionExceptTheCamelInView()
        {
            // The engine stays off, so the car stays at the start and only the section change
            // moves the herd.
            StartFreeRoam(engine: false);
            var herd = UnityEngine.Object.FindObjectOfType<CamelGroupController>();
            // Set by hand, so camel 0 counts as in view whatever the camera sees.
            herd.camels[0].isVisibleInCamera = true;
            Vector3 place = herd.camels[0].transform.position;
            FenteRel.CSD.Portals.PortalsManager.RaiseOnPortalChanged(7);   // the section north of the start
            // Checked with no Run in between: the herd moves inside the raise call itself.
            Assert.Equal(place, herd.camels[0].transform.position);
            Assert.True(herd.camels[1].transform.position.z > 300);
        }

        // Backwards into the patch of ultra-soft sand behind the start, where the car gets stuck.
        static void GetStuck()
        {
            StartFreeRoam();
            Press("Brake", 7);
            Assert.True(RunUntil(() => Car.SpeedKPH == 0, 10));
            // The car must end on the ultra-soft ground, the state the help button acts on.
            Assert.Equal(GroundType.UltraSoft, Manager.GetManager<OfflineModeGameManager>().vehicleFriction.GetCurrentGroudMaterial().groundType);
        }

        static GameObject TowTruck { get { return Manager.GetManager<OfflineModeGameManager>().towCarController.gameObject; } }

        [Fact]
        public void AfterTheAdTheTowTruckPullsTheStuckCarOut()
        {
            GetStuck();
            // Ads are left ready in this test, so help sends the tow truck without any payment.
            Tap("HelpButton", "OnPointerClick");
            Run(1);
            Assert.True(TowTruck.activeSelf);
            // Player input stays off for the whole tow.
            Assert.False(Manager.GetManager<VehicleInputManager>().enabled);

            // The truck deactivates when the tow is done. The car is then on hard ground and input
            // is back.
            Assert.True(RunUntil(() => !TowTruck.activeSelf, 30));
            Assert.Equal(GroundType.Hard, Manager.GetManager<OfflineModeGameManager>().vehicleFriction.GetCurrentGroudMaterial().groundType);
            Assert.True(Manager.GetManager<VehicleInputManager>().enabled);
        }

        [Fact]
        public void WithoutAnAdTheTowIsPaidWithKeysForTheMissingCoins()
        {
            // All three ad hosts are made not ready, so help falls back to paying coins.
            UnityEngine.Advertisements.Hosting.UnityAdsHost.Ready = false;
            ChartboostSDK.Hosting.ChartboostHost.Ready = false;
            GoogleMobileAds.Hosting.AdMobHost.Ready = false;
            GetStuck();
            var wallet = Manager.DataManager.currencies;
            // 50 coins against the 100-coin price leaves 50 missing, which costs 1 key.
            wallet.SetCurrency(CurrencyType.Coin, 50);
            long keys = wallet.GetCurrency(CurrencyType.Key);

            Tap("HelpButton", "OnPointerClick");
            Run(0.5f);
            Assert.Equal("CALL HELP CAR BY 100 COINS", Active<MessageView>().detailText.text);
            Tap("MessageView", "OnOkButton");
            Run(0.5f);
            Assert.False(TowTruck.activeSelf);   // 50 coins are too few: keys are offered for the rest
            // The second OK accepts the key offer: all 50 coins go and 1 key with them.
            Tap("MessageView", "OnOkButton");
            Run(0.5f);
            Assert.True(TowTruck.activeSelf);
            Assert.Equal(0, wallet.GetCurrency(CurrencyType.Coin));
            Assert.Equal(keys - 1, wallet.GetCurrency(CurrencyType.Key));
        }
    }
}
