/*
 * One day slot in the daily reward grid. DailyRewardView binds it with InitItem, sets its state
 * through SetClaimState and then calls RefreshItem to redraw it. The current day also gets the
 * view's shared particle moved onto it. OnClaim forwards the claim to the view's DailyRewards and
 * refreshes the view.
 */
using NiobiumStudios;
using Sirenix.OdinInspector;
using FenteRel.CSD.UI;
using UnityEngine;
using UnityEngine.UI;
namespace FenteRel.CSD.UI
{
    public class DailyRewardItem : SerializedMonoBehaviour
    {
        public DailyRewardView rewardView;
        public Reward reward;
        public int day;
        public DailyRewardState state;
        public Image rewardItemImage;
        public TMPro.TMP_Text rewardText;
        public TMPro.TMP_Text dayText;
        public Button rewardButton;
        public GameObject cliamedRewardLayer;
        public com.FenteRel.DOTweenExtension.UITweenOdin cliamedRewardLayerTween;
        public GameObject disabledImage;
        Image mainImage;

        public void InitItem(DailyRewardView rewardView,Reward reward, int day)
        {
            // mainImage is cached here, so InitItem must run before RefreshItem or
            // SetUnclaimedInProgress.
            mainImage = GetComponent<Image>();
            this.rewardView = rewardView;
            this.reward = reward;
            this.day = day;
            dayText.text = string.Empty + day;
            rewardItemImage.sprite = reward.csdReward.sprite;
            rewardText.GetComponent<I2.Loc.Localize>().SetTerm(reward.csdReward.rewardName);
        }

        public void RefreshItem(Color activeColor, Color deactiveColor)
        {
            // The claimed overlay is active only in the CLAIMED state; the other two states also
            // tween it out.
            cliamedRewardLayer.SetActive(state == DailyRewardState.CLAIMED);
            switch (state)
            {
                case DailyRewardState.UNCLAIMED_AVAILABLE:
                    ConsoleProDebug.LogToFilter("UNCLAIMED_AVAILABLE" + gameObject.name + string.Empty, "CSD");
                    cliamedRewardLayerTween.SetStateOut();
                    disabledImage.SetActive(false);
                    mainImage.color = activeColor;
                
                    break;
                case DailyRewardState.UNCLAIMED_UNAVAILABLE:
                    ConsoleProDebug.LogToFilter("UNCLAIMED_UNAVAILABLE" + gameObject.name + string.Empty, "CSD");
                    cliamedRewardLayerTween.SetStateOut();
                    disabledImage.SetActive(true);
                    mainImage.color = deactiveColor;
                    break;
                case DailyRewardState.CLAIMED:
                    ConsoleProDebug.LogToFilter("CLAIMED" + gameObject.name + string.Empty, "CSD");
                    disabledImage.SetActive(true);
                    mainImage.color = deactiveColor;
                    break;
                default:
                    break;
            }
        }

        public void SetUnclaimedInProgress(Color activeColor)
        {
            disabledImage.SetActive(false);
            mainImage.color = activeColor;
            SetParticle();
        }

        /// <summary>
        /// Only stores the state; nothing is redrawn until RefreshItem.
        /// </summary>
        public void SetClaimState(DailyRewardState state)
        {
            this.state = state;

        }

        public void PlayTween()
        {
            cliamedRewardLayerTween.PlayTweenIn();
            rewardView.UpdateRewardInfo();
        }

        void SetParticle()
        {
            // The particle system is shared by all items, so showing it here takes it from
            // whichever item held it before.
            rewardView.dayRewardParticle.transform.SetParent(transform);
            rewardView.dayRewardParticle.transform.localPosition = rewardItemImage.transform.localPosition;
            // Placing the particle one sibling index below the reward image puts it earlier in
            // draw order, so the image renders over it.
            rewardView.dayRewardParticle.transform.SetSiblingIndex(rewardItemImage.transform.GetSiblingIndex() - 1);
            rewardView.dayRewardParticle.Play();
        }

        public void OnClaim()
        {
            // The claim goes to DailyRewards first so that UpdateUI, which calls CheckRewards,
            // reads the new claim state; the particle is stopped afterwards.
            rewardView.dailyRewards.ClaimPrize();
            rewardView.readyToClaim = false;
            rewardView.UpdateUI();
            rewardView.dayRewardParticle.Stop();
        }
    }
}
