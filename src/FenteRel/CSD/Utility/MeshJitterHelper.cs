/*
 * Scales a mesh up with its distance from the main camera, but only while a camera mode whose name
 * contains "remote" is active. While enabled it listens for camera mode changes: a remote mode
 * makes Update track the main camera, and any other mode resets the scale to one and stops
 * tracking.
 */
using UnityEngine;
using FenteRel.ProCamera;

namespace FenteRel.CSD.Utility
{
    public class MeshJitterHelper : VehiclePhysics.VehicleBehaviour
    {
        public Vector3 maxScale = Vector3.one;

        [Tooltip("Distance range from camera")]
        public Vector2 distanceRange = new Vector2(5, 15);

        private Transform camTransform;
        private Transform cachedTransform;

        private void Start()
        {
            cachedTransform = transform;
        }

        private void OnEnable()
        {
            // If the camera controller singleton does not exist at enable time, no listener is
            // added and the scale never changes.
            if (ProCameraController.Instance)
            {
                ProCameraController.Instance.cameraModeChange.AddListener(OnCameraModeChange);
            }
        }

        private void OnDisable()
        {
            if (ProCameraController.Instance)
            {
                ProCameraController.Instance.cameraModeChange.RemoveListener(OnCameraModeChange);
            }
        }

        private void Update()
        {
            if (camTransform)
            {
                // t is 0 at or below distanceRange.x and 1 at or above distanceRange.y; with 5 to
                // 15 and a distance of 10, t is 0.5 and the scale is halfway between one and
                // maxScale.
                float t = Mathf.InverseLerp(distanceRange.x, distanceRange.y, Mathf.Abs(Vector3.Distance(cachedTransform.position, camTransform.position)));
                cachedTransform.localScale = Vector3.Lerp(Vector3.one, maxScale, t);
            }
        }

        private void OnCameraModeChange(CameraMode mode, int instanceID)
        {
            if (mode.name.ToLower().Contains("remote"))
            {
                camTransform = Camera.main.transform;
            }
            else
            {
                cachedTransform.localScale = Vector3.one;
                camTransform = null;
            }
        }
    }
}
