/*
 * Starts and stops endless position and rotation shakes on this transform with DOTween. m_Shaking
 * keeps repeated start or stop calls from stacking tweens or killing them twice. Stopping kills
 * both tweens and snaps local position and rotation to zero, not to the pose held before shaking.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
namespace FenteRel.Utility
{
    public class ShakeItDoTween : MonoBehaviour
    {
        #region PUBLIC DATA
        [Header("Position Shake Settings")]
        public Vector3 positionStrength;
        public int positionVibrito = 50;
        public float positionRandomness = 90;
        [Space(5)]
        [Header("Rotation Shake Settings")]
        public Vector3 rotationStrength;
        public int rotationVibrito = 50;
        public float rotationRandomness = 90;
        public bool Shaking => m_Shaking;
        #endregion

        #region PRIVATE DATA
        [ShowInInspector] private bool m_Shaking;
        private Transform m_CachedTransform;

        private Tweener m_PositionTweener;
        private Tweener m_RotationTweener;
        #endregion

        #region PRIVATE ACTIONS
        private void Start()
        {
            m_CachedTransform = GetComponent<Transform>();
        }

        [Button]
        public void StartShaking()
        {
            if (!m_Shaking)
            {
                m_Shaking = true;
                // Each shake lasts one second and SetLoops(-1) repeats it until StopShaking kills
                // it; the cached transform comes from Start, so calling this before Start throws.
                m_PositionTweener = m_CachedTransform.DOShakePosition(1f, positionStrength, positionVibrito, positionRandomness).SetLoops(-1);
                m_RotationTweener = m_CachedTransform.DOShakeRotation(1f, rotationStrength, rotationVibrito, rotationRandomness).SetLoops(-1);
            }
        }

        [Button]
        public void StopShaking()
        {
            if (m_Shaking)
            {
                m_PositionTweener.Kill();
                m_RotationTweener.Kill();
                // Zero local values put the object back at its parent's origin with no local
                // rotation.
                m_CachedTransform.localPosition = Vector3.zero;
                m_CachedTransform.localEulerAngles = Vector3.zero;
                m_Shaking = false;
            }
        }
        #endregion
    }
}
