/*
 * Recolours a set of UI elements to show a selection state. Images change colour at once, texts
 * fade over about half a second with one coroutine each, and graphics can be set to ignore or
 * accept UI raycasts. Null or destroyed entries in any list are skipped. A new text fade or an
 * instant recolour first stops every coroutine on this component, so only the latest colour
 * request takes effect.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using FenteRel.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.Utility
{
    public class SelectedObjectHighlighter : MonoBehaviour
    {
        #region PUBLIC DATA
        public List<Image> selectedObjectImageList = new List<Image>();
        public List<TMP_Text> selectedObjectTextList = new List<TMP_Text>();
        public List<Graphic> selectedObjectButtonList = new List<Graphic>();
        #endregion

        #region PUBLIC ACTIONS
        public void SetImageColor(Color32 selectedImageColor)
        {
            for (int i = 0; i < selectedObjectImageList.Count; ++i)
            {
                if (selectedObjectImageList[i])
                {
                    selectedObjectImageList[i].color = selectedImageColor;
                }
            }
        }

        public void SetTextColor(Color32 selectedTextColor)
        {
            // Without this, an older fade still running would keep lerping the text toward its
            // previous colour.
            StopAllCoroutines();
            for (int i = 0; i < selectedObjectTextList.Count; ++i)
            {
                if (selectedObjectTextList[i])
                {
                    StartCoroutine(AnimateColor(selectedObjectTextList[i], selectedTextColor));
                }
            }
        }

        /// <summary>
        /// Applies both colours instantly with no fade, and stops any running text fade so it
        /// cannot overwrite the new colour.
        /// </summary>
        public void SetImageAndTextColor(Color32 selectedImageColor, Color32 selectedTextColor)
        {
            StopAllCoroutines();
            for (int i = 0; i < selectedObjectImageList.Count; ++i)
            {
                if (selectedObjectImageList[i])
                {
                    selectedObjectImageList[i].color = selectedImageColor;
                }
            }

            for (int i = 0; i < selectedObjectTextList.Count; ++i)
            {
                if (selectedObjectTextList[i])
                {
                    selectedObjectTextList[i].color = selectedTextColor;
                }
            }
        }

        public void SetButtonsInteractable(bool isInteractable)
        {
            for (int i = 0; i < selectedObjectButtonList.Count; ++i)
            {
                if (selectedObjectButtonList[i])
                {
                    // With raycastTarget off the graphic is not hit by UI raycasts, so pointer
                    // clicks pass through it.
                    selectedObjectButtonList[i].raycastTarget = isInteractable;
                }
            }
        }
        #endregion

        #region PRIVATE ACTIONS
        IEnumerator AnimateColor(Graphic targetGraphic, Color targetColor)
        {
            float rate = 2.0f;
            float percent = 0;
            // The start colour is captured once, so the fade is linear from it rather than from
            // each frame's result.
            Color fromColor = targetGraphic.color;
            while (percent < 1)
            {
                // At rate 2 and 60 frames per second percent grows about 0.033 a frame and ends in
                // roughly 30 frames; Color.Lerp clamps the final overshoot past 1 to the exact
                // target.
                percent += rate * Time.deltaTime;
                targetGraphic.color = Color.Lerp(fromColor, targetColor, percent);
                yield return 0;
            }
        }
        #endregion
    }
}
