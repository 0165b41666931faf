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
    public static class Boot
    {
        public static void Build()
        {
            var root = Make<DontDestroyOnLoad>(null, "Boot").transform;
            Make<RoutineRunner>(root);
            Make<EventSystem>(root);
            Make<FmodBankLoader>(root);

            var game = Make<FenteRel.CSD.GameManager>(root);
            game.isLogEnabled = true;
            game.androidVersion = "1";
            game.iosVersion = "1";
            game.dragRaceAiConfig = new FenteRel.CSD.AI.DragRaceAiConfig();

            var data = Make<DataManager>(root);
            data.carContainer = Resources.Load<CarContainer>("CarContainer");
            data.currencies = new Currency
            {
                currenciesData = new Dictionary<CurrencyType, LongVariableSecure>
                {
                    { CurrencyType.Coin, Resources.Load<LongVariableSecure>("Currency/Coin") },
                    { CurrencyType.Key, Resources.Load<LongVariableSecure>("Currency/Key") },
                }
            };

            var profiles = Make<ProfileManager>(root);
            profiles.profiles = new Dictionary<ProfileType, Profile>
            {
                { ProfileType.Guest, new GuestProfile() },
                { ProfileType.GameCenter, new GameCenterProfile() },
                { ProfileType.GameService, new GameServiceProfile() },
            };
            profiles.fetchDataWebAPILink = "https://appservices.example/csd/profile/fetch";
            profiles.saveDataWebAPILink = "https://appservices.example/csd/profile/save";

            Make<FenteRel.CSD.SceneManager>(root);
            Make<TimeManager>(root);
            var sound = Make<SoundManager>(root);
            sound.garageMusic = Resources.Load<FmodSoundEvent>("Sound/GarageMusic");
            sound.selectButton = Resources.Load<FmodSoundSequence>("Sound/SelectButton");
            sound.backButton = Resources.Load<FmodSoundSequence>("Sound/BackButton");
            var ads = Make<AdManager>(root);
            ads.advertisements = new Dictionary<AdProvider, Advertise>
            {
                { AdProvider.UnityAds, new UnityAds() },
                { AdProvider.Chartboost, new ChartboostAds() },
                { AdProvider.Admob, new Admob() },
            };
            Make<RemoteSettingsManager>(root);
            Make<NetworkInitializer>(root, "Network").networkSource = NetworkSource.PUN;
            Make<UnityAnalyticsManager>(root);
            Make<UnityIAPManager>(root);
            var notifications = Make<LocalNotificationManager>(root);
            notifications.notificationSoundName = new List<string> { "notification" };
            notifications.notificationMessages = new List<FenteRel.Upgrades.UpgradeText>
            {
                Text("Your car misses you! Come back and race."),
                Text("The dunes are waiting. Take your car for a spin."),
            };
            Make<OneSignalManager>(root);
            Make<SocialManager>(root);
            Make<EveryPlayManager>(root);

            var ui = Make<GlobalUIManager>(root, "GlobalUI");
            ui.localizeFont = new Dictionary<string, TMPro.TMP_FontAsset>();
            var loading = Make<LoadingView>(ui.transform, active: false);
            loading.hintsDatabase = Resources.Load<GameHintsDatabase>("GameHints");
            Make<IntroView>(ui.transform, active: false);
            Make<GameLoginView>(ui.transform, active: false);
            Make<MessageView>(ui.transform, active: false);
            Make<StaticMessageView>(ui.transform, active: false);
            Make<InfoPopup>(ui.transform, active: false);
            Make<TopBar>(ui.transform, active: false);
            Make<LoadingPopupView>(ui.transform, active: false);
            Make<BetaInfoView>(ui.transform, active: false);
            Activate();
        }

        static FenteRel.Upgrades.UpgradeText Text(string en)
        {
            return new FenteRel.Upgrades.UpgradeText { text = new Dictionary<string, string> { { "en", en } } };
        }
    }
}
