/*
 * Starts the in or out tweens of each listed UITween in a single loop, passing each entry's
 * executionDelay as its start delay. Staggering therefore comes only from those delays.
 */
using DG.Tweening;
using UnityEngine;

namespace com.FenteRel.DOTweenExtension
{
    public class UITweenGroup : MonoBehaviour
    {
        public UITweenGroupData group;

        public void PlayTweenGroupIn()
        {
            for (int i = 0; i < group.uiTweenerGroup.Length; i++)
            {
                group.uiTweenerGroup[i].uiTween.PlayTweenIn(group.uiTweenerGroup[i].executionDelay);
            }
        }

        public void PlayTweenGroupOut()
        {
            for (int i = 0; i < group.uiTweenerGroup.Length; i++)
            {
                group.uiTweenerGroup[i].uiTween.PlayTweenOut(group.uiTweenerGroup[i].executionDelay);
            }
        }
    }
}
