// The boot scene: the managers every scene reaches through Manager's accessors and the global views under
// GlobalUIManager, kept across scene loads, with the references the scene file would set.
using System.Collections.Generic;
using com.FenteRel.Network;
using FenteRel.Advertisement;
using FenteRel.CSD;
using FenteRel.CSD.Data;
using FenteRel.CSD.Profiles;
using FenteRel.CSD.UI;
using FenteRel.Extensions.CoroutineUtility;
using FenteRel.ScriptableFramework.Sound;
using FenteRel.ScriptableFramework.Variables;
using FenteRel.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// Builds every persistent manager and global view under one root. Each piece is created
    /// through Make and then has its fields filled in directly, in the order the later steps depend
    /// on.
    /// </summary>
    public static class Boot
    {
        /// <summary>
        /// Fields that reach back into objects made earlier are set near the end: the profile IDs,
        /// the store products, the offer slots and the static message view's texts. They run after
        /// the objects they read exist, and before Activate.
        /// </summary>
        public static void Build()
        {
            // With a null parent, Make gives a scene root. Its transform becomes the parent of
            // every manager below, so they all share the lifetime of the object carrying the
            // DontDestroyOnLoad component.
            var root = Make<DontDestroyOnLoad>(null, "Boot").transform;
            Make<RoutineRunner>(root);
            Make<EventSystem>(root);
            Make<FmodBankLoader>(root);

            var game = Make<FenteRel.CSD.GameManager>(root);
            game.isLogEnabled = true;
            game.androidVersion = "1";
            game.iosVersion = "1";
            // The drag-race AI gets a default config instance, created here rather than loaded,
            // and is switched on just below.
            game.dragRaceAiConfig = new FenteRel.CSD.AI.DragRaceAiConfig();
            game.isDragRaceAIEnabled = true;

            var data = Make<DataManager>(root);
            // Resources.Load returns null when no asset of that type sits at the path, and the
            // field then stays null.
            data.carContainer = Resources.Load<CarContainer>("CarContainer");
            // Only Coin and Key get a currency variable. The dictionary holds no entry for any
            // other CurrencyType.
            data.currencies = new Currency
            {
                currenciesData = new Dictionary<CurrencyType, LongVariableSecure>
                {
                    { CurrencyType.Coin, Resources.Load<LongVariableSecure>("Currency/Coin") },
                    { CurrencyType.Key, Resources.Load<LongVariableSecure>("Currency/Key") },
                }
            };

            var profiles = Make<ProfileManager>(root);
            // There is one profile object per ProfileType. The GameCenter and GameService entries
            // are read back by key further down, so those keys must stay in this dictionary.
            profiles.profiles = new Dictionary<ProfileType, Profile>
            {
                { ProfileType.Guest, new GuestProfile() },
                { ProfileType.GameCenter, new GameCenterProfile() },
                { ProfileType.GameService, new GameServiceProfile() },
            };
            // These are the endpoints the profile manager fetches profile data from and saves it
            // to.
            profiles.fetchDataWebAPILink = "https://appservices.example/csd/profile/fetch";
            profiles.saveDataWebAPILink = "https://appservices.example/csd/profile/save";

            Make<FenteRel.CSD.SceneManager>(root);
            // There are two fixed time steps keyed by TimeSample: 0.02 s (50 steps a second) for
            // SLOW and 0.01 s (100 steps a second) for FAST.
            Make<TimeManager>(root).fixedTimeData = new Dictionary<TimeSample, float> { { TimeSample.SLOW, 0.02f }, { TimeSample.FAST, 0.01f } };
            var sound = Make<SoundManager>(root);
            sound.garageMusic = Resources.Load<FmodSoundEvent>("Sound/GarageMusic");
            sound.selectButton = Resources.Load<FmodSoundSequence>("Sound/SelectButton");
            sound.backButton = Resources.Load<FmodSoundSequence>("Sound/BackButton");
            var ads = Make<AdManager>(root);
            // There is one Advertise instance per AdProvider key, each created with its default
            // constructor.
            ads.advertisements = new Dictionary<AdProvider, Advertise>
            {
                { AdProvider.UnityAds, new UnityAds() },
                { AdProvider.Chartboost, new ChartboostAds() },
                { AdProvider.Admob, new Admob() },
            };
            Make<RemoteSettingsManager>(root);
            // The lambda configures the initializer just made: its source is set to PUN and its
            // settings come from the PUN Settings asset in Resources.
            Make<NetworkInitializer>(root, "Network").With<NetworkInitializer>(n => { n.networkSource = NetworkSource.PUN; n.settings = Resources.Load<PUNSettings>("Network/PUN Settings"); });
            Make<UnityAnalyticsManager>(root);
            Make<UnityIAPManager>(root);
            var notifications = Make<LocalNotificationManager>(root);
            notifications.notificationSoundName = new List<string> { "notification" };
            // Both messages are English only, built by Text with a single "en" entry.
            notifications.notificationMessages = new List<FenteRel.Upgrades.UpgradeText>
            {
                Text("Your car misses you! Come back and race."),
                Text("The dunes are waiting. Take your car for a spin."),
            };
            Make<OneSignalManager>(root);
            Make<SocialManager>(root);
            Make<EveryPlayManager>(root);

            // The global UI root is parented to the boot root, so the views under it share that
            // root's lifetime.
            var ui = Make<GlobalUIManager>(root, "GlobalUI");
            // Each language key gets an empty TMP_FontAsset created at runtime, one for "en" and
            // one for "ar".
            ui.localizeFont = new Dictionary<string, TMPro.TMP_FontAsset>
            {
                { "en", ScriptableObject.CreateInstance<TMPro.TMP_FontAsset>() },
                { "ar", ScriptableObject.CreateInstance<TMPro.TMP_FontAsset>() },
            };
            var loading = Make<LoadingView>(ui.transform); // awake at load (StartSceneLoader needs its Awake), then hidden
            loading.hintsDatabase = Resources.Load<GameHintsDatabase>("GameHints");
            loading.backGroundImage = Make<UnityEngine.UI.Image>(loading.transform, "Background"); loading.backGroundImage.With<UnityEngine.UI.AspectRatioFitter>();
            // An inactive GameObject gets no Awake until it is first activated. These views
            // therefore wake only when first shown, unlike the loading view above.
            Make<IntroView>(ui.transform, active: false);
            var login = Make<GameLoginView>(ui.transform, active: false);
            login.logoImage = Make<UnityEngine.UI.Image>(login.transform, "Logo");
            login.logoImage.sprite = Resources.Load<Sprite>("CSDMain_en");
            Make<MessageView>(ui.transform, active: false);
            Make<StaticMessageView>(ui.transform, active: false);
            Make<InfoPopup>(ui.transform, active: false);
            Make<TopBar>(ui.transform, active: false);
            Make<LoadingPopupView>(ui.transform, active: false);
            Make<BetaInfoView>(ui.transform, active: false);

            // Services (issue 8): the cloud-save field names, the store's products, the six special offer slots and the
            // speed-hack check (an internal class of the game's, set by its serialized field names as the scene file does).
            profiles.profiles[ProfileType.GameCenter].apiFieldID = "gamecenter_id";
            // The dictionary indexer is used here, so these two lines throw KeyNotFoundException
            // if either key is missing from the profiles set above.
            profiles.profiles[ProfileType.GameService].apiFieldID = "gameservice_id";
            // Passing true makes GetComponentInChildren search inactive children too, so the store
            // manager made above is found whatever its active state.
            var store = root.GetComponentInChildren<UnityIAPManager>(true);
            // Each product ID maps to the amount it grants: 10 keys, 50 keys and 5000 coins. The
            // integer literals convert to ObscuredLong implicitly.
            store.ConsumableItem = new Dictionary<string, CodeStage.AntiCheat.ObscuredTypes.ObscuredLong> { { "csd.keys.10", 10 }, { "csd.keys.50", 50 }, { "csd.coins.5000", 5000 } };
            // Six default SpecialOfferData entries, one per offer slot.
            root.GetComponentInChildren<RemoteSettingsManager>(true).SpecialOfferDataList = new List<SpecialOfferData>
                { new SpecialOfferData(), new SpecialOfferData(), new SpecialOfferData(), new SpecialOfferData(), new SpecialOfferData(), new SpecialOfferData() };
            // The static message view was made inactive above, so the true flag is needed to find
            // it.
            var update = ui.GetComponentInChildren<StaticMessageView>(true);
            // With returns the Localize component it adds, and that component is what the view
            // keeps for its title and its detail.
            update.titleTextLocalize = Make<TMPro.TextMeshProUGUI>(update.transform, "Title").With<I2.Loc.Localize>();
            update.detailTextLocalize = Make<TMPro.TextMeshProUGUI>(update.transform, "Detail").With<I2.Loc.Localize>();
            update.sizeCopier = Make<UIRectSizeCopier>(update.transform, "Title Frame");
            // Each size copier's source is the RectTransform of the matching text. The cast holds
            // because a TextMeshProUGUI's transform is a RectTransform.
            update.sizeCopier.source = (RectTransform)update.titleTextLocalize.transform;
            update.detailSizeCopier = Make<UIRectSizeCopier>(update.transform, "Detail Frame");
            update.detailSizeCopier.source = (RectTransform)update.detailTextLocalize.transform;
            // The detector type is looked up by its full name in the assembly that holds
            // GameManager and is added by Type. AddComponent then returns it as a plain Component.
            var speedCheck = Make<Transform>(root, "SpeedHackDetector").gameObject.AddComponent(typeof(FenteRel.CSD.GameManager).Assembly.GetType("speedhackdetector.CustomeSpeedDetector"));
            // GetField without binding flags finds only public fields. The string is cast to
            // ObscuredString so SetValue gets the field's own type.
            speedCheck.GetType().GetField("apiUrl").SetValue(speedCheck, (CodeStage.AntiCheat.ObscuredTypes.ObscuredString)"https://timecheck.example/csd/speed");
            // Called only after every field above is set, and before the loading view is switched
            // off.
            Activate();
            // Hiding the loading view after Activate lets it wake first while still leaving the
            // scene with it hidden.
            loading.gameObject.SetActive(false);
        }

        /// <summary>
        /// Wraps one English string as an UpgradeText whose text dictionary holds only the "en"
        /// key.
        /// </summary>
        static FenteRel.Upgrades.UpgradeText Text(string en)
        {
            return new FenteRel.Upgrades.UpgradeText { text = new Dictionary<string, string> { { "en", en } } };
        }
    }
}
