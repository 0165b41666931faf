/*
 * Shows a localized dialog whose title and detail are set from I2 terms and whose visible buttons
 * depend on the DialogType. Show stores the given callbacks, which the OK and Cancel handlers
 * later invoke if set. After a short realtime delay it asks the two size copiers to resize the
 * dialog.
 */
namespace FenteRel.CSD.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using I2.Loc;
    using TMPro;

    public class StaticMessageView : View
    {
        #region Public Variables
        public GameObject okButton;
        public GameObject cancelButton;
        public GameObject useKeyCurrencyButton;
        public Localize titleTextLocalize;
        public Localize detailTextLocalize;
        public UIRectSizeCopier sizeCopier;
        public UIRectSizeCopier detailSizeCopier;
        public TMP_Text keyCountText;
        #endregion
        #region Private Variables
        private System.Action okAction;
        private System.Action cancelAction;
        #endregion
        #region Unity Callbacks
        public override void OnEnable()
        {
            base.OnEnable();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Each call overwrites both stored callbacks, so a later Show replaces the handlers of an
        /// earlier one; a null action makes its handler do nothing.
        /// </summary>
        public void Show(string detailsTerm, string titleTerm = "Title", System.Action okAction = null, System.Action cancelAction = null, DialogType dialogType = DialogType.MESSAGE, int keyCount = 0)
        {
            base.Show(false);
            this.titleTextLocalize.SetTerm(titleTerm);
            this.detailTextLocalize.SetTerm(detailsTerm);
            // Every button is hidden first so none stays visible from a previous dialog type; a
            // DialogType matching none of the checks below leaves all three hidden.
            this.okButton.SetActive(false);
            this.cancelButton.SetActive(false);
            this.useKeyCurrencyButton.SetActive(false);
            if (dialogType == DialogType.MESSAGE)
            {
                this.okButton.SetActive(true);
            }
            if (dialogType == DialogType.CONFIRM)
            {
                this.okButton.SetActive(true);
                this.cancelButton.SetActive(true);
            }
            if (dialogType == DialogType.USEKEYCURRENCY)
            {
                // keyCount is only displayed for USEKEYCURRENCY; other types ignore it.
                this.keyCountText.text = keyCount.ToString();
                this.useKeyCurrencyButton.SetActive(true);
                this.cancelButton.SetActive(true);
            }
            this.okAction = okAction;
            this.cancelAction = cancelAction;
            // The coroutine is started by name, so renaming WaitAndSetSize requires changing this
            // string too.
            StartCoroutine("WaitAndSetSize");
        }
        public void OnOkButtonAction()
        {
            if(okAction != null)
            {
                okAction();
            }
        }
        public void OnCancelButtonAction()
        {
            if(cancelAction!= null)
            {
                cancelAction();
            }
        }
        #endregion
        #region Private Methods
        private IEnumerator WaitAndSetSize()
        {
            // A realtime wait still elapses when Time.timeScale is zero, and the delay makes the
            // copiers read sizes after the new terms are set rather than in the same frame.
            yield return new WaitForSecondsRealtime(0.1f);
            sizeCopier.SetSize();
            detailSizeCopier.SetSize();
        }
        #endregion
    }
}
