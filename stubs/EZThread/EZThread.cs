// Stand-in for DigitalRuby.Threading's EZThread: work runs on a background thread; its completion runs on the main thread during a frame.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace DigitalRuby.Threading
{
    public static class EZThread
    {
        /// <summary>Drains finished work each Update on the main thread.</summary>
        internal class Dispatcher : MonoBehaviour
        {
            void Update()
            {
                Action done;
                while (s_Done.TryDequeue(out done)) done();
            }
        }

        static readonly ConcurrentQueue<Action> s_Done = new ConcurrentQueue<Action>();
        static Dispatcher s_Dispatcher;

        /// <summary>Call from the main thread. The completion gets the action's result.</summary>
        public static void ExecuteInBackground(Func<object> action, Action<object> completion = null)
        {
            if (s_Dispatcher == null)
            {
                var go = new GameObject("EZThread");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Dispatcher = go.AddComponent<Dispatcher>();
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                object result;
                try { result = action(); }
                catch (Exception e) { s_Done.Enqueue(() => Debug.LogError("EZThread background work failed: " + e)); return; }
                if (completion != null) s_Done.Enqueue(() => completion(result));
            });
        }
    }
}
