// Stand-in for Cinemachine's brain and virtual cameras: priority picks the live camera, the brain copies its pose.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Each LateUpdate the brain asks the static registry for the live top-level camera and lets
    /// that camera compute its pose onto its own transform. The brain then copies that pose and
    /// field of view onto the Unity camera. A mixing camera first updates its weighted children and
    /// then averages them.
    /// </summary>
    public struct LensSettings
    {
        public float FieldOfView, NearClipPlane, FarClipPlane, Dutch;
    }

    /// <summary>Base of all virtual cameras. Enabled top-level cameras register themselves; the highest
    /// Priority wins, ties go to the one enabled last.</summary>
    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
        static readonly List<CinemachineVirtualCameraBase> s_Live = new List<CinemachineVirtualCameraBase>();
        static int s_Stamp;
        int m_Stamp;
        Transform m_Follow, m_LookAt;

        public int Priority = 10;
        public virtual Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
        public virtual Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }

        protected virtual void OnEnable()
        {
            m_Stamp = ++s_Stamp;
            if (!s_Live.Contains(this)) s_Live.Add(this);
        }

        protected virtual void OnDisable() { s_Live.Remove(this); }

        bool IsChildCamera
        {
            get { var p = transform.parent; return p != null && p.GetComponent<CinemachineVirtualCameraBase>() != null; }
        }

        internal static CinemachineVirtualCameraBase PickLive()
        {
            CinemachineVirtualCameraBase best = null;
            for (int i = s_Live.Count - 1; i >= 0; i--)
            {
                var c = s_Live[i];
                if (c == null) { s_Live.RemoveAt(i); continue; }
                if (!c.isActiveAndEnabled || c.IsChildCamera) continue;
                if (best == null || c.Priority > best.Priority || (c.Priority == best.Priority && c.m_Stamp > best.m_Stamp)) best = c;
            }
            return best;
        }

        /// <summary>Computes this camera's pose (and writes it to its own transform).</summary>
        internal virtual void UpdateState(float deltaTime) { }
        internal virtual float StateFieldOfView { get { return 60f; } }

        internal static Quaternion Aim(Vector3 from, Vector3 to, float dutch, Quaternion fallback)
        {
            var dir = to - from;
            if (dir.sqrMagnitude < 1e-8f) return fallback;
            return Quaternion.LookRotation(dir, Vector3.up) * Quaternion.Euler(0f, 0f, dutch);
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f, NearClipPlane = 0.1f, FarClipPlane = 5000f };

        /// <summary>Pipeline components (transposer, composer, noise, dolly) sit on the camera's GameObject.</summary>
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase { return GetComponent<T>(); }

        internal override float StateFieldOfView { get { return m_Lens.FieldOfView; } }

        internal override void UpdateState(float deltaTime)
        {
            var t = transform;
            var pos = t.position;
            var dolly = GetComponent<CinemachineTrackedDolly>();
            var transposer = GetComponent<CinemachineTransposer>();
            if (dolly != null && dolly.m_Path != null) pos = dolly.Place(Follow);
            else if (transposer != null && Follow != null) pos = Follow.position + Follow.rotation * transposer.m_FollowOffset;
            var rot = t.rotation;
            if (LookAt != null)
            {
                var composer = GetComponent<CinemachineComposer>();
                var aim = LookAt.position + (composer != null ? LookAt.rotation * composer.m_TrackedObjectOffset : Vector3.zero);
                // This aims exactly at the point, without the real composer's soft zone and
                // damping.
                rot = Aim(pos, aim, m_Lens.Dutch, rot);
            }
            t.position = pos;
            t.rotation = rot;
        }
    }

    public struct AxisState
    {
        public float m_DecelTime, m_InputAxisValue;
    }

    /// <summary>Three-ring orbit camera; the stand-in sits on the middle ring and turns with the X axis input.</summary>
    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        public struct Orbit
        {
            public float m_Height, m_Radius;
            public Orbit(float h, float r) { m_Height = h; m_Radius = r; }
        }

        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f, NearClipPlane = 0.1f, FarClipPlane = 5000f };
        public Orbit[] m_Orbits = { new Orbit(4f, 2f), new Orbit(2.5f, 3f), new Orbit(0.5f, 1.5f) };
        public AxisState m_XAxis = new AxisState { m_DecelTime = 0.1f };
        public AxisState m_YAxis = new AxisState { m_DecelTime = 0.1f };
        float m_Yaw;

        internal override float StateFieldOfView { get { return m_Lens.FieldOfView; } }

        internal override void UpdateState(float deltaTime)
        {
            if (Follow == null || m_Orbits.Length == 0) return;
            // m_YAxis and both m_DecelTime values are never read here.
            m_Yaw += m_XAxis.m_InputAxisValue * 300f * deltaTime;
            var ring = m_Orbits[m_Orbits.Length / 2];
            var pos = Follow.position + Quaternion.Euler(0f, Follow.eulerAngles.y + m_Yaw, 0f) * new Vector3(0f, ring.m_Height, -ring.m_Radius);
            transform.position = pos;
            if (LookAt != null) transform.rotation = Aim(pos, LookAt.position, m_Lens.Dutch, transform.rotation);
        }
    }

    /// <summary>Blends up to eight child cameras by weight.</summary>
    public class CinemachineMixingCamera : CinemachineVirtualCameraBase
    {
        public float m_Weight0 = 0.5f, m_Weight1, m_Weight2, m_Weight3, m_Weight4, m_Weight5, m_Weight6, m_Weight7;

        public CinemachineVirtualCameraBase[] ChildCameras
        {
            get
            {
                var list = new List<CinemachineVirtualCameraBase>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    var c = transform.GetChild(i).GetComponent<CinemachineVirtualCameraBase>();
                    if (c != null) list.Add(c);
                }
                return list.ToArray();
            }
        }

        float Weight(int i)
        {
            switch (i)
            {
                case 0: return m_Weight0; case 1: return m_Weight1; case 2: return m_Weight2; case 3: return m_Weight3;
                case 4: return m_Weight4; case 5: return m_Weight5; case 6: return m_Weight6; case 7: return m_Weight7;
                default: return 0f;
            }
        }

        internal override float StateFieldOfView
        {
            get
            {
                var kids = ChildCameras; float sum = 0f, fov = 0f;
                for (int i = 0; i < kids.Length && i < 8; i++) { sum += Weight(i); fov += Weight(i) * kids[i].StateFieldOfView; }
                return sum > 0f ? fov / sum : 60f;
            }
        }

        internal override void UpdateState(float deltaTime)
        {
            var kids = ChildCameras;
            float sum = 0f; var pos = Vector3.zero; var rot = transform.rotation; bool first = true;
            for (int i = 0; i < kids.Length && i < 8; i++)
            {
                float w = Weight(i);
                if (w <= 0f || !kids[i].isActiveAndEnabled) continue;
                kids[i].UpdateState(deltaTime);
                sum += w;
                pos += kids[i].transform.position * w;
                rot = first ? kids[i].transform.rotation : Quaternion.Lerp(rot, kids[i].transform.rotation, w / sum);
                first = false;
            }
            if (sum <= 0f) return;
            transform.position = pos / sum;
            transform.rotation = rot;
        }
    }

    /// <summary>Sits on the Unity camera; each LateUpdate it moves the camera to the live virtual camera.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineVirtualCameraBase ActiveVirtualCamera { get { return CinemachineVirtualCameraBase.PickLive(); } }

        void LateUpdate()
        {
            var cam = ActiveVirtualCamera;
            if (cam == null) return;
            cam.UpdateState(Time.deltaTime);
            // The pose is copied at once, whereas the real brain blends to a newly live camera
            // over its default blend.
            transform.position = cam.transform.position;
            transform.rotation = cam.transform.rotation;
            var unityCam = GetComponent<Camera>();
            // Only the field of view is pushed here, whereas the real brain also sets the near and
            // far clip planes from the lens.
            if (unityCam != null) unityCam.fieldOfView = cam.StateFieldOfView;
        }
    }
}
