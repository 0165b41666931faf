// Shared by the service stand-ins (ads, store, sign-in, push...): runs their callbacks on a later frame, as the
// real SDKs answer asynchronously. Work queued before a UnityHost.Reset is dropped.
using System;
using System.Collections.Generic;

namespace UnityEngine.Hosting
{
    internal static class Later
    {
        static readonly List<KeyValuePair<int, Action>> s_Queue = new List<KeyValuePair<int, Action>>();
        static bool s_Hooked;
        static int s_LastFrame;

        // Runs the action after Update of the next frame (or of a later frame when frames is larger).
        internal static void Run(Action action, int frames = 1)
        {
            if (!s_Hooked) { s_Hooked = true; UnityHost.FrameUpdated += Drain; }
            Notice();
            s_Queue.Add(new KeyValuePair<int, Action>(Time.frameCount + Math.Max(1, frames), action));
        }

        // Time.frameCount going back means the world was reset: what was queued before belongs to the old world.
        static void Notice()
        {
            if (Time.frameCount < s_LastFrame) s_Queue.Clear();
            s_LastFrame = Time.frameCount;
        }

        static void Drain()
        {
            Notice();
            var due = s_Queue.FindAll(p => p.Key <= Time.frameCount);
            s_Queue.RemoveAll(p => p.Key <= Time.frameCount);
            foreach (var p in due)
            {
                try { p.Value(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
