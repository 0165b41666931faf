/*
 * Each frame, sets up to eight weights of a Cinemachine mixing camera from where the followed
 * target sits relative to reference transforms. The target's forward position between the first
 * and last left-side transforms' z picks a value on each blend curve. Its height between their y
 * positions shifts weight from the lower four weights to the upper four. Which side of this object
 * the target is on splits each pair between its even and odd weight. Every weight eases toward its
 * target at a rate of smoothDamp times frame time.
 */
using UnityEngine;
using Cinemachine;

namespace FenteRel.Utility
{
    public class MixingCameraTracking : MonoBehaviour
    {
        public Transform[] vCamsLeft;
        public Transform[] vCamsRight;
        public Transform followTarget;

        public AnimationCurve[] cameraBlendCurves;

        public float smoothDamp = 2;
        float m_TotalDistance;
        float normalizedForward;
        float normalizedHeight;
        float side;

        CinemachineMixingCamera m_MixingCamera;
        // Use this for initialization
        void Start()
        {
            m_MixingCamera = GetComponent<CinemachineMixingCamera>();
            m_TotalDistance = Mathf.Abs(vCamsLeft[vCamsLeft.Length - 1].position.z - vCamsLeft[0].position.z);
        }

        // Update is called once per frame
        void Update()
        {
            SetWeight();
        }

        /// <summary>
        /// Relies on Start having already found the mixing camera.
        /// </summary>
        public void SetTarget(Transform target)
        {
            followTarget = target;
            foreach (var item in m_MixingCamera.ChildCameras)
            {
                item.LookAt = target;
            }
        }

        void SetWeight()
        {
            // Nothing is written until a target is set, or while there are no reference
            // transforms.
            if (vCamsLeft.Length < 1 || !followTarget) return;

            normalizedForward = Mathf.InverseLerp(vCamsLeft[0].position.z, vCamsLeft[vCamsLeft.Length - 1].position.z, followTarget.position.z); // Ranges between 0 - 1
            // InverseLerp clamps past the ends; with the first transform at z 0 and the last at z
            // 100, a target at z 150 gives 1.
            normalizedHeight = Mathf.InverseLerp(vCamsLeft[0].position.y, vCamsLeft[vCamsLeft.Length - 1].position.y, followTarget.position.y);
            // side eases toward 1 when the target is at a smaller x than this object, and toward 0
            // otherwise; with smoothDamp 2 at 60 fps, it closes about 3% of the gap per frame.
            side = Mathf.Lerp(side, followTarget.position.x < transform.position.x ? 1 : 0, Time.deltaTime * smoothDamp);

            // The first pair's target weight is (1 - height) times the first curve at the forward
            // value, split by side. For example, height 0.25, curve 0.8 and side 1 give 0.6 for
            // weight 0 and 0 for weight 1.
            m_MixingCamera.m_Weight0 = Mathf.Lerp(m_MixingCamera.m_Weight0, (1 - normalizedHeight) * cameraBlendCurves[0].Evaluate(normalizedForward) * side, Time.deltaTime * smoothDamp);
            m_MixingCamera.m_Weight1 = Mathf.Lerp(m_MixingCamera.m_Weight1, (1 - normalizedHeight) * cameraBlendCurves[0].Evaluate(normalizedForward) * (1 - side), Time.deltaTime * smoothDamp);

            // Each further pair is written only if a matching left transform exists, and it reads
            // the next blend curve, so cameraBlendCurves needs as many entries as the pairs used.
            if (vCamsLeft.Length < 2) return;

            m_MixingCamera.m_Weight2 = Mathf.Lerp(m_MixingCamera.m_Weight2, (1 - normalizedHeight) * cameraBlendCurves[1].Evaluate(normalizedForward) * side, Time.deltaTime * smoothDamp);
            m_MixingCamera.m_Weight3 = Mathf.Lerp(m_MixingCamera.m_Weight3, (1 - normalizedHeight) * cameraBlendCurves[1].Evaluate(normalizedForward) * (1 - side), Time.deltaTime * smoothDamp);

            if (vCamsLeft.Length < 3) return;

            // The upper pairs use height instead of 1 - height, so a target near the last
            // transform's y shifts weight toward them.
            m_MixingCamera.m_Weight4 = Mathf.Lerp(m_MixingCamera.m_Weight4, normalizedHeight * cameraBlendCurves[2].Evaluate(normalizedForward) * side, Time.deltaTime * smoothDamp);
            m_MixingCamera.m_Weight5 = Mathf.Lerp(m_MixingCamera.m_Weight5, normalizedHeight * cameraBlendCurves[2].Evaluate(normalizedForward) * (1 - side), Time.deltaTime * smoothDamp);

            if (vCamsLeft.Length < 4) return;

            m_MixingCamera.m_Weight6 = Mathf.Lerp(m_MixingCamera.m_Weight6, normalizedHeight * cameraBlendCurves[3].Evaluate(normalizedForward) * side, Time.deltaTime * smoothDamp);
            m_MixingCamera.m_Weight7 = Mathf.Lerp(m_MixingCamera.m_Weight7, normalizedHeight * cameraBlendCurves[3].Evaluate(normalizedForward) * (1 - side), Time.deltaTime * smoothDamp);


        }
    }
}
