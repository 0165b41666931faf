/*
 * Shows the end-of-race results for the climbing challenge and then awards coins. Show reads the
 * base price from remote settings and writes the race prize and time bonus into the reward items.
 * It then starts a chain of coroutines that reveals each active player panel, then each reward
 * with a running total, and credits the total once the total item's tween has finished. A separate
 * rewarded-video path subscribes to the ad manager's events and pays a random bonus on success. It
 * unsubscribes on whichever outcome matches its purpose string.
 */
using I2.Loc;
using Photon;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    public class ClimbingChallengeStatsView : View
    {
        public ClimbingChallengePlayerStatsView[] playersStatsView;
        public TMP_Text distanceTitleText;
        public TMP_Text timeTitleText;
        public RaceRewardItem totalRewardItem;
        public com.FenteRel.DOTweenExtension.UITweenOdin rewardPlusTween;
        public Dictionary<RewardType, RaceRewardItem> rewardItems;
        public AnimationCurve timeBonusRewardCurve;
        /// <summary>
        /// Base coin amount per player; Show overwrites this inspector default with the remote
        /// setting before any reward is calculated.
        /// </summary>
        public int rewardMultiplier=200;
        public com.FenteRel.DOTweenExtension.UITweenOdin tapTween;
        public com.FenteRel.DOTweenExtension.UITweenOdin bonusRewardTween;

        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            // Must run before AnimatePanel, since CalculateReward and the ad bonus both scale by
            // this value.
            rewardMultiplier = (int)Manager.GetManager<RemoteSettingsManager>().climbingRewardBasePrice;
            Initialize();
            AnimatePanel();
            GlobalUIManager.GetView<TopBar>().Show(this);
            Manager.GetManager<ChallengeModeUI>().HideView<ChallengeModeGamePlayView>();
            Manager.GetManager<ChallengeModeUI>().HideView<ChattingView>();
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            // AnimateEachPlayerInfo only showed active player panels, so only those are hidden
            // here.
            for (int i = 0; i < playersStatsView.Length; ++i)
            {
                if (playersStatsView[i].gameObject.activeSelf)
                {
                    playersStatsView[i].Hide();
                }
            }
            GlobalUIManager.HideView<TopBar>();
        }

        public void Initialize()
        {
        }

        void AnimatePanel()
        {
            CalculateReward();
            StartCoroutine("AnimateEachPlayerInfo");
        }

        void CalculateReward()
        {
            List<ChallengeModeGameState> players = Manager.GetManager<ChallengeModeGameManager>().gameStates;
            int first = 0;
            int total = 0;
            int timeBonus = 0;
            float maxTime = Manager.GetManager<ChallengeModeGameManager>().gameTimeLimit;
            float yourTime = 0;
            // Only a winner earns anything: the local player must own the first stats panel,
            // otherwise first stays 0 and both the prize and the time bonus come out as 0.
            if (PhotonNetwork.player.ID == playersStatsView[0].state.playerID)
            {
                first = 1;
                yourTime = playersStatsView[0].state.totalGameTime;
            }

            // Example: a multiplier of 200 and 3 players with the local player first gives 600;
            // any other player gets 0.
            total = rewardMultiplier * players.Count * first;
            // InverseLerp from the time limit down to 0 maps a faster finish to a higher value.
            // With a 120 s limit and a 30 s finish it gives 0.75, and the curve's value there
            // scales the prize, rounded up; a finish at or past the limit gives 0.
            timeBonus =  Mathf.CeilToInt(total*timeBonusRewardCurve.Evaluate(Mathf.InverseLerp(maxTime, 0, yourTime)));
            rewardItems[RewardType.RacePrize].reward.totalReward = total;
            rewardItems[RewardType.TimeBonus].reward.totalReward = timeBonus;
        }

        IEnumerator AnimateEachPlayerInfo()
        {
            // Waits a second, then shows each active player panel 0.25 s apart, and hands over to
            // AnimateReward one second after the last.
            yield return new WaitForSeconds(1);
            for (int i = 0; i < playersStatsView.Length; ++i)
            {
                if (playersStatsView[i].gameObject.activeSelf)
                {
                    playersStatsView[i].Show();
                    yield return new WaitForSeconds(0.25f);
                }
            }
            yield return new WaitForSeconds(1f);
            StartCoroutine("AnimateReward");
        }

        IEnumerator AnimateReward()
        {
            yield return new WaitForSeconds(0.5f);
            int total = 0;
            // Each reward item is revealed and added to the running total, which the total item's
            // text shows after the plus tween.
            foreach (KeyValuePair<RewardType, RaceRewardItem> each in rewardItems)
            {
                each.Value.Show();
                total = total + each.Value.reward.totalReward;
                yield return new WaitForSeconds(0.25f);
                rewardPlusTween.PlayTweenIn();
                yield return new WaitForSeconds(0.15f);
                totalRewardItem.reward.totalReward = total;
                totalRewardItem.rewardAmountText.text = total.ToString();
                yield return new WaitForSeconds(0.35f);
            }
            total = Mathf.Clamp(total, 0, total);
            tapTween.PlayTweenIn();
            bonusRewardTween.PlayTweenIn();
            totalRewardItem.Show();
            // Coins are credited only after the total item's in-tween stops running, so the tally
            // is on screen first.
            while (totalRewardItem.tween.inTween.isRunning)
            {
                yield return 0;
            }
            View.DataManager.currencies.AddCurrency(Data.CurrencyType.Coin, total);
        }

        public void OnTapToContinueButton()
        {
            // Leaves the Photon room before loading the garage scene, then shows an interstitial
            // ad tagged for this race.
            PhotonNetwork.LeaveRoom();
            Manager.GetManager<SceneManager>().LoadGarageScene();
            View.AdManager.ShowInterstitial("ClimbingChallenge_Race_Complete");
        }

        public void OnBonusReward()
        {
            // The handlers stay subscribed until one of them sees the matching purpose string, and
            // that handler then calls DeRegisterEvenets.
            AdManager.onAdShowSuccessfully += AdManager_onAdShowSuccessfully;
            AdManager.onFailedToShowAd += AdManager_onFailedToShowAd;
            AdManager.onNoAdAvailable += AdManager_onNoAdAvailable;           
            View.AdManager.ShowVideo("Bonus_VideoAd_Reward", false);
            bonusRewardTween.PlayTweenOut();
        }

   
        
        public void DeRegisterEvenets()
        {
            AdManager.onAdShowSuccessfully -= AdManager_onAdShowSuccessfully;
            AdManager.onFailedToShowAd -= AdManager_onFailedToShowAd;
            AdManager.onNoAdAvailable -= AdManager_onNoAdAvailable;
        }

        void AdManager_onNoAdAvailable(string adPurpose)
        {
            // Events for other ad purposes are ignored and the handlers stay subscribed.
            if(adPurpose.Equals("Bonus_VideoAd_Reward"))
            {
                DeRegisterEvenets();
                GlobalUIManager.GetView<MessageView>().Show("No Video Ad Available", "WATCH AD FAILED");
            }
          
        }

        void AdManager_onFailedToShowAd(string adPurpose)
        {
            if (adPurpose.Equals("Bonus_VideoAd_Reward"))
            {
                DeRegisterEvenets();
                GlobalUIManager.GetView<MessageView>().Show("No Video Ad Available", "WATCH AD FAILED");
            }
        }

        void AdManager_onAdShowSuccessfully(AdType adType, AdProvider adProvider, string adPurpose)
        {
            if (adPurpose.Equals("Bonus_VideoAd_Reward"))           
            {
                // The bonus is a random percentage from the remote range times the base price,
                // truncated: a 10 to 50 range with a base of 200 gives 20 to 100 coins.
                long randomCoin = (long)(Random.Range(Manager.RemoteSettingsManager.bonusRewardPercentageRange.x / 100f, Manager.RemoteSettingsManager.bonusRewardPercentageRange.y / 100f) * rewardMultiplier);
                View.DataManager.currencies.AddCurrency(Data.CurrencyType.Coin, randomCoin);
                DeRegisterEvenets();
                // The shown total adds the bonus to the stored race total without changing
                // reward.totalReward.
                totalRewardItem.rewardAmountText.text = (totalRewardItem.reward.totalReward + randomCoin).ToString();
                totalRewardItem.tween.PlayTweenIn();
            }
        }
      
    }
}
