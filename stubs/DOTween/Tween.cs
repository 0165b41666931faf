// Stand-in for DOTween's Tween, Tweener and Sequence: timed animations with delay, ease, loops and callbacks, moved on by DOTween's frame update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tick uses up the delay first and carries any excess time into Goto. Goto runs Startup and
    /// onStart once, splits the elapsed time into a loop index and a position within that loop,
    /// applies the eased value and raises onUpdate, and raises onComplete once Full is reached.
    /// TweenerCore captures its start value on that first Goto, and a Sequence drives its nested
    /// tweens from its own position.
    /// </summary>
    public abstract class Tween
    {
        internal float duration, delay, delayElapsed, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal object target;
        internal bool active = true, playing, started, completed, nested, independent, autoKill = true;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal bool TargetGone { get { var o = target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; } }

        internal float Full { get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); } }

        internal void Tick(float dt)
        {
            if (!active || !playing) return;
            if (TargetGone) { DoKill(false); return; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            Goto(elapsed + dt);
            if (completed && autoKill) DoKill(false);
        }

        // Moves to the given time after the delay, applying the value and raising the callbacks due.
        internal void Goto(float e)
        {
            if (!started) { started = true; Startup(); if (onStart != null) onStart(); }
            if (!active) return;
            bool done = duration <= 0 || e >= Full;
            int loop; float pos;
            if (done) { loop = Math.Max(loops, 1) - 1; pos = duration; e = Full; }
            else { loop = (int)(e / duration); pos = e - loop * duration; }
            elapsed = e;
            Apply(loop, pos);
            if (onUpdate != null) onUpdate();
            if (done && !completed)
            {
                completed = true;
                playing = false;
                if (onComplete != null) onComplete();
            }
        }

        internal float Eased(int loop, float pos)
        {
            float t = duration > 0 ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
            return curve != null ? curve.Evaluate(t) : Easing.Evaluate(ease, t);
        }

        internal virtual void Startup() { }
        internal abstract void Apply(int loop, float pos);

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete && !completed && !float.IsInfinity(Full)) Goto(Full);
            active = false;
            playing = false;
            OnKilled();
        }

        internal virtual void OnKilled() { }
    }

    public abstract class Tweener : Tween { }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> interp;
        readonly T end;
        T start;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, Func<T, T, float, T> interp)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.interp = interp;
        }

        internal override void Startup() { start = getter(); }

        internal override void Apply(int loop, float pos)
        {
            float k = Eased(loop, pos);
            setter(interp(start, end, loopType == LoopType.Incremental ? loop + k : k));
        }
    }

    public sealed class Sequence : Tween
    {
        struct Item { public float at; public Tween tween; }
        readonly List<Item> items = new List<Item>();

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float atPosition, Tween t)
        {
            if (t == null) return;
            t.nested = true;
            t.playing = false;
            // A nested tween's own delay shifts where it starts inside the sequence.
            float at = atPosition + t.delay;
            items.Add(new Item { at = at, tween = t });
            duration = Math.Max(duration, at + t.Full);
        }

        internal override void Apply(int loop, float pos)
        {
            foreach (var item in items.ToArray())
            {
                var t = item.tween;
                float local = pos - item.at;
                if (!t.active || local < 0 || (t.completed && local >= t.Full)) continue;
                if (t.TargetGone) { t.DoKill(false); continue; }
                t.Goto(Math.Min(local, t.Full));
            }
        }

        internal override void OnKilled()
        {
            foreach (var item in items) item.tween.DoKill(false);
        }
    }
}
