/*
 * Shows floating coin-amount popups drawn from a growing pool of CoinRewardItem objects. Each
 * request takes the first item whose in-tween is not running, or else instantiates one from
 * rewardCoin and adds it to the pool. It then resets the item's pose and alpha, writes the amount
 * and plays the in-tween. The world-position variant also adds the coins to the Coin currency and
 * places the popup over a 3D point, using the main camera and the parent canvas. The static
 * Instance points at the most recently awakened view.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    using Color = UnityEngine.Color;
    using DOTweenExtension = com.FenteRel.DOTweenExtension;
    public class CoinRewardItem : Sirenix.OdinInspector.SerializedMonoBehaviour
    {
        public TMP_Text coinText;
        public DOTweenExtension.UITweenOdin tween;
        public CanvasGroup canvasGroup;

        private void Awake()
        {
            // These lookups overwrite any inspector-assigned references with components on the
            // item's own object, so both components must exist there.
            tween = this.GetComponent<DOTweenExtension.UITweenOdin>();
            canvasGroup = this.GetComponent<CanvasGroup>();
        }
        public void SetCoins(long coins)
        {
            coinText.text = coins.ToString();
        }
    }
    public class CoinRewardView : View
    {
        public static CoinRewardView Instance;
        [SerializeField] public GameObject rewardCoin;
        [SerializeField] public List<CoinRewardItem> rewardItems;

        public RectTransform canvasRect;
        [SerializeField] public Canvas canvas;

        #region Unity Method
        public override void Awake()
        {
            base.Awake();
            Instance = this;
            // GetComponentInParent includes this object, so the view's own Canvas is used if it
            // has one. The canvas field is then taken from that same object.
            canvasRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            canvas = canvasRect.GetComponent<Canvas>();
        }
        public override void OnEnable()
        {
            base.OnEnable();
        }

        #endregion
        #region Methods
        public void ShowCoinReward(long coins)
        {
            CoinRewardItem item = GetNotRunnigItem();
            // A reused item keeps whatever rotation and alpha its last tween left, so both are
            // reset before each play.
            item.transform.localEulerAngles = new Vector3(0, 90, 0);
            item.canvasGroup.alpha = 1;
            item.SetCoins(coins);
            item.tween.PlayTweenIn();

        }
        public void ShowCoinRewardUsingWordPosition(long coins, Vector3 wordPosition)
        {
            // Only this variant credits currency; ShowCoinReward only displays the amount.
            Manager.DataManager.currencies.AddCurrency(Data.CurrencyType.Coin, coins);
            CoinRewardItem item = GetNotRunnigItem();
            item.transform.localEulerAngles = new Vector3(0, 90, 0);
            item.canvasGroup.alpha = 1;
            item.SetCoins(coins);
            item.transform.position = GetUIPositionFromWordPosition(wordPosition);
            item.tween.PlayTweenIn();
        }
        private Vector3 GetUIPositionFromWordPosition(Vector3 wordPosition)
        {
            Vector2 screenPosition = Camera.main.WorldToScreenPoint(wordPosition);
            Vector2 localPosition;

            // The screen point becomes a point local to the canvas rect, using the canvas camera.
            // TransformPoint then turns it back into a world position that transform.position
            // accepts.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPosition, canvas.worldCamera, out localPosition);
            return canvasRect.transform.TransformPoint(localPosition);
        }

        /// <summary>
        /// Items are never removed, so the pool grows only while several popups play at the same
        /// time.
        /// </summary>
        CoinRewardItem GetNotRunnigItem()
        {
            foreach (CoinRewardItem coinRewardItem in rewardItems)
            {
                if (!coinRewardItem.tween.inTween.isRunning)
                    return coinRewardItem;
            }
            return GetNewCoinRewardTween();
        }
        CoinRewardItem GetNewCoinRewardTween()
        {
            CoinRewardItem newCoinRewardTween = Instantiate(rewardCoin).GetComponent<CoinRewardItem>();
            newCoinRewardTween.tween.rectTrans.SetParent(transform);
            // SetParent keeps the world transform by default. Local position, rotation and scale
            // are therefore reset so the item sits at the view's origin at unit scale.
            newCoinRewardTween.tween.rectTrans.localPosition = Vector3.zero;
            newCoinRewardTween.tween.rectTrans.localRotation = Quaternion.identity;
            newCoinRewardTween.tween.rectTrans.localScale = Vector3.one;
            rewardItems.Add(newCoinRewardTween);
            return newCoinRewardTween;
        }
        #endregion
    }
}
