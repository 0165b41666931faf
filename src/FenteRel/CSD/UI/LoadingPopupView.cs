using System.Collections;
using com.FenteRel.Network;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Popup with a message that covers the screen while a store purchase or a room join is
    /// under way. It hides itself when the purchase or the join ends, when the network drops, or
    /// after maxShowTime at the latest.
    /// </summary>
    public class LoadingPopupView : View
    {
        public TMP_Text messageText;
        /// <summary>
        /// Real seconds after which the popup gives up waiting.
        /// </summary>
        public float maxShowTime = 15f;

        #region Unity Callbacks
        public override void OnEnable()
        {
            base.OnEnable();
            UnityIAPManager.onPurchaseSuccess += UnityIAPManager_onPurchaseSuccess;
            UnityIAPManager.onPurchaseCancel += Close;
            NetworkListener.onJoinedRoom += Close;
            NetworkListener.onJoinRoomFail += Close;
            NetworkListener.onDisconnectFromNetwork += Close;
        }

        public override void OnDisable()
        {
            base.OnDisable();
            UnityIAPManager.onPurchaseSuccess -= UnityIAPManager_onPurchaseSuccess;
            UnityIAPManager.onPurchaseCancel -= Close;
            NetworkListener.onJoinedRoom -= Close;
            NetworkListener.onJoinRoomFail -= Close;
            NetworkListener.onDisconnectFromNetwork -= Close;
        }
        #endregion

        /// <summary>
        /// The message is an I2 term.
        /// </summary>
        public void Show(string messageTerm)
        {
            SetTerm(messageText, messageTerm);
            base.Show(false);
            StopCoroutine("WaitAndHide");
            StartCoroutine("WaitAndHide");
        }

        IEnumerator WaitAndHide()
        {
            yield return new WaitForSecondsRealtime(maxShowTime);
            Close();
        }

        void UnityIAPManager_onPurchaseSuccess(string buyItemId, long units)
        {
            Close();
        }

        void Close()
        {
            if (Active)
            {
                StopCoroutine("WaitAndHide");
                Hide();
            }
        }
    }
}
