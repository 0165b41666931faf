/*
 * Switches a challenge scene between a custom camera controller and a set of Cinemachine camera
 * objects, and points the orbit, mixing and dolly cameras at a target. Awake sets a static
 * Instance so other code can reach it. ChangeCamera enables one camera system and disables the
 * other. NextCamera either advances the custom controller's mode or cycles through the camera
 * objects by index.
 */
using DG.Tweening;
using FenteRel.ProCamera;
using Cinemachine;
using UnityEngine;

namespace FenteRel.Utility
{
    public class ChallengeModeCameraManager : MonoBehaviour
    {
        public static ChallengeModeCameraManager Instance;

        public CinemachineFreeLook orbitCamera;
        public MixingCameraTracking mixingCamera;
        public TrackedDollyOrbit watchDollyTrackCamera;

        public ProCameraController proCamera;
        public CinemachineBrain cinemachineCamera;

        public GameObject[] cameras;

        int currnetActiveCamera = 0;


        // Use this for initialization
        void Awake()
        {
            Instance = this;
        }
        public void ChangeCamera(bool enableProCamera)
        {
            cinemachineCamera.enabled = !enableProCamera;
            proCamera.enabled = enableProCamera;

            // Every listed camera object is deactivated, even when the custom controller takes
            // over.
            foreach (GameObject go in cameras)
            {
                go.SetActive(false);
            }

            if(!enableProCamera)
            {
                foreach (GameObject go in cameras)
                {
                    go.SetActive(false);
                }
                // Reactivates the camera last chosen by NextCamera, so cycling resumes where it
                // stopped.
                cameras[currnetActiveCamera].SetActive(true);
            }

        }


        public void NextCamera()
        {
            // While the custom controller is active, the camera objects and the index are left
            // untouched.
            if (proCamera.enabled)
            {
                proCamera.NextCameraMode();
                return;
            }

            cameras[currnetActiveCamera].SetActive(false);

            currnetActiveCamera++;

            // Wraps to the first camera; with 3 cameras, index 2 moves to 0.
            if (currnetActiveCamera >= cameras.Length)
                currnetActiveCamera = 0;

            cameras[currnetActiveCamera].SetActive(true);
        }

        public void SetTarget(Transform target)
        {
            orbitCamera.Follow = target;
            orbitCamera.LookAt = target;

            mixingCamera.SetTarget(target);
            watchDollyTrackCamera.SetTarget(target);
        }
    }
}
