using System.Collections;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Start countdown of a race: counts down from countFrom, one number per stepTime, then hides
    /// and raises onGamePlayCounterFinish.
    /// </summary>
    public class GamePlayCounterView : View
    {
        public delegate void OnGamePlayCounterFinish();
        public static event OnGamePlayCounterFinish onGamePlayCounterFinish;

        public TMP_Text counterText;
        public int countFrom = 3;
        public float stepTime = 1f;

        /// <summary>
        /// Each Show starts the count again.
        /// </summary>
        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            StopCoroutine("CountDown");
            StartCoroutine("CountDown");
        }

        IEnumerator CountDown()
        {
            for (int i = countFrom; i > 0; i--)
            {
                counterText.text = i.ToString();
                yield return new WaitForSeconds(stepTime);
            }
            Hide();
            if (onGamePlayCounterFinish != null)
            {
                onGamePlayCounterFinish();
            }
        }
    }
}
