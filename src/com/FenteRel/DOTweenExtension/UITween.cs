/*
 * UITween moves one RectTransform through a configured "in" or "out" set of position, rotation,
 * scale and fade steps, either animated with DOTween or applied instantly. PlayTweenIn and
 * PlayTweenOut kill whatever is held in the shared sequence field and build a new Sequence. Each
 * entry's tweener is inserted at a time offset taken from its settings' priority, then the whole
 * sequence is delayed and played. They can also start a UITweenGroup at the same moment.
 * SetStateIn and SetStateOut jump straight to each entry's target values. The serializable classes
 * below hold these per-entry targets and settings, and only the member that matches tweenType is
 * read.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace com.FenteRel.DOTweenExtension
{
    public class UITween : MonoBehaviour
    {
        /// <summary>
        /// Position, rotation and scale tweens and the instant Set* calls all act on this
        /// transform.
        /// </summary>
        public RectTransform rectTrans;
        /// <summary>
        /// This is the fade target when forceCanvasFade is false, in both GetFadeTween and SetFade.
        /// </summary>
        public Image image;    // image graphics if any
        /// <summary>
        /// This is faded instead of image when forceCanvasFade is true, so the alpha applies to the
        /// whole group and its children.
        /// </summary>
        public CanvasGroup canvasGroup;

        /// <summary>
        /// PlayTweenIn and SetStateIn read these entries.
        /// </summary>
        public UITweenData inTween;
        /// <summary>
        /// PlayTweenOut and SetStateOut read these entries.
        /// </summary>
        public UITweenData outTween;

        [Tooltip("Force fade tween using canvas group")]
        public bool forceCanvasFade;

        [Tooltip("Will play all child UITweens")]
        public bool playTweenGroup;
        /// <summary>
        /// This is used only when playTweenGroup is true. It starts in the same call as this
        /// component's own sequence, not after that sequence finishes.
        /// </summary>
        public UITweenGroup uiTweenGroup;

        // UI Tween sequence that will be played
        Sequence sequence; 

        /// <summary>
        /// The delay argument postpones the start of the whole sequence. For example, with delay
        /// 0.5, an entry with priority 1 sits 1 s into the sequence, which starts 0.5 s after the
        /// call.
        /// </summary>
        public void PlayTweenIn(float delay = 0)
        {
            // A sequence still playing is killed, so it does not fight the new one.
            if (sequence != null)
                sequence.Kill();

            // Insert places each tween at an absolute time, so array order does not decide timing
            // and entries with equal priority overlap.
            sequence = DOTween.Sequence();
            for (int i = 0; i < inTween.uiTweeners.Length; i++)
            {
                // Get individual tween
                sequence.Insert(GetRelativeTweenPriority(inTween.uiTweeners[i]), GetRelativeTween(inTween.uiTweeners[i]));
            }
            sequence.SetDelay(delay);
            sequence.Play();

            // The group does not receive this method's delay argument. Each of its members uses
            // only its own executionDelay.
            if (playTweenGroup)
            {
                uiTweenGroup.PlayTweenGroupIn();
            }
        }

        /// <summary>
        /// This mirrors PlayTweenIn with outTween. Killing the old sequence here also stops an
        /// in-sequence midway, so each out tween moves from the current value toward its target.
        /// </summary>
        public void PlayTweenOut(float delay = 0)
        {
            if (sequence != null)
                sequence.Kill();

            sequence = DOTween.Sequence();
            for (int i = 0; i < outTween.uiTweeners.Length; i++)
            {
                // Get individual tween
                sequence.Insert(GetRelativeTweenPriority(outTween.uiTweeners[i]), GetRelativeTween(outTween.uiTweeners[i]));
            }
            sequence.SetDelay(delay);
            sequence.Play();

            if (playTweenGroup)
            {
                uiTweenGroup.PlayTweenGroupOut();
            }
        }

        // When you want to set ui state continously
        // State only depend on Move, Rotate, Scale, and Fade tween
        public void SetStateIn()
        {
            // Every in target is applied at once, ignoring duration, delay, priority and ease. A
            // running sequence is not killed, so it keeps updating the same properties.
            for (int i = 0; i < inTween.uiTweeners.Length; i++)
            {
                SetState(inTween.uiTweeners[i]);
            }
        }

        public void SetStateOut()
        {
            // This mirrors SetStateIn with the outTween entries.
            for (int i = 0; i < outTween.uiTweeners.Length; i++)
            {
                SetState(outTween.uiTweeners[i]);
            }
        }

        /// <summary>
        /// Only the member that matches tweenType is read, so the other three may be left unset. A
        /// type not listed here returns null.
        /// </summary>
        Tweener GetRelativeTween(UITweener tweener)
        {
            switch (tweener.tweenType)
            {
                case UITweenType.Position:
                    return GetPositionTween(tweener);
                case UITweenType.Rotation:
                    return GetRotationTween(tweener);
                case UITweenType.Scale:
                    return GetScaleTween(tweener);
                case UITweenType.Fade:
                    return GetFadeTween(tweener);
            }
            return null;
        }

        /// <summary>
        /// The priority is read from the same sub-settings that GetRelativeTween uses, so an
        /// entry's time and tween come from one source. An unlisted type gives 0.
        /// </summary>
        float GetRelativeTweenPriority(UITweener tweener)
        {
            switch (tweener.tweenType)
            {
                case UITweenType.Position:
                    return tweener.positionTweener.settings.priority;
                case UITweenType.Rotation:
                    return tweener.roatationTweener.settings.priority;
                case UITweenType.Scale:
                    return tweener.scaleTweener.settings.priority;
                case UITweenType.Fade:
                    return tweener.fadeTweener.settings.priority;
            }
            return 0;
        }

        /// <summary>
        /// A tweenType not listed here leaves the UI unchanged.
        /// </summary>
        void SetState(UITweener tweener)
        {
            switch(tweener.tweenType)
            {
                case UITweenType.Position:
                    SetPosition(tweener);
                    break;
                case UITweenType.Rotation:
                    SetRotation(tweener);
                    break;
                case UITweenType.Scale:
                    SetScale(tweener);
                    break;
                case UITweenType.Fade:
                    SetFade(tweener);
                    break;
            }
        }

        Tweener GetPositionTween(UITweener tweener)
        {
            // DOAnchorPos3D animates anchoredPosition3D, the same property that SetPosition
            // assigns, so the tweened end state and the instant state match.
            Tweener tween = rectTrans.DOAnchorPos3D(tweener.positionTweener.toPos, tweener.positionTweener.settings.duration).SetDelay(tweener.positionTweener.settings.delay); 
            // An easeType of Default uses the Ease enum value. Any other easeType uses the
            // easeCurve AnimationCurve.
            if (tweener.positionTweener.settings.easeType == UITweenEaseType.Default)
            {
                tween.SetEase(tweener.positionTweener.settings.ease);
            }
            else
            {
                tween.SetEase(tweener.positionTweener.settings.easeCurve);
            }
            return tween;
        }

        Tweener GetRotationTween(UITweener tweener)
        {
            // toRotation is a set of Euler angles in degrees. It is also the value SetRotation
            // writes to eulerAngles.
            Tweener tween = rectTrans.DORotate(tweener.roatationTweener.toRotation, tweener.roatationTweener.settings.duration).SetDelay(tweener.roatationTweener.settings.delay); 
            if (tweener.roatationTweener.settings.easeType == UITweenEaseType.Default)
            {
                tween.SetEase(tweener.roatationTweener.settings.ease);
            }
            else
            {
                tween.SetEase(tweener.roatationTweener.settings.easeCurve);
            }
            return tween;
        }

        Tweener GetScaleTween(UITweener tweener)
        {
            // toScale is an absolute localScale, not a multiplier of the current scale.
            Tweener tween = rectTrans.DOScale(tweener.scaleTweener.toScale, tweener.scaleTweener.settings.duration).SetDelay(tweener.scaleTweener.settings.delay); 
            if (tweener.scaleTweener.settings.easeType == UITweenEaseType.Default)
            {
                tween.SetEase(tweener.scaleTweener.settings.ease);
            }
            else
            {
                tween.SetEase(tweener.scaleTweener.settings.easeCurve);
            }
            return tween;
        }

        Tweener GetFadeTween(UITweener tweener)
        {
            Tweener tween;
            // The same flag chooses the fade target in SetFade, so animated and instant fades act
            // on the same object.
            if(forceCanvasFade)
            {
                tween = canvasGroup.DOFade(tweener.fadeTweener.toValue, tweener.fadeTweener.settings.duration).SetDelay(tweener.fadeTweener.settings.delay);
            }
            else
            {
                tween = image.DOFade(tweener.fadeTweener.toValue, tweener.fadeTweener.settings.duration).SetDelay(tweener.fadeTweener.settings.delay);
            }

            if (tweener.fadeTweener.settings.easeType == UITweenEaseType.Default)
            {
                tween.SetEase(tweener.fadeTweener.settings.ease);
            }
            else
            {
                tween.SetEase(tweener.fadeTweener.settings.easeCurve);
            }
            return tween;
        }

        void SetPosition(UITweener tweener)
        {
            rectTrans.anchoredPosition3D = tweener.positionTweener.toPos ;
        }

        void SetRotation(UITweener tweener)
        {
            rectTrans.eulerAngles = tweener.roatationTweener.toRotation ;
        }

        void SetScale(UITweener tweener)
        {
            rectTrans.localScale = tweener.scaleTweener.toScale;
        }

        void SetFade(UITweener tweener)
        {
            if (forceCanvasFade)
            {
                canvasGroup.alpha = tweener.fadeTweener.toValue;
            }
            else
            {
                // Color is a struct, so alpha is changed on a copy and then written back.
                // Assigning image.color.a directly would not compile.
                Color tempColor = image.color;
                tempColor.a = tweener.fadeTweener.toValue;
                image.color = tempColor;
            }
        }
    }

    /// <summary>
    /// One in or out stage, whose entries run in parallel at their priority offsets.
    /// </summary>
    [System.Serializable]
    public class UITweenData
    {
        public UITweener[] uiTweeners;
    }

    [System.Serializable]
    public class UITweenGroupData
    {
        public UITweenerGroup[] uiTweenerGroup;
    }

    /// <summary>
    /// This acts as a tagged union: tweenType selects which one of the four members below is used.
    /// </summary>
    [System.Serializable]
    public class UITweener
    {
        public UITweenType tweenType;
        public UIPositionTweener positionTweener;

        public UIRotationTweener roatationTweener;

        public UIScaleTweener scaleTweener;

        public UIFadeTweener fadeTweener;
    }

    [System.Serializable]
    public class UITweenerGroup
    {
        /// <summary>
        /// The UITween whose PlayTweenIn or PlayTweenOut the group calls.
        /// </summary>
        public UITween uiTween;
        /// <summary>
        /// The value in seconds passed as the delay argument to that UITween's play call.
        /// </summary>
        public float executionDelay;
    }

    [System.Serializable]
    public class UIPositionTweener
    {
        public Vector3 toPos;
        public UITweenerSettings settings;
    }

    [System.Serializable]
    public class UIRotationTweener
    {
        public Vector3 toRotation;
        public UITweenerSettings settings;
    }

    [System.Serializable]
    public class UIScaleTweener
    {
        public Vector3 toScale;
        public UITweenerSettings settings;
    }

    [System.Serializable]
    public class UIFadeTweener
    {
        public float toValue;
        public UITweenerSettings settings;
    }

    // Basic tween setting
    [System.Serializable]
    public class UITweenerSettings
    {
        /// <summary>
        /// Duration is in seconds. Ease applies when easeType is Default, otherwise easeCurve
        /// applies.
        /// </summary>
        public float duration = 1;
        public Ease ease = Ease.Linear;
        public float delay;
        /// <summary>
        /// The insertion time in seconds within the sequence. It is not a rank, and equal values
        /// start together.
        /// </summary>
        public float priority;
        public UITweenEaseType easeType;    
        public AnimationCurve easeCurve;
    }
}
