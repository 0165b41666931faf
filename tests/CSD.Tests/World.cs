using System;
using System.IO;
using System.Reflection;
using UnityEngine.Hosting;

namespace CSD.Tests
{
    // Each test starts from an empty world, fresh stand-in services and its own saved-data folder.
    public abstract class WorldTest : IDisposable
    {
        protected WorldTest()
        {
            string data = Path.Combine(Path.GetTempPath(), "csd-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("CSD_DATA", data);
            Reset();
        }

        public void Dispose() { Reset(); }

        static void Reset()
        {
            UnityHost.Reset();
            ReloadDomain();
            DG.Tweening.DOTween.defaultTimeScaleIndependent = false;
            OneSignalHost.Reset();
            EveryplayHost.Reset();
            Photon.Hosting.PhotonHost.Reset();
            FMODUnity.Hosting.FmodRecord.Reset();
            AndroidDevice.Reset();
            SocialHost.Reset();
            RemoteSettingsHost.Reset();
            UnityEngine.Advertisements.Hosting.UnityAdsHost.Reset();
            ChartboostSDK.Hosting.ChartboostHost.Reset();
            GoogleMobileAds.Hosting.AdMobHost.Reset();
            UnityEngine.Purchasing.Hosting.StoreHost.Reset();
            UnityEngine.Analytics.Hosting.AnalyticsHost.Reset();
            NiobiumStudios.Hosting.WorldClockHost.Reset();
        }

        // A new process: the game's static events drop the handlers of the managers of earlier worlds, as Unity's
        // domain reload does.
        static void ReloadDomain()
        {
            foreach (var t in typeof(FenteRel.CSD.Manager).Assembly.GetTypes())
                foreach (var e in t.GetEvents(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                {
                    var f = t.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static);
                    if (f != null) f.SetValue(null, null);
                }
        }

        // The game as the host starts it: boot scene, then the frames.
        protected static void StartGame()
        {
            Host.Scenes.Register();
            UnityHost.LoadFirstScene();
        }

        // A restart: everything in memory goes, the saved data stays.
        protected static void Restart()
        {
            UnityHost.Reset();
            ReloadDomain();
            StartGame();
        }

        protected static void Run(float seconds) { UnityHost.RunSeconds(seconds); }

        // Work done in the background (EZThread, WWW, the local servers) lands on a later frame, however few simulated
        // seconds that took: frames run until the check holds, for up to 10 s of real time. Paced, they keep to the clock,
        // as on a device, where the game counts on the time that passes meanwhile (a drive-in) to cover that work.
        protected static bool RunUntil(Func<bool> done, bool paced = false)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 10) UnityHost.RunSeconds(0.1f, paced);
            return done();
        }

        static readonly FieldInfo s_PerformanceUpgraded =
            typeof(FenteRel.CSD.CarConfigController).GetField("isPerformanceUpgraded", BindingFlags.NonPublic | BindingFlags.Instance);

        // The car's power, worked out in the background once it loads (CarConfigController.ApplyAllPerformanceUpgrades),
        // has landed.
        protected static bool Powered(UnityEngine.Component car)
        {
            var config = car != null ? car.GetComponent<FenteRel.CSD.CarConfigController>() : null;
            return config != null && (bool)s_PerformanceUpgraded.GetValue(config);
        }

        protected static void Tap(string target, string method, params string[] args) { Host.Commands.Tap(target, method, args); }
    }

    [Xunit.CollectionDefinition("world", DisableParallelization = true)]
    public class WorldCollection { }
}
