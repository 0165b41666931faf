/*
 * Drives a seated driver's pose during Unity's IK pass. Each OnAnimatorIK call pins the pelvis to
 * a hip anchor and, when enabled, copies a spine rotation onto the hips bone. It then locks both
 * hands and both feet to anchor transforms at full weight and leans the chest and head with the
 * steering input. The anchors and the steering value come from a DriverIKSettings on this object
 * or a parent. Init must run, through initOnAwake or a direct call, before OnAnimatorIK does
 * anything, because the animator and settings references start empty. SetStandardMesh and
 * SetDriverMesh switch which of two mesh groups is visible.
 */
using UnityEngine;

namespace FenteRel.CSD.Character
{
    /// <summary>
    /// Awake also runs in the editor, so initOnAwake can find the components outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class DriverIK : MonoBehaviour
    {
        public bool initOnAwake;
        public bool enableBodyMovement = true;
        /// <summary>
        /// Chest lean in Euler degrees at full steer; MoveBody scales it by steerNormalize.
        /// </summary>
        private Vector3 m_TargetChestAngle = new Vector3(20, 13, -10);
        /// <summary>
        /// Head turn in Euler degrees at full steer, scaled the same way as the chest lean.
        /// </summary>
        private Vector3 m_TargetHeadAngle = new Vector3(10, -15, 0);
        public GameObject[] standardMesh, driverMesh;
        private Animator m_Animator;
        private DriverIKSettings m_DriverIkSettings;
        /// <summary>
        /// Init sets this to true; clearing it leaves the hips bone with its animated rotation.
        /// </summary>
        internal bool m_SetSpineRotation;
        /// <summary>
        /// The current smoothed angles, kept between frames so each frame's Lerp eases from the
        /// last value.
        /// </summary>
        Vector3 m_ChestAngle, m_HeadAngle;


        // Use this for initialization
        void Awake()
        {
            // When this is false, other code must call Init or the IK pass stays inactive.
            if (initOnAwake)
            {
                Init();
            }
        }

        public void OnAnimatorIK(int layerIndex)
        {
            // Unity's implicit bool check is false for missing or destroyed objects, so nothing is
            // applied until Init has found both components.
            if (m_DriverIkSettings && m_Animator)
            {

                //This sets the pelvis position so the driver is not floating.
                m_Animator.bodyPosition = m_DriverIkSettings.hipTransform.position;

                if (m_SetSpineRotation)
                {
                    //This sets the spine rotation. it can be disabled to use the standard animations.
                    m_Animator.SetBoneLocalRotation(HumanBodyBones.Hips, m_DriverIkSettings.spineTransform.localRotation);
                }
                
                //Sets the driver's arms 
                m_Animator.SetIKPosition(AvatarIKGoal.LeftHand, m_DriverIkSettings.leftHandTransform.position);
                // A weight of 1 fully replaces the animated limb with the goal; lower values would
                // blend the two.
                m_Animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
                m_Animator.SetIKRotation(AvatarIKGoal.LeftHand, m_DriverIkSettings.leftHandTransform.rotation);
                m_Animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
                m_Animator.SetIKPosition(AvatarIKGoal.RightHand, m_DriverIkSettings.rightHandTransform.position);
                m_Animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
                m_Animator.SetIKRotation(AvatarIKGoal.RightHand, m_DriverIkSettings.rightHandTransform.rotation);
                m_Animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
                //And the feet.
                m_Animator.SetIKPosition(AvatarIKGoal.LeftFoot, m_DriverIkSettings.leftFootTransform.position);
                m_Animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
                m_Animator.SetIKRotation(AvatarIKGoal.LeftFoot, m_DriverIkSettings.leftFootTransform.rotation);
                m_Animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);
                m_Animator.SetIKPosition(AvatarIKGoal.RightFoot, m_DriverIkSettings.rightFootTransform.position);
                m_Animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
                m_Animator.SetIKRotation(AvatarIKGoal.RightFoot, m_DriverIkSettings.rightFootTransform.rotation);
                m_Animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);

                //This moves the upper body when turning in the appropriate direction.
                if (enableBodyMovement)
                {
                    // This runs after the limb goals are set, so the lean only changes the chest
                    // and head bones.
                    MoveBody();
                }
            }
        }

        public void Init()
        {
            //Get components that we need.
            m_Animator = GetComponent<Animator>();
            // GetComponentInParent checks this GameObject first, then its ancestors.
            m_DriverIkSettings = GetComponentInParent<DriverIKSettings>();
            m_SetSpineRotation = true;
        }

        public void SetStandardMesh()
        {
            // The standard group is switched on before the driver group is switched off; an empty
            // array just skips its loop.
            foreach (var sMesh in standardMesh)
            {
                sMesh.SetActive(true);
            }

            foreach (var dMesh in driverMesh)
            {
                dMesh.SetActive(false);
            }
        }

        public void SetDriverMesh()
        {
            foreach (var dMesh in driverMesh)
            {
                dMesh.SetActive(true);
            }

            foreach (var sMesh in standardMesh)
            {
                sMesh.SetActive(false);
            }
        }

        private void MoveBody()
        {
            // The x and y values follow the sign of steerNormalize, but z uses its absolute value,
            // so the chest rolls the same way for left and right turns. For example,
            // steerNormalize -0.5 gives a target of (-10, -6.5, -5). A Lerp factor of deltaTime*5
            // at 60 fps is about 0.083, so each frame closes roughly 8% of the gap.
            m_ChestAngle = Vector3.Lerp(m_ChestAngle, new Vector3(m_TargetChestAngle.x * m_DriverIkSettings.steerNormalize,
                m_TargetChestAngle.y * m_DriverIkSettings.steerNormalize,
                m_TargetChestAngle.z * (Mathf.Abs(m_DriverIkSettings.steerNormalize))), Time.deltaTime * 5f);
            m_Animator.SetBoneLocalRotation(HumanBodyBones.Chest, Quaternion.Euler(m_ChestAngle));
            
            // All three head components keep the sign of steerNormalize, so the head turns toward
            // either side with the steering.
            m_HeadAngle =Vector3.Lerp(m_HeadAngle, new Vector3(m_TargetHeadAngle.x * m_DriverIkSettings.steerNormalize,
                m_TargetHeadAngle.y * m_DriverIkSettings.steerNormalize,
                m_TargetHeadAngle.z * m_DriverIkSettings.steerNormalize), Time.deltaTime * 5f);
            m_Animator.SetBoneLocalRotation(HumanBodyBones.Head, Quaternion.Euler(m_HeadAngle));
        }
    }
}
