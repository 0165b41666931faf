// Part of the Unity stand-in's engine: running coroutines and Invoke calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Hosting
{
    internal static class Scheduler
    {
        sealed class Invocation { internal MonoBehaviour Owner; internal string Method; internal double Due; internal int Frame; }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_Name = name };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            owner.m_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Stack.Clear();
            co.m_Owner.m_Coroutines.Remove(co);
        }

        // Runs the coroutine until its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { Stop(co); return; }
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(co); return; }
                if (co.m_Done) return;
                if (!moved) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                co.m_Phase = 0; co.m_Wait = null; co.m_Realtime = false;
                co.m_ResumeTime = double.NegativeInfinity;
                co.m_ReadyFrame = Time.s_FrameCount + 1;
                var nested = y as IEnumerator;
                if (nested != null) { co.m_Stack.Push(nested); continue; }
                var other = y as Coroutine;
                if (other != null) { if (other.m_Done) continue; co.m_Wait = other; return; }
                var secs = y as WaitForSeconds;
                if (secs != null) { co.m_ResumeTime = Time.s_Time + secs.m_Seconds; return; }
                var real = y as WaitForSecondsRealtime;
                if (real != null) { co.m_ResumeTime = Time.s_Unscaled + real.m_Seconds; co.m_Realtime = true; return; }
                if (y is WaitForEndOfFrame) { co.m_Phase = 2; return; }
                if (y is WaitForFixedUpdate) { co.m_Phase = 1; return; }
                co.m_Wait = y as YieldInstruction;
                return;
            }
        }

        // Resumes the coroutines of one phase whose wait is over (0: after Update, 1: after FixedUpdate, 2: end of frame).
        internal static void Resume(int phase)
        {
            foreach (var co in s_Running.ToArray())
            {
                if (co.m_Done || co.m_Phase != phase) continue;
                var owner = co.m_Owner;
                // Deactivation is only noticed here, at the next resume, so an object deactivated
                // and reactivated before then keeps its coroutines, while Unity stops them when
                // the object is deactivated.
                if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy) { Stop(co); continue; }
                if (phase == 0)
                {
                    if (Time.s_FrameCount < co.m_ReadyFrame) continue;
                    if ((co.m_Realtime ? Time.s_Unscaled : Time.s_Time) + 1e-9 < co.m_ResumeTime) continue;
                    if (co.m_Wait != null && co.m_Wait.KeepWaiting) continue;
                }
                Step(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.s_Time + Math.Max(0f, time), Frame = Time.s_FrameCount });
        }
        internal static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.Owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
                if (inv.Frame >= Time.s_FrameCount || inv.Due > Time.s_Time + 1e-9) continue;
                s_Invokes.Remove(inv);
                if (!World.Send(inv.Owner, inv.Method))
                    Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Method + " couldn't be called.");
            }
        }

        // Drops the coroutines and Invoke calls of a component that is being destroyed.
        internal static void Forget(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            foreach (var co in mb.m_Coroutines.ToArray()) Stop(co);
            s_Invokes.RemoveAll(i => i.Owner == (object)mb);
        }
        internal static void Compact() { s_Running.RemoveAll(c => c.m_Done); }
        internal static void Clear()
        {
            foreach (var co in s_Running) co.m_Done = true;
            s_Running.Clear();
            s_Invokes.Clear();
        }
    }
}
