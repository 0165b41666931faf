using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Gives this rect the size of another one, e.g. a dialog's frame the size of its laid-out text.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class UIRectSizeCopier : MonoBehaviour
    {
        public RectTransform source;

        public void SetSize()
        {
            Rect size = source.rect;
            ((RectTransform)transform).sizeDelta = new Vector2(size.width, size.height);
        }
    }
}
