// The host's side of the Unity stand-in's Input: state set between frames. A press or release set now shows as
// GetKeyDown/GetKeyUp during the next frame only; Tap* presses for exactly one frame.
using System.Collections.Generic;

namespace UnityEngine.Hosting
{
    public static class HostInput
    {
        internal sealed class Edges<T>
        {
            readonly HashSet<T> m_Next = new HashSet<T>(), m_Held = new HashSet<T>(), m_Down = new HashSet<T>(), m_Up = new HashSet<T>(), m_Taps = new HashSet<T>();
            internal void Set(T k, bool pressed) { if (pressed) m_Next.Add(k); else m_Next.Remove(k); }
            internal void Tap(T k) { m_Next.Add(k); m_Taps.Add(k); }
            internal bool Held(T k) { return m_Held.Contains(k); }
            internal bool Down(T k) { return m_Down.Contains(k); }
            internal bool Up(T k) { return m_Up.Contains(k); }
            internal void Begin()
            {
                m_Down.Clear(); m_Up.Clear();
                foreach (var k in m_Next) if (!m_Held.Contains(k)) m_Down.Add(k);
                foreach (var k in m_Held) if (!m_Next.Contains(k)) m_Up.Add(k);
                m_Held.Clear(); m_Held.UnionWith(m_Next);
            }
            internal void End() { m_Next.ExceptWith(m_Taps); m_Taps.Clear(); }
            internal void Clear() { m_Next.Clear(); m_Held.Clear(); m_Down.Clear(); m_Up.Clear(); m_Taps.Clear(); }
        }

        internal static readonly Edges<KeyCode> Keys = new Edges<KeyCode>();
        internal static readonly Edges<string> Buttons = new Edges<string>();
        internal static readonly Edges<int> Mouse = new Edges<int>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        internal static Touch[] s_Touches = new Touch[0];

        public static Vector3 MousePosition { get; set; }
        public static Vector3 Acceleration { get; set; }

        public static void SetKey(KeyCode key, bool pressed) { Keys.Set(key, pressed); }
        public static void TapKey(KeyCode key) { Keys.Tap(key); }
        public static void SetButton(string name, bool pressed) { Buttons.Set(name, pressed); }
        public static void TapButton(string name) { Buttons.Tap(name); }
        public static void SetMouseButton(int button, bool pressed) { Mouse.Set(button, pressed); }
        public static void SetAxis(string name, float value) { s_Axes[name] = value; }
        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }
        internal static float Axis(string name) { float v; return name != null && s_Axes.TryGetValue(name, out v) ? v : 0f; }

        internal static void BeginFrame() { Keys.Begin(); Buttons.Begin(); Mouse.Begin(); }
        internal static void EndFrame() { Keys.End(); Buttons.End(); Mouse.End(); }
        public static void Clear()
        {
            Keys.Clear(); Buttons.Clear(); Mouse.Clear(); s_Axes.Clear();
            s_Touches = new Touch[0];
            MousePosition = default(Vector3);
            Acceleration = default(Vector3);
        }
    }
}
