using System;
using System.IO;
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
            StartGame();
        }

        protected static void Run(float seconds) { UnityHost.RunSeconds(seconds); }

        protected static void Tap(string target, string method, params string[] args) { Host.Commands.Tap(target, method, args); }
    }

    [Xunit.CollectionDefinition("world", DisableParallelization = true)]
    public class WorldCollection { }
}
