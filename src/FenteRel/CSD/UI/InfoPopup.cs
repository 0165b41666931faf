using System.Collections;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Short notice with a title and a detail term that hides itself after a time.
    /// </summary>
    public class InfoPopup : View
    {
        public TMP_Text titleText;
        public TMP_Text detailText;

        private Coroutine m_AutoHide;

        /// <summary>
        /// Time is in real seconds, so the notice also goes away while the game is paused. A
        /// second notice replaces the first and restarts the time.
        /// </summary>
        public void Show(string detailTerm, string titleTerm, float time = 2f)
        {
            SetTerm(titleText, titleTerm);
            SetTerm(detailText, detailTerm);
            base.Show(false);
            if (m_AutoHide != null)
            {
                StopCoroutine(m_AutoHide);
            }
            m_AutoHide = StartCoroutine(WaitAndHide(time));
        }

        IEnumerator WaitAndHide(float time)
        {
            yield return new WaitForSecondsRealtime(time);
            m_AutoHide = null;
            Hide();
        }
    }
}
