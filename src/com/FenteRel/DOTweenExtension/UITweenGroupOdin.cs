/*
 * An Odin Inspector version of the group that plays UITweenOdin entries with a shared parent delay
 * plus each entry's own executionDelay. It can randomize those delays, and an inspector button
 * fills the list from child components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace com.FenteRel.DOTweenExtension
{
    public class UITweenGroupOdin : MonoBehaviour
    {
        [HideLabel]
        public UITweenGroupDataOdin group;


        /// <summary>
        /// The delays add up: parentGroupDelay 0.3 plus executionDelay 0.2 starts that entry 0.5 s
        /// after the call. isOptionalTween is passed through unchanged.
        /// </summary>
        public void PlayTweenGroupIn(float parentGroupDelay = 0f, bool isOptionalTween = false)
        {
            for (int i = 0; i < group.uiTweenerGroup.Length; i++)
            {
                group.uiTweenerGroup[i].uiTween.PlayTweenIn(parentGroupDelay + group.uiTweenerGroup[i].executionDelay, isOptionalTween);
            }
        }

        public void PlayTweenGroupOut(float parentGroupDelay = 0f, bool isOptionalTween = false)
        {
            for (int i = 0; i < group.uiTweenerGroup.Length; i++)
            {
                group.uiTweenerGroup[i].uiTween.PlayTweenOut(parentGroupDelay + group.uiTweenerGroup[i].executionDelay, isOptionalTween);
            }
        }

        /// <summary>
        /// Every entry's executionDelay is overwritten with a float between minValue and maxValue.
        /// This affects later play calls, and GetAllChildUITween later resets these delays to 0.
        /// </summary>
        public void SetRandomDelay(float minValue, float maxValue)
        {
            for (int i = 0; i < group.uiTweenerGroup.Length; i++)
            {
                group.uiTweenerGroup[i].executionDelay = UnityEngine.Random.Range(minValue, maxValue);
            }
        }

        [GUIColor(0, 1, 0, 1)]
        [Button("Get All Child UITween", ButtonSizes.Small)]
        void GetAllChildUITween()
        {
            // Passing true includes inactive children. GetComponentsInChildren also returns a
            // UITweenOdin on this object itself.
            UITweenOdin[] uiTweeners = gameObject.GetComponentsInChildren<UITweenOdin>(true);

            List<UITweenerGroupOdin> groupEntries = new List<UITweenerGroupOdin>();
            UITweenOdin rootUITween = gameObject.GetComponent<UITweenOdin>();
            for (int i = 0; i < uiTweeners.Length; i++)
            {
                // Entries are skipped when they are this object's own UITweenOdin, compared by
                // instance ID, so the group does not list its own root tween.
                if(rootUITween == null || (rootUITween != null && rootUITween.GetInstanceID() != uiTweeners[i].GetInstanceID()))
                {
                    UITweenerGroupOdin entry = new UITweenerGroupOdin();
                    entry.uiTween = uiTweeners[i];
                    entry.executionDelay = 0;
                    groupEntries.Add(entry);
                }
               
            }

            // The whole list is replaced, so any hand-set delays are reset to 0.
            group.uiTweenerGroup = groupEntries.ToArray();
        }
    }
}
