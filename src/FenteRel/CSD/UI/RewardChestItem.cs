/*
 * A UI entry for one chest reward that displays the reward, animates it in and grants it.
 * Initialize sets the reward kind, amount, text and icon, and for a Part it picks a random locked
 * visual part and enlarges the item. Show moves the item up from below the middle parent while it
 * grows, then SetToPosition settles it back after a pause and saves the reward. Initialize must
 * run before Show, because SaveData relies on the type and partData it sets.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.FenteRel.DOTweenExtension;
using FenteRel.CSD.Data;

namespace FenteRel.CSD.UI
{
    public class RewardChestItem : MonoBehaviour
    {
        public ChestRewards type;
        public int rewardAmount;
        public Image rewardImage;
        public TMP_Text amountText;
        public UITweenOdin itemTween;
        public RectTransform middleParent, animatorRect;

        LockPartData partData;

        DataManager m_DataManager;
        /// <summary>
        /// Looks up the DataManager on first access and caches it for later calls.
        /// </summary>
        private DataManager DataManager
        {
            get
            {
                if (m_DataManager)
                {
                    return m_DataManager;
                }
                m_DataManager = Manager.GetManager<DataManager>();
                return m_DataManager;
            }
        }

        public void Initialize(ChestRewards type, string rewardName, int amount, Sprite spriteIcon)
        {
            gameObject.SetActive(true);
            this.type = type;
            rewardAmount = amount;
            // For any other type the text is left unchanged here; the Part branch below overwrites
            // it.
            if (type == ChestRewards.Coin || type == ChestRewards.Key)
                amountText.text = $"<size=40>{rewardAmount}\n<size=25>{rewardName}";
            rewardImage.sprite = spriteIcon;

            if (type == ChestRewards.Part)
            {
                // partData is kept so that SaveData unlocks this same part.
                partData = DataManager.GetRandomLockedVisualPart();
                amountText.text = $"<size=40>{partData.partName}\n<size=25>{DataManager.carContainer.carConfigs[partData.carId].carNameShort}";
                rewardImage.sprite = Resources.Load<Sprite>(partData.partSpritePath);

                //Fit to size
                var size = GetComponent<RectTransform>().rect;
                // Adds 100 to the width and 50 to the height, so a 200x150 item becomes 300x200.
                GetComponent<RectTransform>().sizeDelta = new Vector2(size.width + 100, size.height + 50);
            }
        }

        public void Show()
        {
            // Starts 100 units below the middle parent at half scale.
            animatorRect.position = middleParent.position + (Vector3.down * 100);
            animatorRect.localScale = Vector3.one * .5f;
            animatorRect.DOMove(middleParent.position, .3f).SetEase(Ease.OutExpo).OnComplete(SetToPosition);
            animatorRect.DOScale(1.25f, .3f).SetEase(Ease.OutExpo);
            itemTween.PlayTweenIn();
        }
        private void SetToPosition()
        {
            // The 1.5 second delay holds the enlarged item in the middle before it returns to its
            // local origin at normal scale.
            animatorRect.DOLocalMove(Vector3.zero, .3f).SetEase(Ease.InExpo).SetDelay(1.5f);
            animatorRect.DOScale(1, .3f).SetEase(Ease.InExpo).SetDelay(1.5f);
            // The reward is granted when the first move ends, not after the return animation.
            SaveData();
        }

        void SaveData()
        {
            if (type == ChestRewards.Coin)
            {
                DataManager dataManager = Manager.GetManager<DataManager>();
                dataManager.currencies.AddCurrency(CurrencyType.Coin, rewardAmount);
            }
            else if (type == ChestRewards.Key)
            {
                DataManager dataManager = Manager.GetManager<DataManager>();
                dataManager.currencies.AddCurrency(CurrencyType.Key, rewardAmount);
            }
            else if (type == ChestRewards.Part)
            {
                //Unlock part
                var unlocked = DataManager.carContainer.carConfigs[partData.carId].carConfigData.unlockedVisualUpgrades[partData.details.carBodyId][partData.details.dataConfigKey];
                // Unlocked parts are stored as one comma-separated string, so the new ID is
                // appended and the result written back.
                unlocked += "," + partData.partID;
                DataManager.carContainer.carConfigs[partData.carId].carConfigData.unlockedVisualUpgrades[partData.details.carBodyId][partData.details.dataConfigKey] = unlocked;
                // Saves only this part's car config.
                DataManager.carContainer.carConfigs[partData.carId].carConfigData.SaveConfig();
            }
        }
    }
}
