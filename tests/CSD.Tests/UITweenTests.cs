/*
 * Plays UI tweens on bare RectTransform objects built in code and checks positions, scales and
 * completion events after set stretches of frames. Element gives each object an in tween to x 100
 * and an out tween back to x 0 of the same duration. Group makes a parent play its children as a
 * group, which the group tests nest two levels deep.
 */
using System.Linq;
using com.FenteRel.DOTweenExtension;
using FenteRel.Extensions.CoroutineUtility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Hosting;
using Xunit;

namespace CSD.Tests
{
    /// <summary>
    /// Runs one test at a time together with the other classes in the world collection.
    /// </summary>
    [Collection("world")]
    public class UITweenTests : WorldTest
    {
        /// <summary>
        /// Moves only along x, with Y and Z disabled. With curve set, the settings curve is used
        /// instead of the standard ease, and it defaults to a straight line from 0 to 1.
        /// </summary>
        static UITweenerOdin Move(float x, float duration, bool curve)
        {
            var t = new UITweenerOdin { tweenType = UITweenTypeOdin.Position, positionTweener = new UIPositionTweenerOdin() };
            t.positionTweener.toPosition = new Vector3Odin { x = x, enableY = false, enableZ = false };
            t.positionTweener.settings = new UITweenerSettingsOdin { duration = duration, easeType = curve ? UITweenEaseTypeOdin.Curve : UITweenEaseTypeOdin.Standard, easeCurve = AnimationCurve.Linear(0, 0, 1, 1) };
            return t;
        }

        /// <summary>
        /// Only the in tween gets completion events. The out tween has none set.
        /// </summary>
        static UITweenOdin Element(float duration)
        {
            var go = new GameObject("Element", typeof(RectTransform));
            var tween = go.AddComponent<UITweenOdin>();
            tween.rectTrans = (RectTransform)go.transform;
            tween.inTween = new UITweenDataOdin { uiTweeners = new[] { Move(100, duration, false) }, onCompleteEvent = new UnityEvent(), onGroupCompleteEvent = new UnityEvent() };
            tween.outTween = new UITweenDataOdin { uiTweeners = new[] { Move(0, duration, false) } };
            return tween;
        }

        static void Group(UITweenOdin parent, params UITweenOdin[] children)
        {
            // Both flags are set so the parent has a group and also plays it.
            parent.hasTweenGroup = parent.playTweenGroup = true;
            parent.uiTweenGroup = parent.gameObject.AddComponent<UITweenGroupOdin>();
            parent.uiTweenGroup.group = new UITweenGroupDataOdin { uiTweenerGroup = children.Select(c => new UITweenerGroupOdin { uiTween = c }).ToArray() };
        }

        [Fact]
        public void ARestartedOrReversedInEffectRaisesNoStaleCompletion()
        {
            var tween = Element(1f);
            int completed = 0;
            tween.inTween.completeEvent = true;
            tween.inTween.onCompleteEvent.AddListener(() => completed++);

            tween.PlayTweenIn();
            UnityHost.RunSeconds(0.3f);
            // Restarting the in tween and then reversing it must raise no completion from either
            // in run. The element must end back at x 0, within one decimal place.
            tween.PlayTweenIn();
            UnityHost.RunSeconds(0.3f);
            tween.PlayTweenOut();
            UnityHost.RunSeconds(2f);
            Assert.Equal(0, completed);
            Assert.Equal(0f, tween.rectTrans.anchoredPosition.x, 1);
        }

        [Fact]
        public void AGroupCompletesOnlyOnceEveryChildHasFinished()
        {
            // A RoutineRunner object is created before the group is played.
            new GameObject("Runner").AddComponent<RoutineRunner>();
            // The parent and nested run for 0.1 s, nested has its own 0.1 s child, and slow runs
            // for 2 s. At 1 s slow is unfinished, so no group completion has fired yet. By 2.5 s
            // it has fired exactly once.
            UITweenOdin parent = Element(0.1f), nested = Element(0.1f), slow = Element(2f);
            Group(parent, nested, slow);
            Group(nested, Element(0.1f));
            int completed = 0;
            parent.inTween.completeEvent = parent.inTween.enableGroupEvent = true;
            parent.inTween.onGroupCompleteEvent.AddListener(() => completed++);

            parent.PlayTweenIn();
            UnityHost.RunSeconds(1f);
            Assert.Equal(0, completed);
            UnityHost.RunSeconds(1.5f);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void AnOutEffectStopsTheInEffectOfAPlainUITween()
        {
            var go = new GameObject("Panel", typeof(RectTransform));
            var tween = go.AddComponent<UITween>();
            tween.rectTrans = (RectTransform)go.transform;
            System.Func<float, float, UITweenData> move = (x, duration) => new UITweenData { uiTweeners = new[] { new UITweener {
                tweenType = UITweenType.Position, positionTweener = new UIPositionTweener { toPos = new Vector3(x, 0, 0), settings = new UITweenerSettings { duration = duration } } } } };
            // The in move to 100 is meant to take 2 s. The out move starts 0.5 s in and takes 0.5
            // s, and after 2 s more the element must sit at 0, not resume toward 100.
            tween.inTween = move(100, 2f);
            tween.outTween = move(0, 0.5f);

            tween.PlayTweenIn();
            UnityHost.RunSeconds(0.5f);
            tween.PlayTweenOut();
            UnityHost.RunSeconds(2f);
            Assert.Equal(0f, tween.rectTrans.anchoredPosition.x, 1);
        }

        [Fact]
        public void HoveringAnItemScalesItUp()
        {
            var go = new GameObject("Item", typeof(RectTransform));
            var hover = go.AddComponent<ItemHoverTween>();
            hover.hoverOffset = 1.2f;
            hover.settings = new UITweenerSettingsOdin { duration = 0.2f };
            // A frame passes before the pointer enters.
            UnityHost.RunSeconds(0.1f);

            hover.OnPointerEnter(null);
            UnityHost.RunSeconds(0.5f);
            // Within 0.5 s the 0.2 s hover tween must reach the 1.2 scale.
            Assert.Equal(1.2f, go.transform.localScale.x, 2);
        }

        [Fact]
        public void CurveEaseFollowsTheSettingsCurve()
        {
            var go = new GameObject("Panel", typeof(RectTransform));
            var tween = go.AddComponent<UITweenOdin>();
            tween.rectTrans = (RectTransform)go.transform;
            var move = Move(100, 1f, true);
            // The curve rises only to 0.5, so the full 1 s move from 0 toward 100 ends at 50: 0 +
            // 0.5 × 100.
            move.positionTweener.settings.easeCurve = AnimationCurve.Linear(0, 0, 1, 0.5f);
            tween.outTween = new UITweenDataOdin { uiTweeners = new[] { move } };

            tween.PlayTweenOut();
            UnityHost.RunSeconds(1.2f);
            Assert.Equal(50f, tween.rectTrans.anchoredPosition.x, 1);
        }
    }
}
