/*
 * Extends the animator monitor so that local cross-fades pass through NetworkCharacter and can be
 * replayed on other clients through CrossFadeNetwork.
 */
using Opsive.ThirdPersonController;
using UnityEngine;

namespace FenteRel.ThirdPersonController.Integration.Photon
{
    public class PUNAnimatorMonitor : AnimatorMonitor
    {
        /// <summary>
        /// Clearing this suppresses every local cross-fade.
        /// </summary>
        public bool enable = true;
        internal int stateHash;
        internal float normalizedDuration;
        internal int layer;
        internal float normalizedTime;
        internal float speedMultiplier;
        private RigidbodyCharacterController m_controller;
        private NetworkCharacter m_networkCharacter;

        public void Start()
        {
            base.Start();
            m_controller = GetComponent<RigidbodyCharacterController>();
            m_networkCharacter = GetComponent<NetworkCharacter>();
        }

        /// <summary>
        /// Does nothing when enable is false. Otherwise it reports the transition, cross-fades, and
        /// on the base layer only sets the whole animator's speed to speedMultiplier.
        /// </summary>
        public override void CrossFade(int stateHash, float normalizedDuration, int layer, float normalizedTime,float speedMultiplier)
        {
            if (enable)
            {
                if (m_networkCharacter != null)
                {
                    m_networkCharacter.SendAnimatorRPC(stateHash, normalizedDuration, layer, normalizedTime, speedMultiplier);
                }
                m_Animator.CrossFade(stateHash, normalizedDuration, layer, normalizedTime);
                if (layer == BaseLayerIndex)
                {
                    m_Animator.speed = speedMultiplier;
                }
            }
        }


        /// <summary>
        /// Applies a received transition without reporting it again, so remote states are not
        /// echoed back. It also ignores the enable flag.
        /// </summary>
        public void CrossFadeNetwork(int stateHash, float normalizedDuration, int layer, float normalizedTime,
            float speedMultiplier)
        {
            m_Animator.CrossFade(stateHash, normalizedDuration, layer, normalizedTime);
            if (layer == BaseLayerIndex)
            {
                m_Animator.speed = speedMultiplier;
            }

        }
    }
}
