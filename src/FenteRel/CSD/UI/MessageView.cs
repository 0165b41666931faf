using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Dialog showing localized terms with OK, Cancel or key-spending buttons; a button closes the
    /// dialog and then runs its action.
    /// </summary>
    public class MessageView : View
    {
        public TMP_Text titleText;
        public TMP_Text detailText;
        public GameObject okButton;
        public GameObject cancelButton;
        public GameObject useKeyCurrencyButton;
        public TMP_Text keyCountText;

        private Action m_OnOk;
        private Action m_OnCancel;

        /// <summary>
        /// Terms are I2 localization keys. The dialog opens after delay seconds of real time;
        /// keyCount is shown only for USEKEYCURRENCY, whose key button confirms like OK.
        /// </summary>
        public void Show(string detailTerm, string titleTerm, float delay = 0, Action onOk = null, Action onCancel = null, DialogType dialogType = DialogType.MESSAGE, int keyCount = 0)
        {
            if (delay > 0)
            {
                DOVirtual.DelayedCall(delay, () => Show(detailTerm, titleTerm, 0, onOk, onCancel, dialogType, keyCount));
                return;
            }
            SetTerm(titleText, titleTerm);
            SetTerm(detailText, detailTerm);
            okButton.SetActive(dialogType != DialogType.USEKEYCURRENCY);
            cancelButton.SetActive(dialogType != DialogType.MESSAGE);
            useKeyCurrencyButton.SetActive(dialogType == DialogType.USEKEYCURRENCY);
            if (dialogType == DialogType.USEKEYCURRENCY)
            {
                keyCountText.text = keyCount.ToString();
            }
            // A new dialog replaces the actions of one still open.
            m_OnOk = onOk;
            m_OnCancel = onCancel;
            base.Show(false);
        }

        public void OnOkButton()
        {
            Close(m_OnOk);
        }

        public void OnCancelButton()
        {
            Close(m_OnCancel);
        }

        /// <summary>
        /// Hides before running the action, so the action may open another dialog.
        /// </summary>
        private void Close(Action action)
        {
            m_OnOk = null;
            m_OnCancel = null;
            Hide();
            if (action != null)
            {
                action();
            }
        }
    }
}
