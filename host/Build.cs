// Small helpers for building scenes the way Unity's scene files would: objects are made inactive, their serialized
// references set, and the roots activated at the end (Awake/OnEnable/Start then run in Unity's order).
using System;
using UnityEngine;
using UnityEngine.Hosting;

namespace Host
{
    public static class Build
    {
        // A new inactive GameObject under parent (a root when parent is null) holding T; UI types get a RectTransform.
        public static T Make<T>(Transform parent, string name = null, bool active = true) where T : Component
        {
            var go = typeof(RectTransform).IsAssignableFrom(typeof(T)) || IsUI(typeof(T))
                ? new GameObject(name ?? typeof(T).Name, typeof(RectTransform))
                : new GameObject(name ?? typeof(T).Name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var c = typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? (T)(Component)go.transform : go.AddComponent<T>();
            if (parent != null && active) Pending.Add(go); else if (parent == null) Roots.Add(go);
            return c;
        }

        // A component added to an object that is still being built.
        public static T With<T>(this Component owner, Action<T> set = null) where T : Component
        {
            var c = owner.gameObject.GetComponent<T>() ?? owner.gameObject.AddComponent<T>();
            if (set != null) set(c);
            return c;
        }

        // A view whose Awake and Start the game expects at the scene's load: built active, then hidden by its own Hide
        // once the scene's first frame has started it.
        public static T Started<T>(Transform parent, string name = null) where T : FenteRel.CSD.UI.View
        {
            var view = Make<T>(parent, name);
            HiddenAfterStart.Add(view);
            return view;
        }

        static bool IsUI(Type t)
        {
            return t.Namespace == "UnityEngine.UI" || t.Namespace == "TMPro" || (t.Namespace ?? "").StartsWith("FenteRel.CSD.UI");
        }

        static readonly System.Collections.Generic.List<GameObject> Pending = new System.Collections.Generic.List<GameObject>();
        static readonly System.Collections.Generic.List<GameObject> Roots = new System.Collections.Generic.List<GameObject>();
        static readonly System.Collections.Generic.List<FenteRel.CSD.UI.View> HiddenAfterStart = new System.Collections.Generic.List<FenteRel.CSD.UI.View>();

        // Turns on the children made active and then the roots, like a scene finishing its load.
        public static void Activate()
        {
            foreach (var go in Roots) UnityHost.LoadSerializedDefaults(go);
            foreach (var go in Pending) if (go != null) go.SetActive(true);
            foreach (var go in Roots) if (go != null) go.SetActive(true);
            Pending.Clear();
            Roots.Clear();
            if (HiddenAfterStart.Count == 0) return;
            var views = HiddenAfterStart.ToArray();
            HiddenAfterStart.Clear();
            Action hide = null;
            hide = () =>
            {
                UnityHost.FrameUpdated -= hide;
                foreach (var view in views) if (view != null) view.Hide();
            };
            UnityHost.FrameUpdated += hide;
        }
    }
}
