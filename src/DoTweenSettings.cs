/*
 * On Start, sets DOTween's global default for time-scale-independent tweens from the inspector
 * flag.
 */
using DG.Tweening;
using UnityEngine;

public class DoTweenSettings : MonoBehaviour
{
    public bool timeIndependentTweening = true;
    
    private void Start()
    {
        DOTween.defaultTimeScaleIndependent = timeIndependentTweening;
    }
}
