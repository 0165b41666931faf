// Stand-in for UnityEngine.Input: keys and buttons as the host presses them (HostInput); no axes, touches or tilt.
using UnityEngine.Hosting;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13,
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56,
        C = 99, H = 104, J = 106, K = 107, L = 108, M = 109, N = 110, R = 114, U = 117,
        KeypadDivide = 267, KeypadMultiply = 268, RightControl = 305, LeftControl = 306,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) { return HostInput.Keys.Held(key); }
        public static bool GetKeyDown(KeyCode key) { return HostInput.Keys.Down(key); }
        public static bool GetButton(string buttonName) { return HostInput.Buttons.Held(buttonName); }
        public static bool GetButtonDown(string buttonName) { return HostInput.Buttons.Down(buttonName); }
        /// <summary>
        /// This always gives 0 for any name. Unity returns the axis value and throws an
        /// ArgumentException for an axis that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
        public static Vector3 acceleration { get { return Vector3.zero; } }
    }
}
