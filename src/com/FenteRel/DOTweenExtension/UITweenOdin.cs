/*
 * Plays UI entrance and exit animations on one RectTransform by building a DOTween Sequence from
 * inspector-configured tween lists, with optional alternate in/out lists, FMOD sound sequences and
 * UnityEvents at start and end. Each Play call kills the previous sequence, inserts one tweener
 * per list entry at its priority time, and attaches start and complete callbacks that set the
 * data's isRunning flag and fire its events. When playTweenGroup is on, the same call is passed on
 * to a child tween group. When the group event is also enabled, the complete event is replaced by
 * a coroutine that polls the child tweens until all have stopped. Inspector buttons let a designer
 * snap to a tween's end state or preview it in play mode.
 */
namespace com.FenteRel.DOTweenExtension {
    using DG.Tweening;
    using System;
    using System.Collections;
    using global::FenteRel.ScriptableFramework.Sound;
    using global::FenteRel.Extensions.CoroutineUtility;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Sirenix.OdinInspector;

    /// <summary>
    /// Additional tween sequence design with two seperated tween primary tween (Tween In/Out) and optional tween (Optional Tween In/Out)
    /// <para>Added feature to handle optional tween</para>
    /// <para>Recomended to create another UI element for optional tween with ui tween</para>
    /// </summary>
    public class UITweenOdin : SerializedMonoBehaviour {

        /// <summary>
        /// Only gates Log, which writes to the Unity console when this is true.
        /// </summary>
        public bool debug;

        [FoldoutGroup("In Tween")]
        [HideLabel]
        public UITweenDataOdin inTween;

        /// <summary>
        /// Only controls whether the optional in data is shown in the inspector; PlayTweenIn picks
        /// the optional list from its isOptionalTween argument, not from this flag.
        /// </summary>
        [Tooltip("Optional tween helps to design additional tween for two different tween for same")]
        public bool enableOptionalInTween;
        [HideLabel]
        [FoldoutGroup("Optional In Tween")]
        [ShowIf("enableOptionalInTween", value: true)]
        public UITweenDataOdin optionalInTween;

        [FoldoutGroup("Out Tween")]
        [HideLabel]
        public UITweenDataOdin outTween;

        [Tooltip("Optional tween helps to design additional tween for two different tween for same")]
        public bool enableOptionalOutTween;
        [FoldoutGroup("Optional Out Tween")]
        [ShowIf("enableOptionalOutTween", value: true)]
        [HideLabel]
        public UITweenDataOdin optionalOutTween;

        /// <summary>
        /// Hidden references filled by ResetReferences; all position, rotation and scale tweens and
        /// state setters act on this transform.
        /// </summary>
        [HideInInspector]
        public RectTransform rectTrans;
        /// <summary>
        /// Used for fades only when forceCanvasFade is false; ResetReferences keeps just one of
        /// image and canvasGroup set, matching that flag.
        /// </summary>
        [HideInInspector]
        public Image image;
        [HideInInspector]
        public CanvasGroup canvasGroup;
        [HideInInspector]
        public UITweenGroupOdin uiTweenGroup;
        /// <summary>
        /// Chooses the fade target: true fades CanvasGroup.alpha, false fades the Image color
        /// alpha, in both GetFadeTween and SetFade.
        /// </summary>
        [ToggleLeft]
        [Tooltip("Force fade tween using canvas group")]
        public bool forceCanvasFade;

        /// <summary>
        /// Hidden, so it is set from outside the inspector; it also decides whether
        /// IsInnerGroupComplete descends into this tween's own group.
        /// </summary>
        [HideInInspector]
        [Tooltip("Will play all child UITweens")]
        public bool hasTweenGroup;
        /// <summary>
        /// When true, Play and SetState calls are forwarded to uiTweenGroup, and the complete event
        /// can wait on the whole group instead of firing at once.
        /// </summary>
        [ShowIf("hasTweenGroup", value: true)]
        [ToggleLeft]
        public bool playTweenGroup;

        /// <summary>
        /// The four sequences below are shared by the normal and optional tweens: the optional in
        /// tween plays the same in sounds as inTween, and the same holds for out.
        /// </summary>
        [FoldoutGroup("Sound")]
        public bool enableSound;
        [FoldoutGroup("Sound/Tween In Sound")]
        [ShowIf("enableSound", value: true)]
        public FmodSoundSequence tweenInStartSequence;
        [FoldoutGroup("Sound/Tween In Sound")]
        [ShowIf("enableSound", value: true)]
        public FmodSoundSequence tweenInCompleteSequence;
        [FoldoutGroup("Sound/Tween Out Sound")]
        [ShowIf("enableSound", value: true)]
        public FmodSoundSequence tweenOutStartSequence;
        [FoldoutGroup("Sound/Tween Out Sound")]
        [ShowIf("enableSound", value: true)]
        public FmodSoundSequence tweenOutCompleteSequence;

        /// <summary>
        /// Null until the first Play call; each Play call kills it and stores a fresh Sequence, so
        /// only one in or out animation runs on this component at a time.
        /// </summary>
        private Sequence sequence;

        /// <summary>
        /// Callers holding an older value keep a killed sequence, since every Play call replaces
        /// the field; IsInnerGroupComplete reads this to check whether a child is still playing.
        /// </summary>
        public Sequence Sequence {
            get {
                return this.sequence;

            }
        }

        #region Play Tween functions
        /// <summary>
        /// With no arguments C# binds to this parameterless overload, not the ones with defaults,
        /// so every path ends in the two-argument overload with delay 0 and the normal list.
        /// </summary>
        public void PlayTweenIn() {
            this.PlayTweenIn(0.0f, false);
        }

        public void PlayTweenIn(bool isOptionalTween = false) {
            this.PlayTweenIn(0.0f, isOptionalTween);
        }

        public void PlayTweenIn(float delay = 0.0f) {
            this.PlayTweenIn(delay, false);
        }

        /// <summary>
        /// Builds and starts the in sequence from either optionalInTween or inTween, then
        /// optionally starts the child group with the same delay and choice.
        /// </summary>
        public void PlayTweenIn(float delay = 0.0f, bool isOptionalTween = false) {
            // Killing without completing means the old sequence's OnComplete does not run, so a
            // sound, event or isRunning reset still pending on it is dropped when a new play
            // starts.
            if (this.sequence != null) {
                this.sequence.Kill();
            }

            this.sequence = DOTween.Sequence();

            // The two branches match except for which data object supplies the tweeners, the
            // isRunning flag and the events.
            if (isOptionalTween) {
                // Insert places each tweener at its priority, read as a time in seconds on the
                // sequence timeline, so entries overlap instead of chaining; e.g. priorities 0 and
                // 0.3 start together and 0.3 s apart.
                for (int i = 0; i < this.optionalInTween.uiTweeners.Length; i++) {
                    this.sequence.Insert(GetRelativeTweenPriority(this.optionalInTween.uiTweeners[i]), GetRelativeTween(this.optionalInTween.uiTweeners[i]));
                }

                // Sequence OnStart runs once, after the sequence delay has passed, so isRunning
                // and the start event follow the delay.
                this.sequence.OnStart(() => {
                    optionalInTween.isRunning = true;
                    if (optionalInTween.startEvent) {
                        OnStartSequence(optionalInTween.onStartEvent);
                    }
                });

                // The start sound runs on its own DOVirtual timer with the same delay, not as a
                // sequence callback, so it is not tied to the sequence's OnStart.
                DOVirtual.DelayedCall(delay, () => {
                    if (enableSound && tweenInStartSequence) {
                        tweenInStartSequence.PlaySequence();
                    }
                });

                // Order on completion: complete sound, then isRunning cleared, then the complete
                // event, which may be handed to the group wait instead of firing now.
                this.sequence.OnComplete(() => {
                    if (enableSound && tweenInCompleteSequence) {
                        tweenInCompleteSequence.PlaySequence();
                    }

                    optionalInTween.isRunning = false;
                    if (optionalInTween.completeEvent) {
                        OnCompleteInSequenceWithGroup(optionalInTween.onCompleteEvent);
                    }
                });
            } else {
                for (int i = 0; i < this.inTween.uiTweeners.Length; i++) {
                    this.sequence.Insert(GetRelativeTweenPriority(this.inTween.uiTweeners[i]), GetRelativeTween(this.inTween.uiTweeners[i]));
                }

                this.sequence.OnStart(() => {
                    inTween.isRunning = true;
                    if (inTween.startEvent) {
                        OnStartSequence(inTween.onStartEvent);
                    }
                });

                DOVirtual.DelayedCall(delay, () => {
                    if (enableSound && tweenInStartSequence) {
                        tweenInStartSequence.PlaySequence();
                    }
                });

                this.sequence.OnComplete(() => {
                    if (enableSound && tweenInCompleteSequence) {
                        tweenInCompleteSequence.PlaySequence();
                    }

                    inTween.isRunning = false;
                    if (inTween.completeEvent) {
                        OnCompleteInSequenceWithGroup(inTween.onCompleteEvent);
                    }
                });
            }

            // The sequence delay shifts the whole timeline; e.g. delay 1 and priority 0.2 start
            // that tweener at about 1.2 s, before its own SetDelay is added.
            this.sequence.SetDelay(delay);
            this.sequence.Play();

            /// if inner animation playing as tween group animation with target content
            /// eg: animation for fade in canvas then content box like inventory.
            /// then please toggle play tween group.
            if (this.playTweenGroup) {
                // The child group gets the same delay and optional choice, so both timelines start
                // together; uiTweenGroup must be assigned when this flag is on.
                this.uiTweenGroup.PlayTweenGroupIn(delay, isOptionalTween);
            }
        }
        #endregion

        public void PlayTweenOut() {
            this.PlayTweenOut(0.0f, false);
        }

        public void PlayTweenOut(bool isOptionalTween = false) {
            this.PlayTweenOut(0.0f, isOptionalTween);
        }

        public void PlayTweenOut(float delay = 0.0f) {
            this.PlayTweenOut(delay, false);
        }

        /// <summary>
        /// Mirrors the in version but reads the out data and out sounds, and hands completion to
        /// OnCompleteOutSequenceWithGroup.
        /// </summary>
        public void PlayTweenOut(float delay = 0.0f, bool isOptionalTween = false) {
            if (this.sequence != null) {
                this.sequence.Kill();
            }

            this.sequence = DOTween.Sequence();

            if (isOptionalTween) {
                for (int i = 0; i < this.optionalOutTween.uiTweeners.Length; i++) {
                    this.sequence.Insert(GetRelativeTweenPriority(this.optionalOutTween.uiTweeners[i]), GetRelativeTween(this.optionalOutTween.uiTweeners[i]));
                }

                this.sequence.OnStart(() => {
                    optionalOutTween.isRunning = true;
                    if (optionalOutTween.startEvent) {
                        OnStartSequence(optionalOutTween.onStartEvent);
                    }
                });

                DOVirtual.DelayedCall(delay, () => {
                    if (enableSound && tweenOutStartSequence) {
                        tweenOutStartSequence.PlaySequence();
                    }
                });

                this.sequence.OnComplete(() => {
                    if (enableSound && tweenOutCompleteSequence) {
                        tweenOutCompleteSequence.PlaySequence();
                    }

                    optionalOutTween.isRunning = false;
                    if (optionalOutTween.completeEvent) {
                        OnCompleteOutSequenceWithGroup(optionalOutTween.onCompleteEvent);
                    }
                });
            } else {
                for (int i = 0; i < this.outTween.uiTweeners.Length; i++) {
                    this.sequence.Insert(GetRelativeTweenPriority(this.outTween.uiTweeners[i]), GetRelativeTween(this.outTween.uiTweeners[i]));
                }

                this.sequence.OnStart(() => {
                    outTween.isRunning = true;
                    if (outTween.startEvent) {
                        OnStartSequence(outTween.onStartEvent);
                    }
                });

                DOVirtual.DelayedCall(delay, () => {
                    if (enableSound && tweenOutStartSequence) {
                        tweenOutStartSequence.PlaySequence();
                    }
                });

                this.sequence.OnComplete(() => {
                    if (enableSound && tweenOutCompleteSequence) {
                        tweenOutCompleteSequence.PlaySequence();
                    }

                    outTween.isRunning = false;
                    if (outTween.completeEvent) {
                        OnCompleteOutSequenceWithGroup(outTween.onCompleteEvent);
                    }
                });
            }

            this.sequence.SetDelay(delay);
            this.sequence.Play();

            /// if inner animation playing as tween group animation with target content
            /// eg: animation for fade in canvas then content box like inventory.
            /// then please toggle play tween group.
            if (this.playTweenGroup) {
                this.uiTweenGroup.PlayTweenGroupOut(delay, isOptionalTween);
            }
        }

        /// <summary>
        /// Applies each in tweener's target value at once, with no animation, so the element shows
        /// its end-of-in look; only inTween is used, never the optional list.
        /// </summary>
        public void SetStateIn() {
            /// if animation setup directly with start state of ui element
            /// then set this state with this method.

            for (int i = 0; i < this.inTween.uiTweeners.Length; i++) {
                this.SetState(this.inTween.uiTweeners[i]);
            }

            // Unlike PlayTweenIn, this also checks that uiTweenGroup is set, then calls SetStateIn
            // on each child, which cascades through nested groups.
            if (this.playTweenGroup && this.uiTweenGroup) {
                for (int i = 0; i < this.uiTweenGroup.group.uiTweenerGroup.Length; i++) {
                    this.uiTweenGroup.group.uiTweenerGroup[i].uiTween.SetStateIn();
                }
            }
        }

        /// <summary>
        /// Same as SetStateIn but applies the outTween targets and cascades SetStateOut to
        /// children.
        /// </summary>
        public void SetStateOut() {
            /// if animation setup directly with start state of ui element
            /// then set this state with this method.

            for (int i = 0; i < this.outTween.uiTweeners.Length; i++) {
                this.SetState(this.outTween.uiTweeners[i]);
            }

            if (this.playTweenGroup && this.uiTweenGroup) {
                for (int i = 0; i < this.uiTweenGroup.group.uiTweenerGroup.Length; i++) {
                    this.uiTweenGroup.group.uiTweenerGroup[i].uiTween.SetStateOut();
                }
            }
        }

        #region Private functions
        void Log(string message) {
            if (this.debug) {
                Debug.Log(message);
            }
        }

        /// <summary>
        /// Dispatches on tweenType to the builder for that sub-settings object; an unmatched type
        /// yields null.
        /// </summary>
        Tweener GetRelativeTween(UITweenerOdin tweener) {
            switch (tweener.tweenType) {
                case UITweenTypeOdin.Position: {
                        return GetPositionTween(tweener);
                    }
                case UITweenTypeOdin.Rotation: {
                        return GetRotationTween(tweener);
                    }
                case UITweenTypeOdin.Scale: {
                        return GetScaleTween(tweener);
                    }
                case UITweenTypeOdin.Fade: {
                        return GetFadeTween(tweener);
                    }
                default: {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Reads the priority from the same sub-settings object GetRelativeTween uses, so placement
        /// and tween always come from one entry; an unmatched type is placed at 0.
        /// </summary>
        float GetRelativeTweenPriority(UITweenerOdin tweener) {
            switch (tweener.tweenType) {
                case UITweenTypeOdin.Position: {
                        return tweener.positionTweener.settings.priority;
                    }
                case UITweenTypeOdin.Rotation: {
                        return tweener.roatationTweener.settings.priority;
                    }
                case UITweenTypeOdin.Scale: {
                        return tweener.scaleTweener.settings.priority;
                    }
                case UITweenTypeOdin.Fade: {
                        return tweener.fadeTweener.settings.priority;
                    }
                default: {
                        return 0.0f;
                    }
            }
        }

        /// <summary>
        /// No default case, so an unmatched type leaves the element unchanged.
        /// </summary>
        void SetState(UITweenerOdin tweener) {
            switch (tweener.tweenType) {
                case UITweenTypeOdin.Position: {
                        this.SetPosition(tweener);
                        break;
                    }
                case UITweenTypeOdin.Rotation: {
                        this.SetRotation(tweener);
                        break;
                    }
                case UITweenTypeOdin.Scale: {
                        this.SetScale(tweener);
                        break;
                    }
                case UITweenTypeOdin.Fade: {
                        this.SetFade(tweener);
                        break;
                    }
            }
        }



        /// <summary>
        /// The target is built per axis: an enabled axis takes the configured value and a disabled
        /// one keeps the current anchored value, e.g. enableX with x 100 on current (20, 50, 0)
        /// gives (100, 50, 0).
        /// </summary>
        Tweener GetPositionTween(UITweenerOdin tweener) {
            var pos = Vector3.zero;
            // The current values are read when the tween is built, at the Play call, not when a
            // delayed sequence actually starts.
            pos.x = tweener.positionTweener.toPosition.enableX ? tweener.positionTweener.toPosition.x : this.rectTrans.anchoredPosition3D.x;
            pos.y = tweener.positionTweener.toPosition.enableY ? tweener.positionTweener.toPosition.y : this.rectTrans.anchoredPosition3D.y;
            pos.z = tweener.positionTweener.toPosition.enableZ ? tweener.positionTweener.toPosition.z : this.rectTrans.anchoredPosition3D.z;

            // The per-entry delay is set on the tween itself and comes on top of its priority slot
            // and the sequence delay.
            Tweener tween = this.rectTrans.DOAnchorPos3D(pos, tweener.positionTweener.settings.duration)
                .SetDelay(tweener.positionTweener.settings.delay);

            // Standard uses the DOTween Ease value; any other ease type uses the AnimationCurve.
            if (tweener.positionTweener.settings.easeType == UITweenEaseTypeOdin.Standard) {
                tween.SetEase(tweener.positionTweener.settings.ease);
            } else {
                tween.SetEase(tweener.positionTweener.settings.easeCurve);
            }

            // Per-tweener events are wired only when their flag is set, and they fire when this
            // single tween starts or ends, separately from the data-level events on the sequence.
            if (tweener.positionTweener.startEvent) {
                tween.OnStart(() => {
                    OnStartSequence(tweener.positionTweener.onStartEvent);
                });
            }

            if (tweener.positionTweener.completeEvent) {
                tween.OnComplete(() => {
                    OnCompleteSequence(tweener.positionTweener.onCompleteEvent);
                });
            }

            return tween;
        }

        /// <summary>
        /// The target is toRotation.ToVector3 with the current local Euler angles passed in;
        /// RotateMode.Fast takes the shortest way and never turns more than 360 degrees.
        /// </summary>
        Tweener GetRotationTween(UITweenerOdin tweener) {
            Tweener tween = this.rectTrans.DOLocalRotate(tweener.roatationTweener.toRotation.ToVector3(this.rectTrans.localEulerAngles), tweener.roatationTweener.settings.duration, mode: RotateMode.Fast)
                .SetDelay(tweener.roatationTweener.settings.delay);

            if (tweener.roatationTweener.settings.easeType == UITweenEaseTypeOdin.Standard) {
                tween.SetEase(tweener.roatationTweener.settings.ease);
            } else {
                tween.SetEase(tweener.roatationTweener.settings.easeCurve);
            }

            if (tweener.roatationTweener.startEvent) {
                tween.OnStart(() => {
                    OnStartSequence(tweener.roatationTweener.onStartEvent);
                });
            }

            if (tweener.roatationTweener.completeEvent) {
                tween.OnComplete(() => {
                    OnCompleteSequence(tweener.roatationTweener.onCompleteEvent);
                });
            }

            return tween;
        }

        /// <summary>
        /// The target is toScale.ToVector3 with the current local scale passed in, read when the
        /// tween is built.
        /// </summary>
        Tweener GetScaleTween(UITweenerOdin tweener) {
            Tweener tween = this.rectTrans.DOScale(tweener.scaleTweener.toScale.ToVector3(this.rectTrans.localScale), tweener.scaleTweener.settings.duration)
                .SetDelay(tweener.scaleTweener.settings.delay);

            if (tweener.scaleTweener.settings.easeType == UITweenEaseTypeOdin.Standard) {
                tween.SetEase(tweener.scaleTweener.settings.ease);
            } else {
                tween.SetEase(tweener.scaleTweener.settings.easeCurve);
            }

            if (tweener.scaleTweener.startEvent) {
                tween.OnStart(() => {
                    OnStartSequence(tweener.scaleTweener.onStartEvent);
                });
            }

            if (tweener.scaleTweener.completeEvent) {
                tween.OnComplete(() => {
                    OnCompleteSequence(tweener.scaleTweener.onCompleteEvent);
                });
            }

            return tween;
        }

        /// <summary>
        /// Fades toward toValue on whichever component forceCanvasFade selects; that reference must
        /// be set, which ResetReferences handles.
        /// </summary>
        Tweener GetFadeTween(UITweenerOdin tweener) {
            Tweener tween;

            if (this.forceCanvasFade) {
                tween = this.canvasGroup.DOFade(tweener.fadeTweener.toValue, tweener.fadeTweener.settings.duration)
                    .SetDelay(tweener.fadeTweener.settings.delay);
            } else {
                tween = this.image.DOFade(tweener.fadeTweener.toValue, tweener.fadeTweener.settings.duration)
                   .SetDelay(tweener.fadeTweener.settings.delay);
            }

            if (tweener.fadeTweener.settings.easeType == UITweenEaseTypeOdin.Standard) {
                tween.SetEase(tweener.fadeTweener.settings.ease);
            } else {
                tween.SetEase(tweener.fadeTweener.settings.easeCurve);
            }

            if (tweener.fadeTweener.startEvent) {
                tween.OnStart(() => {
                    OnStartSequence(tweener.fadeTweener.onStartEvent);
                });
            }

            if (tweener.fadeTweener.completeEvent) {
                tween.OnComplete(() => {
                    OnCompleteSequence(tweener.fadeTweener.onCompleteEvent);
                });
            }

            return tween;
        }

        /// <summary>
        /// Unlike GetPositionTween, which applies the enable flags itself, the instant setter hands
        /// the current position to ToVector3.
        /// </summary>
        void SetPosition(UITweenerOdin tweener) {
            this.rectTrans.anchoredPosition3D = tweener.positionTweener.toPosition.ToVector3(this.rectTrans.anchoredPosition3D);

        }

        void SetRotation(UITweenerOdin tweener) {
            this.rectTrans.localEulerAngles = tweener.roatationTweener.toRotation.ToVector3(this.rectTrans.localEulerAngles);
        }

        void SetScale(UITweenerOdin tweener) {
            this.rectTrans.localScale = tweener.scaleTweener.toScale.ToVector3(this.rectTrans.localScale);
        }

        /// <summary>
        /// The Image path copies the color, changes only alpha and writes it back, since
        /// Image.color is a struct property and cannot be edited in place.
        /// </summary>
        void SetFade(UITweenerOdin tweener) {
            if (this.forceCanvasFade) {
                this.canvasGroup.alpha = tweener.fadeTweener.toValue;
            } else {
                var color = this.image.color;
                color.a = tweener.fadeTweener.toValue;
                this.image.color = color;
            }
        }

        /// <summary>
        /// Same component selection as ResetReferences but without destroying anything: true gets
        /// or adds a CanvasGroup and clears image, false clears canvasGroup and fetches the Image.
        /// </summary>
        void CheckComponentForFade(bool state) {
            if (state) {
                if (this.canvasGroup == null) {
                    this.canvasGroup = GetComponent<CanvasGroup>();

                    if (this.canvasGroup == null) {
                        this.canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
                    }
                }

                if (this.image != null) {
                    this.image = null;
                }
            } else {
                if (this.canvasGroup != null) {
                    this.canvasGroup = null;
                }

                if (this.image == null) {
                    this.image = this.gameObject.GetComponent<Image>();
                }
            }
        }

        /// <summary>
        /// Walks the child group depth-first. A child that plays its own group is judged by that
        /// group's result. Any other child counts as done only when its sequence is not playing.
        /// The walk is complete only when every child is done; an empty array counts as complete.
        /// </summary>
        bool IsInnerGroupComplete(UITweenerGroupOdin[] innerGroup) {
            for (int i = 0; i < innerGroup.Length; i++) {
                // Both flags are needed to recurse; a child with only one set is judged by its own
                // sequence.
                if (innerGroup[i].uiTween.hasTweenGroup && innerGroup[i].uiTween.playTweenGroup) {
                    if (!IsInnerGroupComplete(innerGroup[i].uiTween.uiTweenGroup.group.uiTweenerGroup)) {
                        return false;
                    }
                } else {
                    if (innerGroup[i].uiTween.Sequence.IsPlaying()) {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        #region Inspector Helper Functions
        /// <summary>
        /// The inspector buttons below work through the same public methods; the Set buttons work
        /// in edit mode, the Play buttons only in play mode.
        /// </summary>
        [FoldoutGroup("In Tween")]
        [GUIColor(1.0f, 1.0f, 0.0f, 1.0f)]
        [Button("Set This State", ButtonSizes.Small)]
        void SetTweenInState() {
            this.SetStateIn();
        }

        [FoldoutGroup("In Tween")]
        [GUIColor(0.0f, 1.0f, 0.0f, 1.0f)]
        [Button("Play Tween", ButtonSizes.Small)]
        void PlayTweenInButton() {
            // Guarded because DOTween sequences are meant to advance in play mode; outside it the
            // button does nothing.
            if (Application.isPlaying) {
                this.PlayTweenIn();
            }
        }

        [FoldoutGroup("Out Tween")]
        [GUIColor(1.0f, 1.0f, 0.0f, 1.0f)]
        [Button("Set This State", ButtonSizes.Small)]
        void SetTweenOutState() {
            this.SetStateOut();
        }

        [FoldoutGroup("Out Tween")]
        [GUIColor(0.0f, 1.0f, 0.0f, 1.0f)]
        [Button("Play Tween", ButtonSizes.Small)]
        void PlayTweenOutButton() {
            if (Application.isPlaying) {
                this.PlayTweenOut();
            }
        }

        /// <summary>
        /// Re-fetches the RectTransform and clears both fade references, then sets only the one
        /// that forceCanvasFade needs.
        /// </summary>
        [Button("Reset References", ButtonSizes.Small)]
        [GUIColor(0.0f, 1.0f, 0.0f, 1.0f)]
        void ResetReferences() {
            this.rectTrans = GetComponent<RectTransform>();
            this.canvasGroup = null;
            this.image = null;

            if (this.forceCanvasFade) {
                if (this.canvasGroup == null) {
                    this.canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
                    if (this.canvasGroup == null) {
                        // Adds a CanvasGroup if the object has none, so canvas fades always have a
                        // target after this runs.
                        this.canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
                    }
                }

                if (this.image != null) {
                    this.image = null;
                }
            } else {
                if (this.canvasGroup != null) {
                    DestroyImmediate(this.canvasGroup);
                    this.canvasGroup = null;
                }

                if (this.image == null) {
                    this.image = this.gameObject.GetComponent<Image>();
                }
            }
        }
        #endregion

        #region Callback Functions
        /// <summary>
        /// Checks the child group every 0.05 s and fires the in group event once
        /// IsInnerGroupComplete is true, then stops.
        /// </summary>
        public IEnumerator WaitForTweenInSequenceComplete() {
            while (true) {
                yield return new WaitForSeconds(0.05f);
                if (IsInnerGroupComplete(this.uiTweenGroup.group.uiTweenerGroup)) {
                    // Always fires inTween's group event, also when the optional in tween was the
                    // one played.
                    OnCompleteGroup(inTween.onGroupCompleteEvent);
                    break;
                }
            }
        }

        /// <summary>
        /// Same polling as the in version, firing outTween's group complete event.
        /// </summary>
        public IEnumerator WaitForTweenOutSequenceComplete() {
            while (true) {
                yield return new WaitForSeconds(0.05f);
                if (IsInnerGroupComplete(this.uiTweenGroup.group.uiTweenerGroup)) {
                    OnCompleteGroup(outTween.onGroupCompleteEvent);
                    break;
                }
            }
        }

        void OnStartSequence(UnityEvent unityEvent) {
            unityEvent.Invoke();
        }

        void OnCompleteSequence(UnityEvent unityEvent) {
            unityEvent.Invoke();
        }

        /// <summary>
        /// When the group event is on and the group plays, the passed complete event is not
        /// invoked; only onGroupCompleteEvent fires, once all children finish.
        /// </summary>
        void OnCompleteInSequenceWithGroup(UnityEvent unityEvent) {
            if (inTween.enableGroupEvent && playTweenGroup) {
                // The coroutine runs on RoutineRunner.Instance rather than on this component.
                RoutineRunner.Instance.StartCoroutine(WaitForTweenInSequenceComplete());
            } else {
                unityEvent.Invoke();
            }
        }

        /// <summary>
        /// Checks outTween's enableGroupEvent even when the optional out data is the one
        /// completing.
        /// </summary>
        void OnCompleteOutSequenceWithGroup(UnityEvent unityEvent) {
            if (outTween.enableGroupEvent && playTweenGroup) {
                RoutineRunner.Instance.StartCoroutine(WaitForTweenOutSequenceComplete());
            } else {
                unityEvent.Invoke();
            }
        }

        void OnCompleteGroup(UnityEvent unityEvent) {
            unityEvent.Invoke();
        }
        #endregion
    }

    /// <summary>
    /// One in or out animation definition: tweener list, sequence-level events and the running
    /// flag.
    /// </summary>
    [Serializable]
    public class UITweenDataOdin {
        /// <summary>
        /// Each entry becomes one tween inserted at its own priority.
        /// </summary>
        [PropertyOrder(0)]
        [ListDrawerSettings(OnBeginListElementGUI = "BeginListElementGUI")]
        public UITweenerOdin[] uiTweeners;

        [FoldoutGroup("Events", 1)]
        public bool startEvent;
        [FoldoutGroup("Events", 1)]
        [ShowIf("startEvent", value: true)]
        public UnityEvent onStartEvent;

        [FoldoutGroup("Events", 1)]
        public bool completeEvent;
        [FoldoutGroup("Events", 1)]
        [ShowIf("completeEvent", value: true)]
        public UnityEvent onCompleteEvent;

        /// <summary>
        /// Honored only when playTweenGroup is on as well; then it replaces onCompleteEvent with
        /// onGroupCompleteEvent, fired after the group finishes.
        /// </summary>
        [FoldoutGroup("Events", 1)]
        [ShowIf("completeEvent", value: true)]
        [Tooltip("This event fires when group of this tween completes, required to enable PlayTweenGroup option to get fire this event")]
        public bool enableGroupEvent;
        [FoldoutGroup("Events", 1)]
        [ShowIf("enableGroupEvent", value: true)]
        public UnityEvent onGroupCompleteEvent;

        /// <summary>
        /// Set true by the sequence's OnStart and false by its OnComplete; a sequence killed by a
        /// new Play call leaves it unchanged.
        /// </summary>
        [ShowInInspector]
        internal bool isRunning;

        internal RectTransform m_RectTransform;
    }

    /// <summary>
    /// Array of child entries; IsInnerGroupComplete and the SetState cascade reach each child's
    /// UITweenOdin through uiTween.
    /// </summary>
    [Serializable]
    public class UITweenGroupDataOdin {
        public UITweenerGroupOdin[] uiTweenerGroup;
    }
}
