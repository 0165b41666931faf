// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy with real local/world maths.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = new Quaternion(0, 0, 0, 1);
        internal Vector3 m_LocalScale = new Vector3(1, 1, 1);
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal virtual Vector3 LocalPos { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Vector3 localPosition { get { return LocalPos; } set { LocalPos = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = TMath.Normalize(value); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return TMath.ToEuler(m_LocalRotation); } set { m_LocalRotation = TMath.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent == null ? LocalPos : m_Parent.TransformPoint(LocalPos); }
            set { LocalPos = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : TMath.Mul(m_Parent.rotation, m_LocalRotation); }
            set { m_LocalRotation = TMath.Normalize(m_Parent == null ? value : TMath.Mul(TMath.Inverse(m_Parent.rotation), value)); }
        }
        public Vector3 eulerAngles { get { return TMath.ToEuler(rotation); } set { rotation = TMath.Euler(value); } }
        /// <summary>
        /// Scales are multiplied per axis, ignoring rotation; Unity's value differs when a rotated
        /// parent has a non-uniform scale.
        /// </summary>
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : TMath.Scale(m_Parent.lossyScale, m_LocalScale); } }
        public Vector3 forward { get { return TMath.Rotate(rotation, new Vector3(0, 0, 1)); } }
        public Vector3 right { get { return TMath.Rotate(rotation, new Vector3(1, 0, 0)); } }
        public Vector3 up { get { return TMath.Rotate(rotation, new Vector3(0, 1, 0)); } }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index)
        {
            // Unity throws a UnityException with this message, not an ArgumentOutOfRangeException.
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            return m_Children[index];
        }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        // Finds a descendant by a path of child names, e.g. "Body/Wheel".
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_Children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == (object)m_Parent) return;
            for (var a = p; a != null; a = a.m_Parent)
                if (a == this) { Debug.LogError("SetParent: the new parent is a child of " + name); return; }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                rotation = wr;
                position = wp;
                m_LocalScale = p == null ? ws : TMath.Divide(ws, p.lossyScale);
            }
            if (p != null) World.SetScene(gameObject, p.gameObject.m_Scene);
            if (wasActive != gameObject.activeInHierarchy) World.RefreshTree(gameObject);
        }
        public void DetachChildren() { foreach (var c in m_Children.ToArray()) c.SetParent(null, true); }

        /// <summary>
        /// A root always reports 0 here and SetSiblingIndex leaves it unmoved; Unity gives and
        /// changes a root's order among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = TMath.Add(LocalPos, TMath.Rotate(m_LocalRotation, TMath.Scale(m_LocalScale, p)));
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return TMath.Divide(TMath.Rotate(TMath.Inverse(m_LocalRotation), TMath.Sub(inParent, LocalPos)), m_LocalScale);
        }
        public Vector3 TransformDirection(Vector3 d) { return TMath.Rotate(rotation, d); }
        public Vector3 InverseTransformDirection(Vector3 d) { return TMath.Rotate(TMath.Inverse(rotation), d); }

        public void LookAt(Transform target) { LookAt(target.position, new Vector3(0, 1, 0)); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, new Vector3(0, 1, 0)); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = TMath.Sub(worldPosition, position);
            if (TMath.Dot(dir, dir) > 1e-12f) rotation = TMath.LookRotation(dir, worldUp);
        }

        // Rotations and moves are in the object's own axes (Space.Self).
        public void Rotate(Vector3 eulers) { localRotation = TMath.Mul(m_LocalRotation, TMath.Euler(eulers)); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
        public void Rotate(Vector3 axis, float angle) { localRotation = TMath.Mul(m_LocalRotation, TMath.AngleAxis(angle, axis)); }
        public void Translate(Vector3 translation) { position = TMath.Add(position, TransformDirection(translation)); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
    }

    // A Transform of a UI object: the position is kept as anchoredPosition relative to the anchors in the parent's rect.
    public partial class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100, 100), m_AnchoredPosition;
        float m_Z;

        Vector2 AnchorReference()
        {
            var pr = m_Parent as RectTransform;
            if (pr == null) return new Vector2(0, 0);
            var r = pr.rect;
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }
        internal override Vector3 LocalPos
        {
            get { var a = AnchorReference(); return new Vector3(a.x + m_AnchoredPosition.x, a.y + m_AnchoredPosition.y, m_Z); }
            set { var a = AnchorReference(); m_AnchoredPosition = new Vector2(value.x - a.x, value.y - a.y); m_Z = value.z; }
        }

        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_Z); }
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_Z = value.z; }
        }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

        // Size = the parent's size times the anchor spread, plus sizeDelta; the rect is relative to the pivot.
        public Rect rect
        {
            get
            {
                var pr = m_Parent as RectTransform;
                float pw = 0, ph = 0;
                // A RectTransform with no RectTransform parent gets only its sizeDelta as its
                // size; nothing resizes a root rect to the screen the way a Unity Canvas does.
                if (pr != null) { var r = pr.rect; pw = r.width; ph = r.height; }
                float w = pw * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = ph * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }
    }
}
