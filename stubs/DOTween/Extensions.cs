// Stand-in for DOTween's tween settings/control extensions and the DO* shortcuts on Transform, RectTransform, CanvasGroup and Graphic.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Each DO shortcut wraps getter and setter lambdas on its target in DOTween.Make, which reads
    /// the start value when the tween first runs and sets an interpolated value on each tick. The
    /// setting methods return the same tween for chaining. Delay, loops and inserts are ignored
    /// once the tween has started.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) { t.ease = ease; t.curve = null; } return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { if (t != null) t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null && !t.started) t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.started) { t.loops = loops; t.loopType = loopType; }
            return t;
        }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && !s.started) s.Add(atPosition, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && !t.completed && !t.nested) t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing; }
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.DoKill(complete); }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }
        static float Lerp(float a, float b, float k) { return a + (b - a) * k; }
        static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, () => t.position, v => t.position = v, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Make(t, () => t.localPosition,
                v => t.localPosition = snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v,
                endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, () => t.localPosition.x, v => { var p = t.localPosition; p.x = v; t.localPosition = p; }, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration)
        {
            return DOTween.Make(t, () => t.localPosition.z, v => { var p = t.localPosition; p.z = v; t.localPosition = p; }, endValue, duration, Lerp);
        }

        // RotateMode.Fast: each axis turns the short way round (350 to 10 degrees turns 20).
        static Vector3 LerpAngles(Vector3 a, Vector3 b, float k)
        {
            return new Vector3(a.x + Wrap(b.x - a.x) * k, a.y + Wrap(b.y - a.y) * k, a.z + Wrap(b.z - a.z) * k);
        }

        static float Wrap(float d)
        {
            d %= 360f;
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            return d;
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The mode argument is never read, so every call gets the per-axis short-way blend.
            return DOTween.Make(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, LerpAngles);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, LerpAngles);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOAnchorPos3D(this RectTransform t, Vector3 endValue, float duration)
        {
            return DOTween.Make(t, () => t.anchoredPosition3D, v => t.anchoredPosition3D = v, endValue, duration, Lerp);
        }

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration)
        {
            return DOTween.Make(g, () => g.alpha, v => g.alpha = v, endValue, duration, Lerp);
        }

        public static Tweener DOFade(this UnityEngine.UI.Graphic g, float endValue, float duration)
        {
            return DOTween.Make(g, () => g.color.a, v => { var c = g.color; c.a = v; g.color = c; }, endValue, duration, Lerp);
        }

        // Shakes: the offset runs through vibrato-per-second random points that fade out, and comes back to the start.
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90)
        {
            var points = ShakePoints(duration, strength, vibrato, randomness);
            return DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration,
                (s, e, k) => s + Shake(points, k)).SetEase(Ease.Linear);
        }

        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90)
        {
            var points = ShakePoints(duration, strength, vibrato, randomness);
            return DOTween.Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, Vector3.zero, duration,
                (s, e, k) => s + Shake(points, k)).SetEase(Ease.Linear);
        }

        static Vector3[] ShakePoints(float duration, Vector3 strength, int vibrato, float randomness)
        {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            var points = new Vector3[n + 1];
            float r = Clamp01(randomness / 180f);
            for (int i = 1; i < n; i++)
            {
                float sign = (i & 1) == 1 ? 1f : -1f, fade = 1f - (float)i / n;
                points[i] = new Vector3(
                    strength.x * fade * (sign * (1f - r) + UnityEngine.Random.Range(-1f, 1f) * r),
                    strength.y * fade * (sign * (1f - r) + UnityEngine.Random.Range(-1f, 1f) * r),
                    strength.z * fade * (sign * (1f - r) + UnityEngine.Random.Range(-1f, 1f) * r));
            }
            return points;
        }

        static Vector3 Shake(Vector3[] points, float k)
        {
            float f = Clamp01(k) * (points.Length - 1);
            int i = Math.Min((int)f, points.Length - 2);
            return Lerp(points[i], points[i + 1], f - i);
        }
    }
}
