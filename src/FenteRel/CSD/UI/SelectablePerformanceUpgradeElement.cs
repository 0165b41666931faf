/*
 * Displays one upgrade card and forwards a click on it as the card's item index. SetConfig must
 * run first: it stores the config and the click callback and writes the price. UpdateCurrency can
 * later replace that price, and the currency property reads it back. SetState switches the
 * disabled and locked overlays, while Select and DeSelect only run the SelectableAnimation.
 */
using System;
using FenteRel.Upgrades;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// One card in the performance upgrade list; PerformanceUpgradeView fills it with SetConfig and
    /// moves it through the UpgradeItemState values.
    /// </summary>
    public class SelectablePerformanceUpgradeElement : MonoBehaviour
    {
        public Image itemIcon;
        public TMP_Text itemNameText;
        public TMP_Text itemDetailsText;
        public TMP_Text installPriceText;
        public GameObject disabledContent;
        public GameObject lockedContent;
        public SelectableAnimation selectableAnimation;

        public PerformanceUpgradeCardCofigurations cardConfig;
        public UpgradeItemState state;

        /// <summary>
        /// Null until SetConfig runs, so OnClickItem before SetConfig would throw.
        /// </summary>
        private Action<int> onSelectAction;

        public UpgradeCurrency currency
        {
            get { return cardConfig.itemPrice; }
        }

        public void SetConfig(PerformanceUpgradeCardCofigurations config, Sprite icon, Action<int> onSelectItem)
        {
            cardConfig = config;
            itemIcon.sprite = icon;
            itemNameText.text = config.itemName;
            itemDetailsText.text = config.itemDetails;
            onSelectAction = onSelectItem;
            UpdateCurrency(config.itemPrice);
        }

        /// <summary>
        /// An owned item gets an empty currency, so its price reads 0.
        /// </summary>
        public void UpdateCurrency(UpgradeCurrency price)
        {
            // The new price is written into cardConfig, so currency returns the most recent price
            // and not the price from the original config.
            cardConfig.itemPrice = price;
            installPriceText.text = price.GetCoins().ToString();
        }

        public void SetState(UpgradeItemState state)
        {
            this.state = state;
            // At most one overlay is visible at a time; any state other than Disabled or Locked
            // hides both.
            disabledContent.SetActive(state == UpgradeItemState.Disabled);
            lockedContent.SetActive(state == UpgradeItemState.Locked);
        }

        public void Select()
        {
            selectableAnimation.OnSelect();
        }

        public void DeSelect()
        {
            selectableAnimation.OnDeselect();
        }

        public void OnClickItem()
        {
            onSelectAction(cardConfig.itemIndex);
        }
    }
}
