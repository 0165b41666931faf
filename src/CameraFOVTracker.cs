/*
 * Each LateUpdate, copies the target camera's field of view onto this object's own camera.
 */
using UnityEngine;

public class CameraFOVTracker : MonoBehaviour
{
    public Camera targetCamera;

    private Camera thisCamera;

    private void Start()
    {
        thisCamera = GetComponent<Camera>();
    }

    private void LateUpdate()
    {
        thisCamera.fieldOfView = targetCamera.fieldOfView;
    }
}
