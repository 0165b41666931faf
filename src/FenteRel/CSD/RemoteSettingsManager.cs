/*
 * Pulls configuration from Unity Remote Settings into public fields that other managers read:
 * social account names, up to six special offers, reward base prices, ad provider order and a
 * bonus percentage range. UpdateSettings runs all five loaders on Start and again on every
 * RemoteSettings.Updated. When a remote value is missing, social names fall back to built-in
 * defaults. Prices, ad orders and the bonus range fall back to the last value saved in
 * ObscuredPrefs, and a valid remote value overwrites that saved copy. Special offers are parsed
 * from comma-separated NAME=value strings into SpecialOfferDataList.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FenteRel.CSD.UI;
using UnityEngine;

namespace FenteRel.CSD
{
    public class RemoteSettingsManager : Manager
    {
        /// <summary>
        /// These defaults apply until SetSocialData runs, and that method restores them whenever
        /// the remote string is empty.
        /// </summary>
        public string youtubeUserName       = "ExampleDuneChannel";      
        public string twitterUserID         = "1000000001";     // Used to open the twitter app when it is installed.     
        public string twitterUserName       = "exampledunegamer";       // Used to open the twitter page in the browser when the app is not there. 
        public string instaGramUserName     = "exampledunegamer";


        /// <summary>
        /// Each field holds the raw remote string for one offer slot. An empty value or None leaves
        /// that slot of SpecialOfferDataList untouched.
        /// </summary>
        public string specialOffer1    = "None";

        public string specialOffer2    = "None";

        public string specialOffer3    = "None";

        public string specialOffer4    = "None";

        public string specialOffer5    = "None";

        public string specialOffer6    = "None";
        #region  DragRace Reward Data

        /// <summary>
        /// ObscuredInt keeps the value masked in memory. 500 applies only until SetRewardBasePrices
        /// replaces it.
        /// </summary>
        public ObscuredInt dragRaceRewardBasePrice = 500;

        #endregion

        #region  Climb Reward Data

        public ObscuredInt climbingRewardBasePrice = 200;

        #endregion

        /// <summary>
        /// Slot i holds the offer with id special_offer_(i+1) and is written only by
        /// UpdateSpecialOfferDataList.
        /// </summary>
        public List<SpecialOfferData> SpecialOfferDataList = new List<SpecialOfferData>(6);

        /// <summary>
        /// Replaced as a whole by SetInterstitialOrder after a successful parse; otherwise it keeps
        /// its inspector contents.
        /// </summary>
        public List<AdProvider> interstitialAdOrder = new List<AdProvider>();

        public List<AdProvider> videoAdOrder = new List<AdProvider>();

        /// <summary>
        /// x takes the first number and y the second from a two-item string; for example, 10,30
        /// gives (10, 30).
        /// </summary>
        public Vector2 bonusRewardPercentageRange = new Vector2(5,20);

        #region  Private Properties

        /// <summary>
        /// Persisted copy of the last positive remote price; reads return 500 when nothing has been
        /// stored.
        /// </summary>
        private int DragRaceRewardBasePrice
        {
            get { return ObscuredPrefs.GetInt("DragRace_Reward_BasePrice", 500); }
            set { ObscuredPrefs.SetInt("DragRace_Reward_BasePrice", value); }
        }

        private int ClimbingRewardBasePrice
        {
            get { return ObscuredPrefs.GetInt("Climbing_Reward_BasePrice", 200); }
            set { ObscuredPrefs.SetInt("Climbing_Reward_BasePrice", value); }
        }

        #endregion

        /// <summary>
        /// Loads settings once immediately, then subscribes, so every later remote fetch reapplies
        /// all settings.
        /// </summary>
        private void Start()
        {
            UpdateSettings();
            RemoteSettings.Updated += HandleRemoteUpdate;
        }

        private void OnConfirmDownload()
        {
            GlobalUIManager.GetView<LoadingView>().Show(false);            
            Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.climbingsanddune3d1");
        }

        /// <summary>
        /// Each missing or empty remote string restores that field's built-in default, so a remote
        /// value can change a name but can never blank it.
        /// </summary>
        private void SetSocialData()
        {
            youtubeUserName = RemoteSettings.GetString("youtubeUserName");
            if (string.IsNullOrEmpty(youtubeUserName))
            {
                youtubeUserName = "ExampleDuneChannel";
            }

            twitterUserID = RemoteSettings.GetString("twitterUserID");           
            if (string.IsNullOrEmpty(twitterUserID))
            {
                twitterUserID = "1000000001";
            }

            twitterUserName = RemoteSettings.GetString("twitterUserName");
            if (string.IsNullOrEmpty(twitterUserName))
            {
                twitterUserName = "exampledunegamer";
            }

            instaGramUserName = RemoteSettings.GetString("instaGramUserName");
            if (string.IsNullOrEmpty(instaGramUserName))
            {
                instaGramUserName = "exampledunegamer";
            }
        }

        /// <summary>
        /// Offer n, from 1 to 6, goes to list index n-1. A value that is empty or None skips
        /// parsing, so that slot keeps its previous data.
        /// </summary>
        private void SetSpecialOfferData()
        {
            
            specialOffer1 = RemoteSettings.GetString("specialOffer1");
          
            if (!string.IsNullOrEmpty(specialOffer1) && !specialOffer1.Equals("None"))
            {
                UpdateSpecialOfferDataList(0, specialOffer1);
            }

            specialOffer2 = RemoteSettings.GetString("specialOffer2");
            if (!string.IsNullOrEmpty(specialOffer2) && !specialOffer2.Equals("None"))
            {
                UpdateSpecialOfferDataList(1, specialOffer2);
            }

            specialOffer3 = RemoteSettings.GetString("specialOffer3");
            if (!string.IsNullOrEmpty(specialOffer3) && !specialOffer3.Equals("None"))
            {
                UpdateSpecialOfferDataList(2, specialOffer3);
            }

            specialOffer4 = RemoteSettings.GetString("specialOffer4");
            if (!string.IsNullOrEmpty(specialOffer4) && !specialOffer4.Equals("None"))
            {
                UpdateSpecialOfferDataList(3, specialOffer4);
            }

            specialOffer5 = RemoteSettings.GetString("specialOffer5");
            if (!string.IsNullOrEmpty(specialOffer5) && !specialOffer5.Equals("None"))
            {
                UpdateSpecialOfferDataList(4, specialOffer5);
            }

            specialOffer6 = RemoteSettings.GetString("specialOffer6");
            if (!string.IsNullOrEmpty(specialOffer6) && !specialOffer6.Equals("None"))
            {
                UpdateSpecialOfferDataList(5, specialOffer6);
            }
        }

        /// <summary>
        /// After Trim, each item must be an AdProvider member name, because Enum.Parse throws on
        /// any other text and one bad name aborts the whole update. For example, "A, B" splits into
        /// "A" and " B", and the trimmed names are parsed.
        /// </summary>
        private void SetInterstitialOrder(string interstitialData, string dataKey)
        {
            List<AdProvider> adOrder = new List<AdProvider>();
            string[]         orderArray = interstitialData.Split(',');
            foreach (string orderString in orderArray)
            {
                adOrder.Add((AdProvider)System.Enum.Parse (typeof(AdProvider), orderString.Trim ()));
            }
            
            // Split always returns at least one element, so this point is reached only when every
            // item parsed. The raw string is saved so it can be replayed when the remote key is
            // later absent.
            if (adOrder.Count > 0)
            {
                interstitialAdOrder = adOrder;
                ObscuredPrefs.SetString(dataKey, interstitialData);
            }
        }

        private void SetVideoAdOrder(string videoData, string dataKey)
        {
            List<AdProvider> adOrder   = new List<AdProvider>();
            string[]         orderArray = videoData.Split(',');
            foreach (string orderString in orderArray)
            {
                adOrder.Add((AdProvider)System.Enum.Parse (typeof(AdProvider), orderString.Trim ()));
            }
            
            if (adOrder.Count > 0)
            {
                videoAdOrder = adOrder;
                ObscuredPrefs.SetString(dataKey, videoData);
            }
        }

        /// <summary>
        /// The remote value wins; otherwise the string saved under the same key on an earlier run
        /// is parsed again. When both are empty, the lists keep their current contents.
        /// </summary>
        private void SetAdPriority()
        {
            string remoteDataKey = "Android_Interstitial_Ad_Order";
            string videoRemoteDataKey = "Android_Video_Ad_Order";

            string interstitialData = RemoteSettings.GetString(remoteDataKey);
            string savedData        = ObscuredPrefs.GetString(remoteDataKey, string.Empty);

            if (!string.IsNullOrEmpty(interstitialData))
            {                
                SetInterstitialOrder(interstitialData, remoteDataKey);
            }
            else if (!string.IsNullOrEmpty(savedData))
            {
                SetInterstitialOrder(savedData, remoteDataKey);
            }

            // interstitialData is reused here to hold the video ad order string.
            interstitialData = RemoteSettings.GetString(videoRemoteDataKey);
            savedData = ObscuredPrefs.GetString(videoRemoteDataKey, string.Empty);
            if (!string.IsNullOrEmpty(interstitialData))
            {                
                SetVideoAdOrder(interstitialData, videoRemoteDataKey);
            }
            else if (!string.IsNullOrEmpty(savedData))
            {
                SetVideoAdOrder(savedData, videoRemoteDataKey);
            }
        }

        /// <summary>
        /// Remote GetInt returns 0 for an absent key, so 0 or less counts as missing and the saved
        /// price is used; a positive value is stored for the next run. For example, remote 750 sets
        /// and saves 750, while remote 0 with nothing saved yields 500.
        /// </summary>
        private void SetRewardBasePrices()
        {
            #region  DragRace Reward Data

            dragRaceRewardBasePrice = RemoteSettings.GetInt("DragRace_Reward_BasePrice");
           
            if ((int)dragRaceRewardBasePrice <= 0)
            {
                dragRaceRewardBasePrice = DragRaceRewardBasePrice;
            }
            else
            {
                DragRaceRewardBasePrice = dragRaceRewardBasePrice;
            }

            #endregion

            #region  Climb Reward Data

            climbingRewardBasePrice = RemoteSettings.GetInt("Climbing_Reward_BasePrice");
            if ((int)climbingRewardBasePrice <= 0)
            {
                climbingRewardBasePrice = ClimbingRewardBasePrice;
            }
            else
            {
                ClimbingRewardBasePrice = climbingRewardBasePrice;
            }

            #endregion
        }

        /// <summary>
        /// Parses comma-separated pairs such as COIN=100,KEY=5. Names are matched after ToUpper and
        /// Trim, and items without '=' or with unknown names are ignored. Values go through
        /// int.Parse, which throws on non-numbers. Any recognised pair marks the offer active. For
        /// example, "coin=100, chestid=2" gives coin 100, chectIndex 2 and isOfferActive true.
        /// </summary>
        private void UpdateSpecialOfferDataList(int offerIndex, string offerString)
        {
            //                                          KEY=100 
            string[]         strArray = offerString.Split(',');
            SpecialOfferData data = new SpecialOfferData();
            // The id is 1-based: index 0 gives special_offer_1.
            data.offerID = "special_offer_" + (offerIndex + 1);

            for (int i = 0; i < strArray.Length; i++)
            {
                string[] dataPair = strArray[i].Split('=');

                if (dataPair.Length > 1 && dataPair[0].ToUpper().Trim().Equals("COIN"))
                {
                    data.isOfferActive = true;
                    data.coin = int.Parse(dataPair[1]);
                }

                if (dataPair.Length > 1 && dataPair[0].ToUpper().Trim().Equals("KEY"))
                {
                    data.isOfferActive = true;
                    data.key = int.Parse(dataPair[1]);
                }

                if (dataPair.Length > 1 && dataPair[0].ToUpper().Trim().Equals("PARTS"))
                {
                    data.isOfferActive = true;
                    data.part = int.Parse(dataPair[1]);
                }

                if (dataPair.Length > 1 && dataPair[0].ToUpper().Trim().Equals("CHESTID"))
                {
                    data.isOfferActive = true;
                    data.chectIndex = int.Parse(dataPair[1]);
                }

                if (dataPair.Length > 1 && dataPair[0].ToUpper().Trim().Equals("IMAGELINK"))
                {
                    data.isOfferActive = true;
                    data.imageLink     = (dataPair[1]);
                }
            }

            // A fresh object replaces the slot, so any field the new string leaves out goes back
            // to its default instead of keeping an earlier value.
            SpecialOfferDataList[offerIndex] = data;
        }

        /// <summary>
        /// Applies only a string with exactly two comma-separated integers, and int.Parse throws on
        /// decimals such as 2.5. The remote string is saved only after it parses, and the saved one
        /// is used only when the remote key is empty.
        /// </summary>
        private void SetBonusRewardData()
        {
            string remoteDataKey = "Bonus_Reward_Percentage_Range";
            string bonusData = RemoteSettings.GetString(remoteDataKey);
            string savedData        = ObscuredPrefs.GetString(remoteDataKey, string.Empty);

            if (!string.IsNullOrEmpty(bonusData))
            {
                string[] dataRange = bonusData.Split(',');
                if (dataRange.Length == 2)
                {
                    bonusRewardPercentageRange = new Vector2(int.Parse(dataRange[0]), int.Parse(dataRange[1]));
                    ObscuredPrefs.SetString(remoteDataKey, bonusData);
                }
            }
            else if (!string.IsNullOrEmpty(savedData))
            {
                string[] savedDataArray = savedData.Split(',');
                if (savedDataArray.Length == 2)
                {
                    bonusRewardPercentageRange = new Vector2(int.Parse(savedDataArray[0]), int.Parse(savedDataArray[1]));
                }
            }
        }

        /// <summary>
        /// The loaders share no state, but an exception in one, such as an unknown ad provider
        /// name, stops the loaders after it.
        /// </summary>
        private void UpdateSettings()
        {
            SetSocialData();
            SetSpecialOfferData();
            SetRewardBasePrices();
            SetAdPriority();
            SetBonusRewardData();
        }

        private void HandleRemoteUpdate()
        {
            UpdateSettings();
        }
    }

    /// <summary>
    /// Plain holder for one parsed offer. Counts stay 0 and isOfferActive stays false unless the
    /// offer string sets them.
    /// </summary>
    public class SpecialOfferData
    {
        public bool isOfferActive;
        public string offerID;
        public ObscuredInt coin;
        public ObscuredInt key;
        public ObscuredInt part;
        public ObscuredInt chectIndex;
        public string imageLink;
    }

}
