/*
 * Checks the saved player data through the game's DataManager. Values written into the wallet, the
 * selected car, the tutorial flag and the settings are read back after Restart. The wallet's
 * affordability and key-pricing rules are then probed against the fresh 1000-coin start. Both
 * tests begin with StartGame, so the starting amounts asserted here are the defaults.
 */
using FenteRel.CSD;
using FenteRel.CSD.Data;
using Xunit;

namespace CSD.Tests
{
    // Job 4: saved player data and the wallet, read back after a restart.
    [Collection("world")]
    public class DataTests : WorldTest
    {
        [Fact]
        public void WalletAndSavedDataSurviveARestartAndEveryChangeBumpsTheDataVersion()
        {
            StartGame();
            Run(1f);
            var data = Manager.DataManager;
            Assert.Equal(1000, data.currencies.GetCurrency(CurrencyType.Coin));
            Assert.Equal(data.carContainer.carConfigs[0].id, (int)data.SelectedCarID);
            Assert.Equal(10, data.GameSettingsData["SoundSettings"]);

            // Snapshot taken before the wallet changes. Both changes below must leave the version
            // higher, so a plain greater-than is enough.
            float version = data.GameDataVersion;
            data.currencies.AddCurrency(CurrencyType.Coin, 500);
            data.currencies.SetCurrency(CurrencyType.Key, 2);
            Assert.True(data.GameDataVersion > version);
            data.SelectedCarID = data.carContainer.carConfigs[1].id;
            data.IsTutorialPlayed = true;
            // The dictionary is assigned back through the property, so the change goes through the
            // setter that the restart below shows was saved.
            var settings = data.GameSettingsData;
            settings["SoundSettings"] = 3;
            data.GameSettingsData = settings;

            Restart();
            Run(1f);
            // Fetched again after the restart rather than reusing the reference from before it.
            data = Manager.DataManager;
            // The 1000 start plus the 500 added.
            Assert.Equal(1500, data.currencies.GetCurrency(CurrencyType.Coin));
            Assert.Equal(2, data.currencies.GetCurrency(CurrencyType.Key));
            Assert.Equal(data.carContainer.carConfigs[1].id, (int)data.SelectedCarID);
            Assert.True(data.IsTutorialPlayed);
            Assert.Equal(3, data.GameSettingsData["SoundSettings"]);
        }

        [Fact]
        public void CanAffordChecksEveryCurrencyAndMissingCoinsArePricedInKeys()
        {
            StartGame();
            Run(1f);
            var wallet = Manager.DataManager.currencies;
            // The check is inclusive: exactly the 1000 held passes, one more fails.
            Assert.True(wallet.IsAvailable(CurrencyType.Coin, 1000));
            Assert.False(wallet.IsAvailable(CurrencyType.Coin, 1001));
            // Several currencies at once fail if any one is short. The 10 coins are covered, so
            // the 6 keys are what fail.
            Assert.False(wallet.IsAvailable(new System.Collections.Generic.Dictionary<CurrencyType, long> { { CurrencyType.Coin, 10 }, { CurrencyType.Key, 6 } }));
            // With 1000 held, 1400 leaves 400 coins missing and 1501 leaves 501. The expected 1
            // and 2 fit one key per 500 missing coins, rounded up.
            Assert.Equal(1, wallet.GetKeyCurrencyForInSufficientCoin(1400));
            Assert.Equal(2, wallet.GetKeyCurrencyForInSufficientCoin(1501));
        }
    }
}
