// The host's side of the Unity stand-in's Input: a key or button pressed between frames is down (GetKeyDown,
// GetButtonDown) and held during the next frame only.
using System.Collections.Generic;

namespace UnityEngine.Hosting
{
    public static class HostInput
    {
        internal sealed class Edges<T>
        {
            readonly HashSet<T> m_Next = new HashSet<T>(), m_Held = new HashSet<T>(), m_Down = new HashSet<T>();
            internal void Tap(T k) { m_Next.Add(k); }
            internal bool Held(T k) { return m_Held.Contains(k); }
            internal bool Down(T k) { return m_Down.Contains(k); }
            internal void Begin()
            {
                m_Down.Clear();
                foreach (var k in m_Next) if (!m_Held.Contains(k)) m_Down.Add(k);
                m_Held.Clear(); m_Held.UnionWith(m_Next);
            }
            internal void End() { m_Next.Clear(); }
            internal void Clear() { m_Next.Clear(); m_Held.Clear(); m_Down.Clear(); }
        }

        internal static readonly Edges<KeyCode> Keys = new Edges<KeyCode>();
        internal static readonly Edges<string> Buttons = new Edges<string>();

        /// <summary>
        /// A tap holds a key for one frame; to hold it longer, as a real Unity press can, tap
        /// before each frame.
        /// </summary>
        public static void TapKey(KeyCode key) { Keys.Tap(key); }
        public static void TapButton(string name) { Buttons.Tap(name); }

        internal static void BeginFrame() { Keys.Begin(); Buttons.Begin(); }
        internal static void EndFrame() { Keys.End(); Buttons.End(); }
        public static void Clear() { Keys.Clear(); Buttons.Clear(); }
    }
}
