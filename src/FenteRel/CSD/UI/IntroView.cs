using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Opening screen of the game. It reports its end once its in tween has played, or after
    /// introTime when it has no tween; hiding it is left to the caller.
    /// </summary>
    public class IntroView : View
    {
        public float introTime = 2f;

        public void Show(Action onComplete)
        {
            base.Show(false);
            StopAllCoroutines();
            StartCoroutine(WaitAndComplete(onComplete));
        }

        IEnumerator WaitAndComplete(Action onComplete)
        {
            if (uiTween)
            {
                while (uiTween.Sequence.IsPlaying())
                {
                    yield return null;
                }
            }
            else
            {
                yield return new WaitForSeconds(introTime);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
