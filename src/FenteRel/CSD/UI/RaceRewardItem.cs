using com.FenteRel.DOTweenExtension;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// One row of a race's reward list, showing the amount of its reward.
    /// </summary>
    public class RaceRewardItem : MonoBehaviour
    {
        public RaceRewardData reward;
        public TMP_Text rewardAmountText;
        public UITweenOdin tween;

        public void Init(RaceRewardData reward)
        {
            this.reward = reward;
        }

        /// <summary>
        /// Writes the current amount and plays the row in.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            rewardAmountText.text = reward.totalReward.ToString();
            tween.PlayTweenIn();
        }
    }
}
