// Stand-in for DOTween's manager (DG.Tweening.DOTween, DOVirtual): creates tweens and advances them once per engine frame from a hidden runner object.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// The first registered tween creates a hidden runner that survives scene loads. The runner's
    /// Update ticks every active tween that is not nested, using unscaled time for independent
    /// ones, then drops killed and nested tweens, so only sequences drive their children. Whether a
    /// new tween plays is fixed by defaultAutoPlay when it is created.
    /// </summary>
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }

    public static class DOTween
    {
        public static AutoPlay defaultAutoPlay = AutoPlay.All;
        public static bool defaultTimeScaleIndependent;

        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenRunner runner;

        public static Sequence Sequence()
        {
            return Register(new Sequence(), defaultAutoPlay == AutoPlay.All || defaultAutoPlay == AutoPlay.AutoPlaySequences);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(null, getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, System.Func<T, T, float, T> interp)
        {
            var t = new TweenerCore<T>(getter, setter, endValue, interp) { duration = duration, target = target };
            return Register(t, defaultAutoPlay == AutoPlay.All || defaultAutoPlay == AutoPlay.AutoPlayTweeners);
        }

        internal static T Register<T>(T t, bool play) where T : Tween
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
            t.independent = defaultTimeScaleIndependent;
            t.playing = play;
            tweens.Add(t);
            return t;
        }

        internal static void Update()
        {
            float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
            foreach (var t in tweens.ToArray())
                if (t.active && !t.nested) t.Tick(t.independent ? udt : dt);
            tweens.RemoveAll(t => !t.active || t.nested);
        }

        // The runner went away (the engine was reset): its tweens go with it, without callbacks.
        internal static void Clear(DOTweenRunner from)
        {
            if (from != runner) return;
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
            runner = null;
        }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Update(); }
        void OnDestroy() { DOTween.Clear(this); }
    }

    public static class DOVirtual
    {
        // Always plays, whatever DOTween.defaultAutoPlay says; runs on unscaled time by default.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Register(new Sequence(), true);
            s.duration = delay;
            s.independent = ignoreTimeScale;
            s.onComplete = callback;
            return s;
        }
    }
}
