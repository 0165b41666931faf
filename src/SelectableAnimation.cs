/*
 * Animates a selectable panel between rest and selected states. OnSelect grows it to targetSize,
 * fades the canvas group in, turns the image white and slides the title to targetPos; OnDeselect
 * returns size and title to the values captured in Start, fades out and applies targetColor. Each
 * call stops all coroutines first, including a title move still running, so a new state takes over
 * from wherever the old one stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectableAnimation : MonoBehaviour
{
    public CanvasGroup thisCanvas;
    public RectTransform thisTransform, titleTransform;
    public Vector2 targetPos;
    public AnimationCurve moveCurve;
    public Vector2 targetSize;
    public Image targetImage;
    public Color targetColor;
    /// <summary>
    /// Rest size and title position, taken in Start before any animation runs.
    /// </summary>
    private Vector2 initialSize, initialTitlePosition;
    void Start()
    {
        initialSize = thisTransform.sizeDelta;
        initialTitlePosition = titleTransform.anchoredPosition;
    }

    public void OnSelect()
    {
        StopAllCoroutines();
        StartCoroutine("SelectAnim");
    }
    public void OnDeselect()
    {
        StopAllCoroutines();
        StartCoroutine("DeSelectAnim");
    }

    IEnumerator SelectAnim()
    {
        // Rate 1 means about one second; deselect uses 0.5 for two seconds, and the title moves
        // take 0.5 and 1.5 seconds.
        float rate = 1f;
        float i = 0f;
        Vector2 size = thisTransform.sizeDelta;
        StartCoroutine("MoveForwardTitle");
        targetImage.color = Color.white;
        while (i < 1)
        {
            i += rate * Time.deltaTime;
            // Lerps from the size just written rather than a fixed start, so the steps compound
            // and the size nears the target faster than the curve alone: with a linear curve, i
            // 0.5 closes half of whatever gap is left.
            size = Vector2.Lerp(size, targetSize, moveCurve.Evaluate(i));
            thisTransform.sizeDelta = size;
            thisCanvas.alpha = Mathf.Lerp(thisCanvas.alpha, 1f, moveCurve.Evaluate(i));
            yield return 0;
        }
    }


    IEnumerator DeSelectAnim()
    {
        float rate = 0.5f;
        float i = 0f;
        Vector2 size = thisTransform.sizeDelta;
        StartCoroutine("MoveReverseTitle");
        targetImage.color = targetColor;
        while (i < 1)
        {
            i += rate * Time.deltaTime;
            size = Vector2.Lerp(size, initialSize, moveCurve.Evaluate(i));
            thisTransform.sizeDelta = size;
            thisCanvas.alpha = Mathf.Lerp(thisCanvas.alpha, 0f, moveCurve.Evaluate(i));
            yield return 0;
        }
    }

    IEnumerator MoveForwardTitle()
    {
        float rate = 2f;
        float i = 0f;
        Vector2 pos = titleTransform.anchoredPosition;
        Vector2 toPos = targetPos;
        while (i < 1)
        {
            i += rate * Time.deltaTime;
            // Unlike the size, the title lerps from a fixed start, so its motion follows the curve
            // exactly.
            titleTransform.anchoredPosition = Vector2.Lerp(pos, toPos, moveCurve.Evaluate(i));
            yield return 0;
        }
    }

    IEnumerator MoveReverseTitle()
    {
        float rate = 0.6666667f;
        float i = 0f;
        Vector2 pos = titleTransform.anchoredPosition;
        Vector2 toPos = initialTitlePosition;
        while (i < 1)
        {
            i += rate * Time.deltaTime;
            titleTransform.anchoredPosition = Vector2.Lerp(pos, toPos, moveCurve.Evaluate(i));
            yield return 0;
        }
    }
}
