using com.FenteRel.DOTweenExtension;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

namespace CSD.Tests
{
    [Collection("world")]
    public class UITweenTests : WorldTest
    {
        static UITweenerOdin Move(float x, float duration, bool curve)
        {
            var t = new UITweenerOdin { tweenType = UITweenTypeOdin.Position, positionTweener = new UIPositionTweenerOdin() };
            t.positionTweener.toPosition = new Vector3Odin { x = x, enableY = false, enableZ = false };
            t.positionTweener.settings = new UITweenerSettingsOdin { duration = duration, easeType = curve ? UITweenEaseTypeOdin.Curve : UITweenEaseTypeOdin.Standard, easeCurve = AnimationCurve.Linear(0, 0, 1, 1) };
            return t;
        }

        [Fact]
        public void CurveEaseFollowsTheSettingsCurve()
        {
            var go = new GameObject("Panel", typeof(RectTransform));
            var tween = go.AddComponent<UITweenOdin>();
            tween.rectTrans = (RectTransform)go.transform;
            var move = Move(100, 1f, true);
            move.positionTweener.settings.easeCurve = AnimationCurve.Linear(0, 0, 1, 0.5f);
            tween.outTween = new UITweenDataOdin { uiTweeners = new[] { move } };

            tween.PlayTweenOut();
            UnityHost.RunSeconds(1.2f);
            Assert.Equal(50f, tween.rectTrans.anchoredPosition.x, 1);
        }
    }
}
