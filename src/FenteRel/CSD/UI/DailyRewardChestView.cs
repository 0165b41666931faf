/*
 * Opens a reward chest: each possible reward of the chosen chest type is rolled on its own,
 * winners are spawned as item views, and a timeline plays the chest opening.
 * OnCompleteChestAnimation starts the reveal. The reveal pauses the timeline, shows rewards three
 * seconds apart, then resumes it briefly and enables the close button. Closing resumes the
 * timeline and returns to goBackView if one is set.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using I2.Loc;
using FenteRel.CSD.Utility;
using UnityEngine;
using UnityEngine.Playables;
using FenteRel.Utility;
using FenteRel.Rewards;
using System;
using Sirenix.OdinInspector;
namespace FenteRel.CSD.UI
{

    public class DailyRewardChestView : View
    {
        public RectTransform rewardRectParent;
        public GameObject rewardPrefab;
        [Tooltip("Less value probabilty has less chance ")]
        public RewardChestData rewardData;
        public PlayableDirector chestPlayable;
        public CustomButton closeButton;
        public TMP_Text titleText;
        public RewardChestMaterialSetter visualChest;
        public View goBackView;

        List<RewardChestItem> rewardList;
        public void Show(ChestType type, bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            // The close button stays disabled until AnimateEachReward has revealed every reward.
            closeButton.interactable = false;
            SetRandomRewards(rewardData.GetChestData(type));
            StartCoroutine("WaitAndShowChestAnimation");
            GlobalUIManager.ShowView<TopBar>();
            titleText.text = type.ToString() + " Chest";
            visualChest.SetChestType(type);
        }

        /// <summary>
        /// Same flow as Show(ChestType), but always for a metal chest.
        /// </summary>
        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            closeButton.interactable = false;
            SetRandomRewards(rewardData.GetChestData(ChestType.Metal));
            StartCoroutine("WaitAndShowChestAnimation");
            GlobalUIManager.ShowView<TopBar>();
            titleText.text = "Metal Chest";
            visualChest.SetChestType(ChestType.Metal);
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            chestPlayable.Resume();
            GlobalUIManager.HideView<TopBar>();
            if (goBackView)
            {
                goBackView.Show();
            }
            closeButton.interactable = false;
        }

        public void OnCompleteChestAnimation()
        {
            StartCoroutine("AnimateEachReward");
        }

        void ClearList()
        {
            // Destroy takes effect at the end of the frame, so childCount does not shrink while
            // this loop runs.
            for (int i = 0; i < rewardRectParent.childCount; ++i)
            {
                Destroy(rewardRectParent.GetChild(i).gameObject);
            }
        }
        void SetRandomRewards(List<RewardChestContainer> rewardData)
        {
            ClearList();
            rewardList = new List<RewardChestItem>();
            // Each container is rolled once; a roll of 0 adds nothing, so the list can end up
            // empty.
            for (int i = 0; i < rewardData.Count; ++i)
            {

                int amount = rewardData[i].GetRewardAmount();
                if (amount > 0)
                {
                    RewardChestItem item = Instantiate(rewardPrefab, rewardRectParent).GetComponent<RewardChestItem>();
                    item.Initialize(rewardData[i].rewardType, rewardData[i].rewardName, amount, rewardData[i].rewardSprite);
                    rewardList.Add(item);
                }               
            }
        }

        IEnumerator WaitAndShowChestAnimation()
        {
            // Delays the chest timeline by one second after the view opens.
            yield return new WaitForSeconds(1f);
            chestPlayable.Play(chestPlayable.playableAsset);
        }

        IEnumerator AnimateEachReward()
        {
            // Runs alongside the loop, so the timeline pauses one second into the reveal while
            // rewards keep appearing.
            StartCoroutine("WaitAndPausePlayable");
            for (int i = 0; i < rewardList.Count; ++i)
            {
                rewardList[i].Show();
                yield return new WaitForSeconds(3f);
            }
            yield return new WaitForSeconds(0.2f);
            // After the last reward the timeline resumes for half a second, then pauses again as
            // the close button turns on.
            chestPlayable.Resume();
            yield return new WaitForSeconds(0.5f);
            closeButton.interactable = true;
            chestPlayable.Pause();
        }

        IEnumerator WaitAndPausePlayable()
        {
            yield return new WaitForSeconds(1.0f);
            chestPlayable.Pause();
        }
    }
    /// <summary>
    /// Inspector data for one possible chest reward: a chance in percent, display data and an
    /// amount range.
    /// </summary>
    [Serializable]
    public class RewardChestContainer
    {
        public ChestRewards rewardType;
        public string rewardName;
        public float rewardPercentage;
        public Sprite rewardSprite;
        [MinMaxSlider(1, 10000, true)]
        public Vector2 rewardAmountRange;
        public int GetRewardAmount()
        {
            // A 0 to 99 roll below the percentage wins: 0 never wins, 100 always does.
            bool isRewarded = UnityEngine.Random.Range(0, 100) <  rewardPercentage;
            if(isRewarded)
            {
                // The float range result is truncated: a range of 50 to 100 returning 73.6 gives
                // 73.
                return (int)UnityEngine.Random.Range(rewardAmountRange.x, rewardAmountRange.y);
            }
            return 0;           
        }
    }
}
