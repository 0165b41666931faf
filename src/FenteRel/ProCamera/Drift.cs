/*
 * Places the camera behind a moving target at a set distance and height and eases it each frame
 * toward the target's horizontal direction of travel, or toward the target's yaw when
 * followVelocity is off. Initialize finds the Camera and the target's Rigidbody, and
 * SetTargetConfig picks a view point from the target's config. OnEnableMode hands that point to
 * the controller as its ViewTarget, and OnDisableMode restores the one it replaced. ResetMode
 * seeds the smoothing state used by UpdateMode, which measures velocity from position changes over
 * unscaled time, so it keeps running when Time.timeScale changes.
 */
using UnityEngine;

namespace FenteRel.ProCamera
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Pro Camera/Create Camera/Drift")]
    public class Drift : CameraMode
    {
        /// <summary>
        /// The camera sits distance units behind the target along the smoothed heading, at target y
        /// plus height. It aims at height * heightMultiplier above the target's pivot; for example,
        /// 5 * 0.5 gives a point 2.5 units up.
        /// </summary>
        [Space(5)] public float distance = 10;
        public float height = 5;
        public float heightMultiplier = 0.5f;
        
        /// <summary>
        /// Each damping value times unscaledDeltaTime is a Lerp fraction per frame; for example,
        /// rotationDamping 3 at 60 fps closes 5% of the remaining angle each frame.
        /// </summary>
        [Space(5)] public float heightDamping = 2;
        public float rotationDamping = 3;
        
        [Space(5)] public bool followVelocity = true;
        public float velocityDamping = 5;

        [Header("FOV Settings")]
        [Space(5)] public bool adjustFov = true;
        public float fovDamping = 4;

        /// <summary>
        /// The FOV is picked inside fovRange by where the scaled speed falls inside
        /// fovVelocityRange.
        /// </summary>
        [MinMaxRange(40, 80)] public RangedFloat fovRange;
        [MinMaxRange(0, 500)] public RangedFloat fovVelocityRange;

        [Header("Drift Point Offset Settings")]
        [Space(5)] public float maxOffset = 1f;

        [MinMaxRange(0, 500)] public RangedFloat offsetVelocityRange;

        private SinglePointConfig m_config;
        /// <summary>
        /// This is the target position from the previous update, and the velocity is taken as the
        /// difference from it.
        /// </summary>
        private Vector3 m_smoothLastPos = Vector3.zero;
        private Vector3 m_smoothVelocity = Vector3.zero;
        private Camera m_camera;
        private Rigidbody m_rigidbody;

        private float m_smoothTargetAngle = 0;

        /// <summary>
        /// m_viewTarget holds the point chosen by SetTargetConfig, and m_prevTarget holds the
        /// controller's ViewTarget saved while this mode is enabled.
        /// </summary>
        private Transform m_viewTarget;
        private Transform m_prevTarget;

        public override void Initialize(Transform self)
        {
            // The Camera is searched on self first and then on its children; the Rigidbody is
            // searched on the target and then on its parents, and it stays null without a
            // controller or target.
            m_camera = self.GetComponent<Camera>();
            if (m_camera == null)
            {
                m_camera = self.GetComponentInChildren<Camera>();
            }

            ProCameraController proCameraController = self.GetComponent<ProCameraController>();
            if (proCameraController != null && proCameraController.target != null)
            {
                m_rigidbody = proCameraController.target.GetComponent<Rigidbody>();
                if (m_rigidbody == null)
                {
                    m_rigidbody = proCameraController.target.GetComponentInParent<Rigidbody>();
                }
            }
        }

        public override void OnEnableMode(Transform self)
        {
            ProCameraController proCameraController = self.GetComponent<ProCameraController>();

            m_prevTarget = proCameraController.ViewTarget;

            // This assigns whatever m_viewTarget holds, which stays null until SetTargetConfig
            // finds a config.
            proCameraController.ViewTarget = m_viewTarget;
        }

        public override void OnDisableMode(Transform self)
        {
            ProCameraController proCameraController = self.GetComponent<ProCameraController>();

            proCameraController.ViewTarget = m_prevTarget;
        }

        public override void SetTargetConfig(CameraTargetSetup targetConfig)
        {
            // The explicit cast throws InvalidCastException if the config stored under id is not a
            // SinglePointConfig, while a null result passes through to the error branch.
            m_config = (SinglePointConfig)targetConfig.TryGetCameraConfig(id);
            if (m_config == null)
            {
                Debug.LogError(name + " : Please set camera config in Camera Target Setup");
                m_viewTarget = null;
            }
            else
            {
                m_viewTarget = m_config.point;
            }
        }

        public override void ResetMode(Transform self, Transform target)
        {
            if (target == null)
            {
                return;
            }

            m_smoothLastPos = target.position;
            // A forward vector of length 2 makes the first heading equal to the target's facing
            // until measured motion replaces it.
            m_smoothVelocity = target.forward * 2f;
            m_smoothTargetAngle = target.eulerAngles.y;
        }

        public override void UpdateMode(Transform self, Transform target)
        {
            if (target == null)
            {
                return;
            }

            // Vertical motion is removed so that climbs and drops do not affect heading or FOV;
            // for example, a move of 0.5 units in 1/60 s gives a speed of 30.
            Vector3 curVelocity = ((target.position - m_smoothLastPos) / Time.unscaledDeltaTime);
            m_smoothLastPos = target.position;
            curVelocity.y = 0;

            // Below 1 unit per second, the smoothed velocity and the heading keep their last
            // values.
            if (curVelocity.magnitude > 1f)
            {
                m_smoothVelocity = Vector3.Lerp(m_smoothVelocity, curVelocity, velocityDamping * Time.unscaledDeltaTime);
                // Atan2(x, z) gives the yaw measured from +Z toward +X; for example, a velocity of
                // (1, 0, 1) gives 45°.
                m_smoothTargetAngle = Mathf.Atan2(m_smoothVelocity.x, m_smoothVelocity.z) * Mathf.Rad2Deg;
            }

            if (!followVelocity)
            {
                m_smoothTargetAngle = target.eulerAngles.y;
            }

            wantedHeight = target.position.y + height;
            currentRotationAngle = self.eulerAngles.y;
            currentHeight = self.position.y;

            // LerpAngle takes the shorter way around, so easing from 350° to 10° passes through 0°
            // and not through 180°.
            currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, m_smoothTargetAngle, rotationDamping * Time.unscaledDeltaTime);
            currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.unscaledDeltaTime);

            currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

            self.position = target.position;
            // The rotation is yaw-only, so the offset is horizontal; for example, at yaw 90 and
            // distance 10, the camera sits 10 units along -X from the target, and the next lines
            // replace its y with the eased height.
            self.position -= currentRotation * Vector3.forward * distance;

            temp = self.position;
            temp.y = currentHeight;
            self.position = temp;

            self.LookAt(target.position + Vector3.up * height * heightMultiplier);

            if (adjustFov)
            {
				// InverseLerp clamps to 0..1; for example, a speed of 25 scales to 90, which with
				// a range of 0..180 gives 0.5 and a target FOV of 60 inside 40..80.
				var fovPosition = Mathf.InverseLerp(fovVelocityRange.minValue, fovVelocityRange.maxValue, curVelocity.magnitude * 3.6f);
                m_camera.fieldOfView = Mathf.Lerp(m_camera.fieldOfView, Mathf.Lerp(fovRange.minValue, fovRange.maxValue, fovPosition), fovDamping * Time.unscaledDeltaTime);
            }

            // rawDrift is the dot product of the travel direction with the target's right axis: it
            // is 0 when moving straight ahead and ±1 when moving purely sideways.
            rawDrift = Vector3.Dot(m_rigidbody.velocity.normalized, target.right);
        }

        private float rawDrift;

        /// <summary>
        /// These are scratch values overwritten on every UpdateMode call.
        /// </summary>
        private float wantedHeight;
        private float currentRotationAngle;
        private float currentHeight;
        private Quaternion currentRotation;
        private Vector3 temp;

        private void AdjustTarget(Transform target, float velocity)
        {
            Vector3 localTargetPos = target.localPosition;
            // The local z is eased toward 0..maxOffset by where velocity falls in
            // offsetVelocityRange, with a fraction of 4 × unscaledDeltaTime per frame.
            localTargetPos.z = Mathf.Lerp(localTargetPos.z, Mathf.Lerp(0, maxOffset, Mathf.InverseLerp(offsetVelocityRange.minValue, offsetVelocityRange.maxValue, velocity)), 4 * Time.unscaledDeltaTime);

            target.localPosition = localTargetPos;
        }
    }
}
