// Stand-in for UnityEngine.Camera: nothing is rendered; projection between world and screen is plain maths.
using System;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        /// <summary>
        /// This property is read-only here and always gives width over height, or 1 when the height
        /// is 0. Unity's Camera.aspect can also be set.
        /// </summary>
        public float aspect { get { return pixelHeight == 0 ? 1f : pixelWidth / (float)pixelHeight; } }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in World.Components)
                {
                    var cam = c as Camera;
                    if (cam != null && cam.m_EnabledState && !cam.m_Destroyed && cam.m_GameObject.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        // Half extents of the view at distance 1 (perspective) or in world units (orthographic).
        void Extents(out float hx, out float hy)
        {
            hy = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            hx = hy * aspect;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var local = TMath.Rotate(TMath.Inverse(t.rotation), TMath.Sub(position, t.position));
            float hx, hy;
            Extents(out hx, out hy);
            float d = orthographic ? 1f : (Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z);
            float nx = local.x / (d * hx), ny = local.y / (d * hy);
            return new Vector3((nx + 1) / 2 * pixelWidth, (ny + 1) / 2 * pixelHeight, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float hx, hy;
            Extents(out hx, out hy);
            float nx = pixelWidth == 0 ? 0 : position.x / pixelWidth * 2 - 1, ny = pixelHeight == 0 ? 0 : position.y / pixelHeight * 2 - 1;
            float d = orthographic ? 1f : position.z;
            var local = new Vector3(nx * hx * d, ny * hy * d, position.z);
            var t = transform;
            return TMath.Add(t.position, TMath.Rotate(t.rotation, local));
        }
    }
}
