using FenteRel.CSD.Data;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Bar over the garage screens showing the wallet's coins and keys, with a back button that
    /// goes back from the view that showed the bar, and a button to earn coins with a video ad.
    /// </summary>
    public class TopBar : View
    {
        public TMP_Text coinText;
        public TMP_Text keyText;
        public GameObject backButton;
        /// <summary>
        /// Coins given for a watched video.
        /// </summary>
        public int watchAdCoinReward = 100;

        private const string WatchAdPurpose = "TopBar_Free_Coins";
        private View m_Caller;
        private bool m_IsListening;

        #region Unity Callbacks
        public override void OnDisable()
        {
            base.OnDisable();
            ListenToWallet(false);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Without a caller the bar has no back button.
        /// </summary>
        public override void Show(bool isOptionalTween = false)
        {
            m_Caller = null;
            ShowBar(isOptionalTween);
        }

        public void Show(View caller, bool isOptionalTween = false)
        {
            m_Caller = caller;
            ShowBar(isOptionalTween);
        }

        public void OnWatchAdButton()
        {
            // Removed first so that a second press does not add the handlers twice.
            DeRegisterAdEvents();
            AdManager.onAdShowSuccessfully += AdManager_onAdShowSuccessfully;
            AdManager.onFailedToShowAd += AdManager_onFailedToShowAd;
            AdManager.onNoAdAvailable += AdManager_onNoAdAvailable;
            AdManager.ShowVideo(WatchAdPurpose, true);
        }
        #endregion

        #region Private Methods
        private void ShowBar(bool isOptionalTween)
        {
            base.Show(isOptionalTween);
            backButton.SetActive(m_Caller);
            ListenToWallet(true);
            UpdateWallet();
        }

        private void ListenToWallet(bool listen)
        {
            if (listen == m_IsListening)
            {
                return;
            }
            m_IsListening = listen;
            if (listen)
            {
                DataManager.currencies.AddCurrencyListener(CurrencyType.Coin, UpdateWallet);
                DataManager.currencies.AddCurrencyListener(CurrencyType.Key, UpdateWallet);
            }
            else if (DataManager)
            {
                // A wallet already destroyed (at the end of the game) took its listeners with it.
                DataManager.currencies.RemoveCurrencyListener(CurrencyType.Coin, UpdateWallet);
                DataManager.currencies.RemoveCurrencyListener(CurrencyType.Key, UpdateWallet);
            }
        }

        private void UpdateWallet()
        {
            coinText.text = DataManager.currencies.GetCurrency(CurrencyType.Coin).ToString();
            keyText.text = DataManager.currencies.GetCurrency(CurrencyType.Key).ToString();
        }

        private void DeRegisterAdEvents()
        {
            AdManager.onAdShowSuccessfully -= AdManager_onAdShowSuccessfully;
            AdManager.onFailedToShowAd -= AdManager_onFailedToShowAd;
            AdManager.onNoAdAvailable -= AdManager_onNoAdAvailable;
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// The ad events are shared, so each handler checks the purpose first.
        /// </summary>
        void AdManager_onAdShowSuccessfully(AdType adType, AdProvider adProvider, string adPurpose)
        {
            if (adPurpose.Equals(WatchAdPurpose))
            {
                DeRegisterAdEvents();
                DataManager.currencies.AddCurrency(CurrencyType.Coin, watchAdCoinReward);
            }
        }

        void AdManager_onFailedToShowAd(string adPurpose)
        {
            if (adPurpose.Equals(WatchAdPurpose))
            {
                DeRegisterAdEvents();
                GlobalUIManager.GetView<MessageView>().Show("No Video Ad Available", "WATCH AD FAILED");
            }
        }

        void AdManager_onNoAdAvailable(string adPurpose)
        {
            if (adPurpose.Equals(WatchAdPurpose))
            {
                DeRegisterAdEvents();
                GlobalUIManager.GetView<MessageView>().Show("No Video Ad Available", "WATCH AD FAILED");
            }
        }
        #endregion
    }
}
