/*
 * Popup shown after a daily reward is claimed, filled from the reward's sprite, count and name;
 * closing it plays the claimed tween on the day item and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FenteRel.CSD.UI
{
    public class DailyRewardClaimPopup : View
    {
        public NiobiumStudios.Reward reward;
        public Image rewardImage;
        public TMP_Text rewardTextLocalize, rewardText;
        public override void Awake()
        {
            base.Awake();
        }

        public void InitPopup(NiobiumStudios.Reward reward)
        {
            this.reward = reward;
            // A count of 0 or less shows as blank. Part rewards show the raw name and clear the
            // localized label, while other rewards use the name as a localization term.
            string rewardCountString = reward.csdReward.rewardCount > 0 ? reward.csdReward.rewardCount.ToString() : string.Empty;
            if (reward.csdReward.RewardType != Rewards.RewardType.Part)
            {
                rewardText.text = rewardCountString.ToString();
                rewardTextLocalize.GetComponent<I2.Loc.Localize>().SetTerm(reward.csdReward.rewardName);

            }
            else
            {
                rewardText.text = reward.csdReward.rewardName;
                rewardTextLocalize.text = string.Empty;
            }

            rewardImage.sprite = reward.csdReward.sprite;
        }

        public void OnClose()
        {
            GarageUIManager.GetView<DailyRewardView>().PlayCurrentRewardClaimTween();
            Hide();
        }
    }
}
