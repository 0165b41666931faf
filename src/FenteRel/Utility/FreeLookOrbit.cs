/*
 * Drives a Cinemachine FreeLook camera from DragGesture events and two-finger pinches. OnEnable
 * records the camera's axis deceleration times and subscribes; OnDisable puts them back and
 * unsubscribes. Pointer down applies xDecelTime and yDecelTime and unlocks zooming, begin drag
 * restores the recorded times, drag feeds screen-normalised deltas into the axis inputs, and end
 * drag or pointer up clear input or lock zoom. Each frame the orbit radii ease toward the base
 * radii from Start, scaled by m_Zoom.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.EventSystems;

namespace FenteRel.Utility
{
    [RequireComponent(typeof(CinemachineFreeLook))]
    public class FreeLookOrbit : MonoBehaviour
    {
        public CinemachineFreeLook freeLookCamera;

        /// <summary>
        /// Drag deltas are divided by screen size and scaled by these: a 108 pixel horizontal drag
        /// on a 1080 wide screen gives 0.1 times 5, an axis input of 0.5.
        /// </summary>
        public float xSpeed = 5.0f;
        public float ySpeed = 5.0f;
        public float xDecelTime = 0.05f;
        public float yDecelTime = 0.05f;

        [Header("Pinch Zoom")]
        public float touchZoomSpeed = 0.5f;
        public float scrollZoomSpeed = 1f;
        public float zoomSmoothing = 2f;
        /// <summary>
        /// Bounds for m_Zoom; with the defaults the orbits shrink to at least 10% of their base
        /// radii and never grow past them.
        /// </summary>
        public Vector2 zoomScale = new Vector2(0.1f, 1f);

        /// <summary>
        /// Base radius per orbit, index-aligned with freeLookCamera.m_Orbits; PinchZoom reads it by
        /// the same index, so the orbit count must not grow after Start.
        /// </summary>
        List<float> m_OrbitRadius = new List<float>();

        float m_PreviousXDecelTime;
        float m_PreviousYDecelTime;
        float m_DurationTimer;

        float m_StartScale;

        float m_Zoom;
        bool canZoom;
        private void Start()
        {
            freeLookCamera = GetComponent<CinemachineFreeLook>();
            GetMainRadius();
        }

        private void OnEnable()
        {
            // OnEnable runs before Start, so the camera is looked up here as well.
            freeLookCamera = GetComponent<CinemachineFreeLook>();
            // Recorded before any gesture changes them, so OnDisable and begin drag can restore
            // the camera's own values.
            m_PreviousXDecelTime = freeLookCamera.m_XAxis.m_DecelTime;
            m_PreviousYDecelTime = freeLookCamera.m_YAxis.m_DecelTime;

            // Zoom restarts at 1, the full base radius, and stays locked until a pointer goes
            // down.
            m_Zoom = 1;
            canZoom = false;
            if (DragGesture.Instance)
            {
                DragGesture.Instance.OnPointerUpEvent.AddListener(DragGesture_OnPointerUp);
                DragGesture.Instance.OnPointerDownEvent.AddListener(DragGesture_OnPointerDown);
                DragGesture.Instance.OnBeginDragEvent.AddListener(DragGesture_OnBeginDrag);
                DragGesture.Instance.OnDragEvent.AddListener(DragGesture_OnDrag);
                DragGesture.Instance.OnEndDragEvent.AddListener(DragGesture_OnEndDrag);
            }
        }

        private void OnDisable()
        {
            freeLookCamera.m_XAxis.m_DecelTime = m_PreviousXDecelTime;
            freeLookCamera.m_YAxis.m_DecelTime = m_PreviousYDecelTime;

            m_Zoom = 1;
            if (DragGesture.Instance)
            {
                DragGesture.Instance.OnPointerUpEvent.RemoveListener(DragGesture_OnPointerUp);
                DragGesture.Instance.OnPointerDownEvent.RemoveListener(DragGesture_OnPointerDown);
                DragGesture.Instance.OnBeginDragEvent.RemoveListener(DragGesture_OnBeginDrag);
                DragGesture.Instance.OnDragEvent.RemoveListener(DragGesture_OnDrag);
                DragGesture.Instance.OnEndDragEvent.RemoveListener(DragGesture_OnEndDrag);
            }
        }

        void GetMainRadius()
        {
            // The guard records the radii only once, so a later call cannot capture already zoomed
            // radii as the base.
            if (m_OrbitRadius.Count == 0)
            {
                foreach (CinemachineFreeLook.Orbit orbit in freeLookCamera.m_Orbits)
                {
                    m_OrbitRadius.Add(orbit.m_Radius);
                }
            }
        }

        void PinchZoom()
        {
            if (canZoom)
            {
                if (Input.touchCount == 2)
                {
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
                    float prevMagnitudeDistance = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float magnitudeDistance = (touchZero.position - touchOne.position).magnitude;

                    // Positive when fingers move together, so pinching in raises m_Zoom and widens
                    // the orbit. Divided by screen height like a drag: 300 to 280 pixels apart on a
                    // 1080 high screen gives 20 / 1080, times 0.5 adds about 0.01.
                    float deltaMagnitude = prevMagnitudeDistance - magnitudeDistance;

                    m_Zoom = Mathf.Clamp(m_Zoom + deltaMagnitude / Screen.height * touchZoomSpeed, zoomScale.x, zoomScale.y);
                }
            }

            for (int i = 0; i < freeLookCamera.m_Orbits.Length; i++)
            {
                // Eases rather than snaps: base 10, m_Zoom 0.5, current radius 10, deltaTime 0.016
                // and smoothing 2 give t 0.032 and a new radius of 9.84. This runs even while zoom
                // is locked, so radii keep settling.
                freeLookCamera.m_Orbits[i].m_Radius = Mathf.Lerp(freeLookCamera.m_Orbits[i].m_Radius, m_OrbitRadius[i] * m_Zoom, Time.deltaTime * zoomSmoothing);
            }
        }

        float GetInputForAxis(string axisName)
        {
            return (string.IsNullOrEmpty(axisName)) ? 0.0f : Input.GetAxis(axisName);
        }

        void Update()
        {
            PinchZoom();
        }

        void DragGesture_OnPointerUp(PointerEventData data)
        {
            canZoom = false;
        }
        void DragGesture_OnPointerDown(PointerEventData data)
        {
            // The shorter deceleration holds only while a pointer is down without dragging; begin
            // drag switches back to the recorded times.
            freeLookCamera.m_XAxis.m_DecelTime = xDecelTime;
            freeLookCamera.m_YAxis.m_DecelTime = yDecelTime;

            canZoom = true;
        }

        void DragGesture_OnBeginDrag(PointerEventData data)
        {
            freeLookCamera.m_XAxis.m_DecelTime = m_PreviousXDecelTime;
            freeLookCamera.m_YAxis.m_DecelTime = m_PreviousYDecelTime;

            freeLookCamera.m_XAxis.m_InputAxisValue = 0;
            freeLookCamera.m_YAxis.m_InputAxisValue = 0;
        }

        void DragGesture_OnDrag(Vector3 data)
        {
            // Orbit input is ignored while two or more touches are down, so a pinch zooms without
            // also turning the camera.
            if (Input.touchCount < 2)
            {
                freeLookCamera.m_XAxis.m_InputAxisValue = data.x / Screen.width * xSpeed;
                freeLookCamera.m_YAxis.m_InputAxisValue = data.y / Screen.height * ySpeed;
            }
        }

        void DragGesture_OnEndDrag(PointerEventData data)
        {
            freeLookCamera.m_XAxis.m_InputAxisValue = 0;
            freeLookCamera.m_YAxis.m_InputAxisValue = 0;
        }
    }
}
