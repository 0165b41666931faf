// Stand-in for UnityEngine's yield instructions (WaitForSeconds, WaitForEndOfFrame, ...), Coroutine and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Base of everything a coroutine can yield. Other stand-ins (WWW, requests...) subclass it and override
    // KeepWaiting: the coroutine resumes after Update of the first frame where it returns false.
    public class YieldInstruction
    {
        internal virtual bool KeepWaiting { get { return false; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Name;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_Phase;            // 0: after Update, 1: after FixedUpdate, 2: end of frame
        internal int m_ReadyFrame;
        internal double m_ResumeTime;
        internal bool m_Realtime;
        internal YieldInstruction m_Wait;
        internal Coroutine() { }
        internal override bool KeepWaiting { get { return !m_Done; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal AsyncOperation() { }
        internal override bool KeepWaiting { get { return !m_IsDone; } }
    }
}
