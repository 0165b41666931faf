/*
 * Drives the started game through its networked services and checks what it does. The services
 * covered are the version check, cloud profile saves and loads, remote settings, the ad order, key
 * purchases, reminders, sharing, analytics, recording and the clock speed check. Tests that need
 * the local servers start them and publish their host list in the process-wide CSD_HOSTS variable,
 * then start the game and advance frames with Run or UnityHost.RunSeconds. Every log message the
 * game writes is collected in m_Log from construction on, so tests can wait for, or assert on,
 * exact lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using FenteRel.CSD;
using FenteRel.CSD.Data;
using FenteRel.CSD.UI;
using Newtonsoft.Json.Linq;
using Servers;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;
using Stores = UnityEngine.Purchasing.Hosting.StoreHost;

namespace CSD.Tests
{
    // Jobs 2, 3 (game service and cloud save), 5 and 26-33: the services, on their stand-ins and the local servers.
    [Collection("world")]
    public class ServiceTests : WorldTest, IDisposable
    {
        /// <summary>
        /// Holds only messages, in the order written, because OnLog drops the kind. Tests clear it
        /// before waiting for a second copy of a line that is already logged.
        /// </summary>
        readonly List<string> m_Log = new List<string>();

        public ServiceTests()
        {
            // xUnit builds a new instance for each test, so each test collects only its own log,
            // starting before the game does.
            UnityHost.LogWritten += OnLog;
        }

        /// <summary>
        /// Because the class lists IDisposable again, the interface maps to this method rather than
        /// to the base one. It calls base.Dispose last, so the base cleanup still runs after the
        /// handler and servers are gone.
        /// </summary>
        public new void Dispose()
        {
            UnityHost.LogWritten -= OnLog;
            LocalServers.Stop();
            // The variable is process-wide, so clearing it keeps the next test from resolving
            // server names to servers that were stopped.
            Environment.SetEnvironmentVariable("CSD_HOSTS", null);
            base.Dispose();
        }

        void OnLog(string kind, string message) { m_Log.Add(message); }

        // The local servers answer for the code's server names; the speed check only when asked, as the frames of a
        // test run faster than the clock.
        static void StartServers(bool speedCheck = false)
        {
            // LocalServers.Start returns the host entries joined by commas. Unless speedCheck is
            // set, every entry beginning with "timecheck." is dropped, so the game finds no
            // speed-check server.
            var hosts = LocalServers.Start().Split(',').Where(h => speedCheck || !h.StartsWith("timecheck."));
            Environment.SetEnvironmentVariable("CSD_HOSTS", string.Join(",", hosts));
        }

        // Frames at the clock's pace (the servers answer in real time) until the condition holds, 5 seconds at most.
        static void WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 5) UnityHost.RunSeconds(0.05f, paced: true);
        }

        bool Logged(string line) { return m_Log.Contains(line); }

        /// <summary>
        /// Takes the list's own lock before reading, the same lock the speed-check test takes when
        /// it counts requests.
        /// </summary>
        static bool Asked(string request) { lock (LocalServers.Requests) return LocalServers.Requests.Contains(request); }

        static bool Shown<T>() where T : View
        {
            // A view counts as shown only if its object is active in the hierarchy, so one that
            // exists but is hidden does not count.
            return UnityEngine.Object.FindObjectsOfType<T>().Any(v => v.gameObject.activeInHierarchy);
        }

        static long Coins { get { return Manager.DataManager.currencies.GetCurrency(CurrencyType.Coin); } }

        static string Text(View view, string name)
        {
            // Searches inactive children too. First throws if no text object has that exact name.
            return view.GetComponentsInChildren<TMPro.TMP_Text>(true).First(t => t.gameObject.name == name).text;
        }

        [Fact]
        public void AHigherServerVersionAsksForTheUpdate()
        {
            StartServers();
            // Per the test name, 2 is above the game's own version, so the update message must
            // appear. Its OK must then open GameManager.androidApplicationURL.
            LocalServers.Settings.AndroidVersion = 2;
            StartGame();
            WaitFor(Shown<StaticMessageView>);
            var update = UnityEngine.Object.FindObjectOfType<StaticMessageView>();
            // WaitFor does not fail on a timeout, so this assertion is what catches a message that
            // never came.
            Assert.True(Shown<StaticMessageView>());
            Assert.Equal("UPDATE", Text(update, "Title"));
            Tap("StaticMessageView", "OnOkButtonAction");
            Assert.Contains(Manager.GameManager.androidApplicationURL, UnityHost.OpenedUrls);
        }

        [Fact]
        public void ALowerServerVersionOrAFailedRequestShowsNothing()
        {
            StartServers();
            LocalServers.Settings.AndroidVersion = 0;
            StartGame();
            WaitFor(() => Asked("GET /csd/version"));
            // Seeing the request does not mean its answer was handled. Another 0.3 s of real time
            // passes before checking.
            UnityHost.RunSeconds(0.3f, paced: true);
            Assert.False(Shown<StaticMessageView>());
            // With the mapping gone, the next version request cannot resolve a host. Resuming from
            // pause is what makes the game ask again, and the failure must be logged, not shown.
            Environment.SetEnvironmentVariable("CSD_HOSTS", null);
            UnityHost.SetApplicationPause(false);
            Run(0.5f);
            Assert.False(Shown<StaticMessageView>());
            Assert.Contains(m_Log, l => l.StartsWith("Web eeror in Version Retriving"));
        }

        // Signs in with the game service on a fresh device of its own, until the cloud copy's answer is logged.
        void GameServiceLogin(string device, string answer)
        {
            // CSD_DATA names the folder the game keeps its local data in. Restarting after
            // changing it makes the game start as a device with whatever that folder holds.
            Environment.SetEnvironmentVariable("CSD_DATA", device);
            Restart();
            // Five seconds covers the intro, so the login view is up to be tapped.
            Run(5f);
            Tap("GameLoginView", "OnGameService");
            WaitFor(() => Logged(answer));
        }

        static JObject CloudCopy()
        {
            // The store is a JSON object keyed by "gameservice_id:" plus the user id. Each value
            // is the profile as a JSON string, which is why it is parsed a second time.
            var store = JObject.Parse(File.ReadAllText(Path.Combine(LocalServers.Folder, "server-profiles.json")));
            return JObject.Parse((string)store["gameservice_id:" + SocialHost.UserId]);
        }

        [Fact]
        public void GameServiceProgressIsSavedToTheCloudAndLoadedOnANewDevice()
        {
            string root = Environment.GetEnvironmentVariable("CSD_DATA");
            StartServers();
            // "No Data Found" is the answer when the server holds no copy for this user yet. A
            // fresh phone folder has no local profile either.
            GameServiceLogin(Path.Combine(root, "phone"), "Profile -> : No Data Found");
            Assert.Equal(ProfileType.GameService, Manager.ProfileManager.ProfileType);
            Assert.Equal(SocialHost.UserName, Manager.DataManager.UserName);
            Manager.DataManager.currencies.AddCurrency(CurrencyType.Coin, 4321);
            long coins = Coins;
            // Going to the background is what uploads the profile, so the test waits for the save
            // request before reading the store file.
            UnityHost.SetApplicationPause(true);
            WaitFor(() => Asked("POST /csd/profile/save"));
            Assert.Equal(coins, (long)CloudCopy()["currencies"]["Coin"]);

            // The tablet folder is another fresh device. The server now holds a copy, so the game
            // asks first, and the coins change only once OK is tapped.
            GameServiceLogin(Path.Combine(root, "tablet"), "Profile -> : NeedToUpdateData");
            Assert.NotEqual(coins, Coins);
            Assert.True(Shown<MessageView>());
            Tap("MessageView", "OnOkButton");
            Assert.Equal(coins, Coins);
        }

        // A cloud copy saved before a car was added loads all it holds; the new car keeps what this device has.
        [Fact]
        public void ACloudCopyWithoutACarOfThisVersionLoads()
        {
            StartServers();
            string falcon = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Falcon", "CarConfigData.json"));
            // The copy holds only car 0, filled with the Falcon config text, at dataVersion 1. It
            // is written to the store before login, so the server already has it when the game
            // fetches.
            var copy = new JObject { ["currencies"] = new JObject { ["Coin"] = 4321, ["Key"] = 9 }, ["carDatas"] = new JObject { ["0"] = falcon }, ["dataVersion"] = 1f };
            File.WriteAllText(Path.Combine(LocalServers.Folder, "server-profiles.json"), new JObject { ["gameservice_id:" + SocialHost.UserId] = copy.ToString() }.ToString());
            GameServiceLogin(Environment.GetEnvironmentVariable("CSD_DATA"), "Profile -> : NeedToUpdateData");
            Tap("MessageView", "OnOkButton");
            Assert.Equal(4321, Coins);
            // After loading, the game's data version is the copy's 1, not its own.
            Assert.Equal(1f, (float)Manager.DataManager.GameDataVersion);
        }

        [Fact]
        public void AnOlderCloudCopyIsOverwrittenWithoutAsking()
        {
            StartServers();
            GameServiceLogin(Environment.GetEnvironmentVariable("CSD_DATA"), "Profile -> : No Data Found");
            Manager.DataManager.currencies.AddCurrency(CurrencyType.Coin, 50);
            UnityHost.SetApplicationPause(true);
            // A plain save after "No Data Found" gives the first upload and a version to compare
            // against.
            WaitFor(() => Logged("Profile -> : Data Saving Success : {\"id\":\"gameservice_id:local-player-1\"}"));
            float saved = (float)CloudCopy()["dataVersion"];
            // Adding coins after the save leaves the local profile ahead of the cloud copy.
            Manager.DataManager.currencies.AddCurrency(CurrencyType.Coin, 50);

            // The success line from the first save is still in the log. Clearing it makes the next
            // wait see only the new save.
            m_Log.Clear();
            Tap("GameLoginView", "OnGameService");
            WaitFor(() => Logged("Profile -> : Data Saving Success : {\"id\":\"gameservice_id:local-player-1\"}"));
            Assert.False(Shown<MessageView>());
            // The overwrite happens without a MessageView and must raise the stored dataVersion
            // above the one saved before. It must also carry the full local coin balance.
            Assert.True((float)CloudCopy()["dataVersion"] > saved);
            Assert.Equal(Coins, (long)CloudCopy()["currencies"]["Coin"]);
        }

        // A fetch that failed tells nothing of the cloud copy: going to the background uploads nothing over it.
        [Fact]
        public void AfterAFailedCloudFetchNothingIsUploaded()
        {
            // No servers are started here, so CSD_HOSTS is unset and the fetch fails with this
            // exact resolve error.
            GameServiceLogin(Environment.GetEnvironmentVariable("CSD_DATA"),
                "Profile -> : Data fetching failed : Cannot resolve destination host: appservices.example (no CSD_HOSTS mapping)");
            Manager.DataManager.currencies.AddCurrency(CurrencyType.Coin, 50);
            UnityHost.SetApplicationPause(true);
            // Checked right after the pause, with no further frames run.
            Assert.DoesNotContain("Profile -> : Saving Profile", m_Log);
        }

        [Fact]
        public void RemoteSettingsAreReadAndFallBackToTheSavedValues()
        {
            // No servers are needed: remote settings come from RemoteSettingsHost.
            StartGame();
            Run(0.5f);
            var remote = Manager.RemoteSettingsManager;
            Assert.Equal(600, (int)remote.dragRaceRewardBasePrice);
            Assert.Equal(new[] { AdProvider.UnityAds, AdProvider.Chartboost, AdProvider.Admob }, remote.videoAdOrder);
            Assert.Equal(new Vector2(10, 25), remote.bonusRewardPercentageRange);
            Assert.True(remote.SpecialOfferDataList[0].isOfferActive);
            Assert.Equal(5000, (int)remote.SpecialOfferDataList[0].coin);

            // 0 and an empty order are values the game must not take. After the restart, the 600
            // base price and the UnityAds-first order from the earlier run remain.
            RemoteSettingsHost.Set("DragRace_Reward_BasePrice", 0);
            RemoteSettingsHost.Set("Android_Video_Ad_Order", "");
            Restart();
            Run(0.5f);
            Assert.Equal(600, (int)Manager.RemoteSettingsManager.dragRaceRewardBasePrice);
            Assert.Equal(AdProvider.UnityAds, Manager.RemoteSettingsManager.videoAdOrder[0]);
        }

        [Fact]
        public void AdsFollowTheRemoteOrderForBonusCoinsBannersAndInterstitials()
        {
            StartGame();
            Run(5f);
            long coins = Coins;
            // UnityAds is first in the remote order and is ready, so the first watch-ad plays
            // there exactly once.
            Tap("TopBar", "OnWatchAdButton");
            Run(0.5f);
            Assert.Single(UnityEngine.Advertisements.Hosting.UnityAdsHost.Shown);
            // With UnityAds not ready, the second tap must move to the next provider in the order
            // instead of reporting a failure. Both rewarded views count, so the balance rises by
            // 200 in all.
            UnityEngine.Advertisements.Hosting.UnityAdsHost.Ready = false;
            int failed = 0;
            AdManager.onFailedToShowAd += purpose => failed++;
            Tap("TopBar", "OnWatchAdButton");
            Run(0.5f);
            Assert.Contains("rewardedVideo", ChartboostSDK.Hosting.ChartboostHost.Shown);
            Assert.Equal(coins + 200, Coins);
            Assert.Equal(0, failed);

            // The extra argument is passed as the ad's purpose.
            Tap("AdManager", "ShowInterstitial", "Drag_Race_Complete");
            Assert.Contains("interstitial", ChartboostSDK.Hosting.ChartboostHost.Shown);
            Tap("AdManager", "ShowBanner");
            Assert.True(GoogleMobileAds.Hosting.AdMobHost.BannerVisible);
            Tap("AdManager", "HideBanner");
            Assert.False(GoogleMobileAds.Hosting.AdMobHost.BannerVisible);
        }

        [Fact]
        public void WithoutAVideoAnInterstitialStandsInOnlyIfThePlayerAgrees()
        {
            // The order holds only UnityAds and it is not ready, so no rewarded video can play at
            // all.
            RemoteSettingsHost.Set("Android_Video_Ad_Order", "UnityAds");
            UnityEngine.Advertisements.Hosting.UnityAdsHost.Ready = false;
            StartGame();
            Run(5f);
            long coins = Coins;
            Tap("TopBar", "OnWatchAdButton");
            // Declining the offer shows the failure message, whose titleText is checked before it
            // is dismissed.
            Tap("MessageView", "OnCancelButton");
            Assert.Equal("WATCH AD FAILED", Text(UnityEngine.Object.FindObjectOfType<MessageView>(), "titleText"));
            Tap("MessageView", "OnOkButton");

            Tap("TopBar", "OnWatchAdButton");
            // Agreeing plays an interstitial in place of the video, and it rewards 100 coins.
            Tap("MessageView", "OnOkButton");
            Run(0.5f);
            Assert.Equal(coins + 100, Coins);

            // A plain interstitial asked for afterwards is no video when it closes.
            int videos = 0;
            AdManager.onAdShowSuccessfully += (type, provider, purpose) => videos++;
            Tap("AdManager", "ShowChartboostIntertitialAd", "Drag_Race_Complete");
            Run(0.5f);
            // Two interstitials in all: the one that replaced the video and this plain one. The
            // counter attached only now must stay 0 for the plain one.
            Assert.Equal(2, ChartboostSDK.Hosting.ChartboostHost.Shown.Count(s => s == "interstitial"));
            Assert.Equal(0, videos);
        }

        [Fact]
        public void APurchaseFromTheKeyShopIsDeclinedOrRefusedByTheReceiptCheck()
        {
            StartGame();
            Run(5f);
            var garage = Manager.GetManager<GarageUIManager>();
            // The key purchase view is opened from the main view before buying, as a player would.
            garage.GetView<ShopView>().ShowKeyPurchesView(garage.GetView<MainView>());
            int cancels = 0;
            // A named delegate lets the finally block detach it from the static event, so later
            // tests do not keep counting into it.
            UnityIAPManager.PurchaseCancel onCancel = () => cancels++;
            UnityIAPManager.onPurchaseCancel += onCancel;
            try
            {
                long keys = Manager.DataManager.currencies.GetCurrency(CurrencyType.Key);
                Tap("UnityIAPManager", "PurchaseProduct", "csd.keys.10");
                // The loading popup covers the purchase while it is pending and is gone once the
                // store declines.
                Assert.True(Shown<LoadingPopupView>());
                Run(0.5f);
                Assert.False(Shown<LoadingPopupView>());

                // The second purchase is approved by the store but refused by the receipt check.
                // Both attempts count as cancels, and the key balance is unchanged.
                Stores.ApproveNextPurchase();
                Tap("UnityIAPManager", "PurchaseProduct", "csd.keys.10");
                Run(0.5f);
                Assert.Contains("Invalid receipt, not unlocking content", m_Log);
                Assert.Equal(2, cancels);
                Assert.Equal(keys, Manager.DataManager.currencies.GetCurrency(CurrencyType.Key));
                Assert.Equal(new[] { "csd.keys.10", "csd.keys.10" }, Stores.Requested);
            }
            finally { UnityIAPManager.onPurchaseCancel -= onCancel; }
        }

        [Fact]
        public void LocalRemindersAreScheduledAtStartAndForTheDailyReward()
        {
            StartGame();
            Run(0.5f);
            // Start schedules reminders 5 and 6, the second 72 hours ahead. The daily reward adds
            // reminder 1 at 24 hours.
            Assert.Equal(new[] { 5, 6 }, AndroidDevice.Notifications.Select(n => n.Id));
            Assert.Equal(TimeSpan.FromHours(72), AndroidDevice.Notifications[1].Delay);
            Tap("LocalNotificationManager", "SetDailyRewardNotification");
            Assert.Equal(TimeSpan.FromHours(24), AndroidDevice.Notifications.Single(n => n.Id == 1).Delay);
        }

        [Fact]
        public void PushNotificationsAreSubscribedAtStart()
        {
            StartGame();
            Run(0.5f);
            Assert.Contains("SUBSCRIPTION stateChanges.to.subscribed: True", m_Log);
        }

        [Fact]
        public void SocialPagesOpenInTheAppOrTheBrowserAndSharingReportsBack()
        {
            StartGame();
            Run(0.5f);
            var done = new List<string>();
            SocialManager.OnSocialFollowDone onFollow = p => done.Add(p);
            SocialManager.OnSocialSharingDone onShare = p => done.Add(p);
            SocialManager.onSocialFollowDone += onFollow;
            SocialManager.onSocialSharingDone += onShare;
            try
            {
                // The follow without its app installed opens the web page. With the twitter
                // package installed, OpenTwitterApp opens the app's own link instead.
                Tap("SocialManager", "FollowOnInstagram", "Follow");
                AndroidDevice.InstalledPackages.Add("com.twitter.android");
                Tap("SocialManager", "OpenTwitterApp");
                Manager.GetManager<SocialManager>().SocialShareWithTexture("Share", new Texture2D(4, 4));
                // 3.5 s gives the share time to finish. Its message must contain androidUrl, and
                // the assertion fixes the order: the share is reported before the follow.
                Run(3.5f);
                Assert.Equal(new[] { "https://www.instagram.com/exampledunegamer/", "twitter://user?user_id=1000000001" }, UnityHost.OpenedUrls);
                Assert.Contains(Manager.GetManager<SocialManager>().androidUrl, AndroidDevice.Shares.Single().Message);
                Assert.Equal(new[] { "Share", "Follow" }, done);
            }
            finally
            {
                SocialManager.onSocialFollowDone -= onFollow;
                SocialManager.onSocialSharingDone -= onShare;
            }
        }

        [Fact]
        public void ViewsLogTheirAnalyticsEvents()
        {
            StartGame();
            Run(5f);
            Tap("PerformanceUpgradeListView", "OnEngineUpgradeButton");
            Assert.Contains(UnityEngine.Analytics.Hosting.AnalyticsHost.Events, e => e.Key == "Engine Upgrade");
        }

        [Fact]
        public void RecordingStartsOnlyOnceReadyAndASharedRecordingUploads()
        {
            StartGame();
            // Asked before any frame has run, recording does not start. After 0.5 s it is ready
            // and the second request starts it.
            Tap("EveryPlayManager", "StartRecording");
            Assert.False(Manager.GetManager<EveryPlayManager>().IsRecording());
            Run(0.5f);
            int uploads = 0;
            EveryPlayManager.OnUploadingFinished onUploaded = () => uploads++;
            EveryPlayManager.onUploadingFinished += onUploaded;
            try
            {
                Tap("EveryPlayManager", "StartRecording");
                Assert.True(Manager.GetManager<EveryPlayManager>().IsRecording());
                Tap("EveryPlayManager", "StopRecording");
                Tap("EveryPlayManager", "ShareLastRecording");
                Run(0.5f);
                Assert.Equal(1, uploads);
            }
            finally { EveryPlayManager.onUploadingFinished -= onUploaded; }
        }

        [Fact]
        public void AnHonestClockPassesTheSpeedCheckAndAFastOneLoadsTheHackScene()
        {
            StartServers(speedCheck: true);
            StartGame();
            // 5.5 s of paced frames keeps game time level with the clock, so the speed check
            // passes and the scene stays Garage.
            UnityHost.RunSeconds(5.5f, paced: true);
            WaitFor(() => { lock (LocalServers.Requests) return LocalServers.Requests.Count(r => r == "GET /csd/speed") >= 2; });
            // Exactly two speed requests must have been made in that time.
            lock (LocalServers.Requests) Assert.Equal(2, LocalServers.Requests.Count(r => r == "GET /csd/speed"));
            Assert.Equal("Garage", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // Unpaced frames run game time ahead of the clock. The next check must load the Hack
            // scene, log the speed hack and stop time.
            Run(6f);
            WaitFor(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Hack");
            Assert.Equal("Hack", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Contains("Hack Detected : Speed Hack", m_Log);
            Assert.Equal(0f, Time.timeScale);
        }
    }
}
