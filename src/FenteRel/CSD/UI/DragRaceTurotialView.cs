using com.FenteRel.DOTweenExtension;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Drag race tutorial hints: the tutorial manager plays the first step (throttle) and the
    /// second step (shift) tween groups, and waits for this view's own in tween.
    /// </summary>
    [RequireComponent(typeof(UITweenOdin))]
    public class DragRaceTurotialView : View
    {
        public UITweenGroupOdin step1Group;
        public UITweenGroupOdin step2Group;
    }
}
