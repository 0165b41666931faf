/*
 * One entry in the car picker's scroll list. SetConfig fills in its name, preview, price and ready
 * and locked state. Select and DeSelect forward to its SelectableAnimation, and a click reports
 * itemIndex to the callback that SetConfig stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;
using TMPro;

namespace FenteRel.CSD.UI
{
    public class SelectableCarElement : MonoBehaviour
    {
        public int itemIndex;
        public GameObject readyContent;
        public GameObject downloadableContent;
        public Image itemIcon;
        public Localize downloadStatusText;
        public TMP_Text carNameText;
        public SelectableAnimation selectableAnimation;

        public int carUnlockPrice;

        private AspectRatioFitter m_AspectRatioFitter;
        private Action<int> onSelectAction;

        private bool m_isReady;
        public bool _isUnlocked = false;

        /// <summary>
        /// SetConfig uses the cached fitter, so Awake must have run before it is called.
        /// </summary>
        private void Awake()
        {
            m_AspectRatioFitter = GetComponentInChildren<AspectRatioFitter>();
        }

        public bool isReady
        {
            get => m_isReady;
            // Switches between the ready and download content and sets the matching localised
            // status term.
            set
            {
                m_isReady = value;
                readyContent.SetActive(value);
                downloadableContent.SetActive(!value);
                downloadStatusText.SetTerm(value ? "READY" : "DOWNLOAD");
            }
        }

        public bool IsUnlocked { get => _isUnlocked; set => _isUnlocked = value; }

        public void SetConfig(string name, int carPrice, Sprite preview, bool isReady, bool isUnlocked, Action<int> onSelectItem)
        {
            // Matches the fitter to the preview texture's shape: 512 by 256 gives 2, and the float
            // cast avoids integer division. preview must not be null.
            m_AspectRatioFitter.aspectRatio = preview.texture.width / (float)preview.texture.height;

            carNameText.text = name;
            carUnlockPrice = carPrice;
            itemIcon.sprite = preview;
            this.isReady = isReady;
            IsUnlocked = isUnlocked;
            onSelectAction = onSelectItem;
        }

        public void Select()
        {
            selectableAnimation.OnSelect();
        }

        public void DeSelect()
        {
            selectableAnimation.OnDeselect();
        }

        /// <summary>
        /// SetConfig must have run first, since the stored callback is invoked directly.
        /// </summary>
        public void OnClickItem()
        {
            onSelectAction(itemIndex);
        }
    }
}
