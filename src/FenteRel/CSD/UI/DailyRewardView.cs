/*
 * Drives the daily reward calendar. DailyRewards, taken from the same GameObject, holds the reward
 * list and the claim timing. UpdateUI reads its last and available reward days, gives each day
 * item a state, picks currentRewardIndex, fills the right panel from it and toggles the claim
 * button or the timer. A claim goes through the world clock: OnClaimButton marks the request, and
 * OnInitialize, raised by DailyRewards, completes it when the refreshed state allows, restarts the
 * per-frame timer and reports a missing connection. OnClaimPrize then shows a popup or, for
 * chests, plays the item tween directly.
 */
using I2.Loc;
using NiobiumStudios;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Display state of one day item, set by UpdateUI and drawn by DailyRewardItem.RefreshItem.
    /// </summary>
    public enum DailyRewardState
    {
        UNCLAIMED_AVAILABLE,
        UNCLAIMED_UNAVAILABLE,
        CLAIMED
    }

    public class DailyRewardView : View
    {
        private LocalNotificationManager m_LocalNotificationManager;

        public Button buttonAdvanceDay;
        public Button buttonAdvanceHour;
        public Button buttonReset;
        public DailyRewards dailyRewards;
        public List<DailyRewardItem> dailyRewardItems;
        public TMP_Text timeDueText;
        public DailyRewardClaimPopup claimPopup;
        public com.FenteRel.DOTweenExtension.UITweenOdin mainBGTween;
        #region right panel
        [Header("Right Panel")]
        public TMP_Text dayText;
        public Image rewardImage;
        public TMP_Text rewardUnitText;
        public TMP_Text rewardNameText;      
        public GameObject claimButton;
        public TMP_Text timerText;
        #endregion

        #region Last Day Reward Info
        [Header("Last Day Reward Info")]
        public TMP_Text lastDayText;
        public TMP_Text lastInfoText;
        public Image lastRewardImage;
        public DG.Tweening.DOTweenAnimation giftBoxTween;      
        #endregion

        #region Particle And Color Info
        [Header("Particle And Color Info")]
        public ParticleSystem dayRewardParticle;
        public Color activeRewardColor, deactiveRewardColor;
        #endregion
        /// <summary>
        /// True when the current day can be claimed; UpdateUI and CheckTimeDifference set it, and a
        /// claim or the reset button clears it.
        /// </summary>
        internal bool readyToClaim;
        /// <summary>
        /// Looked up from the manager registry on first use and cached after that.
        /// </summary>
        public LocalNotificationManager LocalNotificationManager
        {
            get
            {
                if (m_LocalNotificationManager == null)
                {
                    m_LocalNotificationManager = Manager.GetManager<LocalNotificationManager>();
                }
                return m_LocalNotificationManager;
            }
        }
        public int currentRewardIndex;
        /// <summary>
        /// Set by the claim button so OnInitialize knows whether the clock reply should complete a
        /// claim; cleared when that reply is handled and whenever the view opens.
        /// </summary>
        private bool claimRequested;

        public override void Awake()
        {
            base.Awake();
            // Awake runs before OnEnable, so dailyRewards is set before its events are subscribed.
            dailyRewards = GetComponent<DailyRewards>();

            TermData termData = LocalizationManager.GetTermData(string.Empty);
            SetLocalizeFont();
        }

        public override void Start()
        {
            base.Start();
            InitTestButtons();
            InitializeDailyRewardItems();
            InitializeLastDayRewardInfo();
        }



        public override void OnEnable()
        {
            base.OnEnable();
            // Each subscription here is removed in OnDisable, so callbacks only arrive while the
            // view is enabled.
            dailyRewards.onClaimPrize += OnClaimPrize;
            dailyRewards.onInitialize += OnInitialize;
            LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
        

    }

        public override void OnDisable()
        {
            base.OnDisable();
            dailyRewards.onClaimPrize -= OnClaimPrize;
            dailyRewards.onInitialize -= OnInitialize;
            LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
        }

        public override void Show(bool isOptionalTween = false)
        {
            claimRequested = false;
            mainBGTween.PlayTweenIn();
            // UpdateUI runs before base.Show, so the items and right panel are filled before the
            // view appears.
            UpdateUI();
            base.Show(isOptionalTween);
            SetDayTexts();
            GlobalUIManager.GetView<TopBar>().Show(this,false);
            giftBoxTween.DOPlay();

        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            mainBGTween.PlayTweenOut();
            GlobalUIManager.GetView<TopBar>().Hide();
            giftBoxTween.DOPause();
            // Resets the scale left by the paused gift box tween so the next Show starts from
            // normal size.
            giftBoxTween.transform.localScale = Vector3.one;
            dayRewardParticle.Stop();
        }

        public void PlayCurrentRewardClaimTween()
        {
            // Targets the item before currentRewardIndex and wraps 0 to the last reward: index 3
            // tweens item 2, and index 0 with seven rewards tweens item 6. Called when the claim
            // popup closes.
            dailyRewardItems[currentRewardIndex > 0 ? currentRewardIndex - 1 : dailyRewards.dailyRewardData.rewards.Count - 1].PlayTween();
        }

        public void PlayCurrentRewardClaimTweenChest()
        {
            // Targets currentRewardIndex itself, except that 0 maps to the last reward: index 3
            // tweens item 3, and index 0 with seven rewards tweens item 6.
            dailyRewardItems[currentRewardIndex > 0 ? currentRewardIndex  : dailyRewards.dailyRewardData.rewards.Count - 1].PlayTween();
        }

        public void UpdateRewardInfo()
        {         
            SetDayTexts();
            // Needs currentRewardIndex to be a valid index into the reward list; a count of 0 or
            // less shows as blank.
            rewardImage.sprite = dailyRewards.dailyRewardData.rewards[currentRewardIndex].csdReward.sprite;
            rewardUnitText.text =  dailyRewards.dailyRewardData.rewards[currentRewardIndex].csdReward.rewardCount > 0 ? dailyRewards.dailyRewardData.rewards[currentRewardIndex].csdReward.rewardCount.ToString() : string.Empty;
            rewardNameText.GetComponent< I2.Loc.Localize>().SetTerm(dailyRewards.dailyRewardData.rewards[currentRewardIndex].csdReward.rewardName);
        }

        void SetDayTexts()
        {
            if (LocalizationManager.CurrentLanguageCode.Equals("en"))
            {
                // Days are shown 1-based; languages other than English use the Arabic label,
                // reshaped by ArabicFixer for display.
                dayText.text = "DAY " +(currentRewardIndex + 1).ToString();
            }
            else
            {
                dayText.text = ArabicSupport.ArabicFixer.Fix("اليوم " + (currentRewardIndex + 1).ToString());
            }
        }
        void InitTestButtons()
        {
            // Debug controls are wired only when assigned. The first two move the DailyRewards
            // debug clock on by a day or an hour and refresh the UI; the third resets the claim
            // history and the debug clock.
            if (buttonAdvanceDay)
                buttonAdvanceDay.onClick.AddListener(() =>
                {
                    dailyRewards.debugTime = dailyRewards.debugTime.Add(new TimeSpan(1, 0, 0, 0));
                    UpdateUI();
                });
            if (buttonAdvanceHour)
                buttonAdvanceHour.onClick.AddListener(() =>
                {
                    dailyRewards.debugTime = dailyRewards.debugTime.Add(new TimeSpan(1, 0, 0));
                    UpdateUI();
                });

            if (buttonReset)
                buttonReset.onClick.AddListener(() =>
                {
                    dailyRewards.Reset();
                    dailyRewards.debugTime = default(TimeSpan);
                    dailyRewards.lastRewardTime = DateTime.MinValue;
                    readyToClaim = false;
                });
        }

        void InitializeDailyRewardItems()
        {
            for (int i = 0; i < dailyRewards.dailyRewardData.rewards.Count; ++i)
            {
                // Item i is bound to reward i as day i+1, so the item list needs at least as many
                // entries as there are rewards.
                int day = i + 1;
                dailyRewardItems[i].InitItem(this,dailyRewards.dailyRewardData.rewards[i], day);
            }
        }

        void InitializeLastDayRewardInfo()
        {
            int index = dailyRewards.dailyRewardData.rewards.Count - 1;
            // The last day's number equals the reward count.
            lastDayText.text = dailyRewards.dailyRewardData.rewards.Count.ToString();
            lastRewardImage.sprite = dailyRewards.dailyRewardData.rewards[index].csdReward.sprite;
        }
        public bool IsWordClockInitialized()
        {
            return WorldClockBuilder.currentState == WorldClockBuilder.State.Initialized;
        }

        public bool IsRewardAvailable()
        {
            // Both availability checks return false until the world clock has initialized; after
            // that, CheckRewards refreshes availableReward before it is compared.
            if (WorldClockBuilder.currentState != WorldClockBuilder.State.Initialized)
            {
                return false;
            }
            dailyRewards.CheckRewards();


            return dailyRewards.availableReward > (ObscuredInt)0;
        }

        public bool IsRewardAvailableIgnoreFirstDay()
        {
            if (WorldClockBuilder.currentState != WorldClockBuilder.State.Initialized)
            {
                return false;
            }
            dailyRewards.CheckRewards();


            // Requires a day above 1, so an available day 1 does not count here.
            return dailyRewards.availableReward > (ObscuredInt)1;
        }

        public void UpdateUI()
        {
            dailyRewards.CheckRewards();
            bool isClaimAvailable = false;

            ObscuredInt lastReward = dailyRewards.lastReward;
            ObscuredInt availableReward = dailyRewards.availableReward;
            // -1 marks that no current item has been chosen yet; the first available or
            // not-yet-unlocked item takes it.
            currentRewardIndex = -1;
            for (int i = 0; i < dailyRewardItems.Count; ++i)
            {
                int day = dailyRewardItems[i].day;
                // Example with seven items, lastReward 2 and availableReward 3: days 1 and 2
                // become CLAIMED, day 3 becomes available and current (index 2), and days 4 to 7
                // are unavailable. With availableReward 0 instead, day 3 becomes current as the
                // first unavailable item and the claim button is hidden.
                if (day == availableReward)
                {
                    dailyRewardItems[i].SetClaimState(DailyRewardState.UNCLAIMED_AVAILABLE);
                    isClaimAvailable = true;
                    if (currentRewardIndex == -1)
                    {
                        currentRewardIndex = i;
                        UpdateRewardInfo();
                    }
                }
                else if (day <= lastReward)
                {
                    dailyRewardItems[i].SetClaimState(DailyRewardState.CLAIMED);
                    // When the final day counts as claimed, index 0 is chosen even if an earlier
                    // item already set the index, starting the cycle again on day 1.
                    if (day == dailyRewardItems.Count)
                    {
                        currentRewardIndex = 0;
                        UpdateRewardInfo();
                    }
                }
                else
                {
                    dailyRewardItems[i].SetClaimState(DailyRewardState.UNCLAIMED_UNAVAILABLE);
                    if (currentRewardIndex == -1)
                    {
                        currentRewardIndex = i;
                        UpdateRewardInfo();
                    }
                }
                dailyRewardItems[i].RefreshItem(activeRewardColor, deactiveRewardColor);
            }

            // If every day is claimed, all claimed overlays are tweened out after the items have
            // been refreshed.
            if (AllRewardClaimed())
            {
                ResetAllRewardUI();
            }

            // Highlights the current item and moves the shared particle onto it, relying on
            // currentRewardIndex having been set in the loop.
            dailyRewardItems[currentRewardIndex].SetUnclaimedInProgress(activeRewardColor);

            if (isClaimAvailable)
            {
                if (LocalizationManager.CurrentLanguageCode.Equals("en"))
                {
                    timeDueText.text = "REWARD READY TO CLAIM!";
                }
                else
                {
                    timeDueText.text = ArabicSupport.ArabicFixer.Fix("الهدية جاهزة لتحصل عليها");
                }

                claimButton.SetActive(true);
                timerText.gameObject.SetActive(false);
            }
            else
            {
                claimButton.SetActive(false);
                timerText.gameObject.SetActive(true);
            }
            // OnInitialize and CheckTimeDifference read the claim availability stored here
            // afterwards.
            readyToClaim = isClaimAvailable;
        }

        void SetLocalizeFont()
        {
            // The font is chosen by the current language code and applied to the day label and the
            // status text.
            TMP_FontAsset fontAsset =  GlobalUIManager.localizeFont[LocalizationManager.CurrentLanguageCode];
            dayText.font = fontAsset;
            timeDueText.font = fontAsset;
        }
        bool AllRewardClaimed()
        {
            // Returns true for an empty item list as well.
            for(int i=0; i< dailyRewardItems.Count; ++i)
            {
                if(dailyRewardItems[i].state != DailyRewardState.CLAIMED)
                {
                    return false;
                }
            }
            return true;
        }

        void ResetAllRewardUI()
        {
            for (int i = 0; i < dailyRewardItems.Count; ++i)
            {
                dailyRewardItems[i].cliamedRewardLayerTween.SetStateOut();            
            }
        }

        IEnumerator TickTime()
        {
            // Runs every frame until stopped; OnInitialize stops it by name before restarting it,
            // so only one copy runs.
            while (true)
            {
                dailyRewards.TickTime();
                CheckTimeDifference();
                yield return null;
            }
        }

        #region Ui CallBack
        public void OnClaimButton()
        {
            claimRequested = true;
            // The claim itself is not made here; it completes in OnInitialize if the clock reply
            // leaves readyToClaim set.
            dailyRewards.RequestClaimWordClock();           
        }
        public void OnGetFreeCoin()
        {
            GlobalUIManager.GetView<TopBar>().OnWatchAdButton();
        }
        #endregion
        #region Callbacks
        void OnClaimPrize(int day)
        {
            Reward reward = dailyRewards.GetReward(day);
            // Chest rewards skip the popup and play the item tween straight away; other rewards
            // open the claim popup, which plays the tween when it closes.
            if (reward.csdReward.RewardType != Rewards.RewardType.Chest)
            {
                claimPopup.InitPopup(reward);
                claimPopup.Show();
            }
            else
            {
                PlayCurrentRewardClaimTweenChest();
            }



        }

        void OnInitialize(bool error, string errorMessage)
        {
            if (!error)
            {
                bool showPopupReward = dailyRewards.keepOpen;

                UpdateUI();
                // Clearing readyToClaim makes CheckTimeDifference evaluate the timer: if the wait
                // is over it sets readyToClaim and runs UpdateUI again, otherwise it shows the
                // countdown.
                readyToClaim = false;                
                    CheckTimeDifference();
                    StopCoroutine("TickTime");
                    StartCoroutine("TickTime");
              
                if (readyToClaim && claimRequested)
                {
                    claimRequested = false;
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    // The analytics day is the 0-based currentRewardIndex.
                    parameters.Add("Current Day", currentRewardIndex.ToString());
                    View.UnityAnalyticsManager.LogEvent("Daily Reward", parameters);
                    dailyRewardItems[currentRewardIndex].OnClaim();
                    LocalNotificationManager.SetDailyRewardNotification();
                }
               



            }
            else if(claimRequested)
            {
                claimRequested = false;
                GlobalUIManager.GetView<MessageView>().Show("NO INTERNET DETAIL", "NO INTERNET TITLE");
            }
        }
     
        void CheckTimeDifference()
        {
            // Does nothing while a reward is ready, so the countdown stays still until UpdateUI or
            // a claim clears readyToClaim.
            if (!readyToClaim)
            {
                TimeSpan difference = dailyRewards.GetTimeDifference();
                // A difference of zero or less means the next reward is due.
                if (difference.TotalSeconds <= 0)
                {
                    readyToClaim = true;
                    UpdateUI();
                }
                else
                {
                    string nextRewardFormatted = dailyRewards.GetFormattedTime(difference);
                    if (LocalizationManager.CurrentLanguageCode.Equals("en"))
                    {
                        timeDueText.text = string.Format("NEXT REWARD IN", nextRewardFormatted);
                    }
                    else
                    {
                        string forstring = ArabicSupport.ArabicFixer.Fix("الجائزة القادمة بعد");
                        timeDueText.text = string.Format(forstring, nextRewardFormatted);
                    }

                    // The timer label always gets the formatted remaining time.
                    timerText.text = nextRewardFormatted;
                }
            }
        }
        #endregion

        void LocalizationManager_OnLocalizeEvent()
        {
            // Reapplies the language's font whenever the localization changes.
            SetLocalizeFont();
        }
    }
}
