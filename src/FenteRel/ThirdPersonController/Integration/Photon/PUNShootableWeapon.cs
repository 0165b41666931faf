/*
 * Keeps shots aligned across clients. The owner's fire direction is stored on NetworkCharacter for
 * streaming, and remote copies fire along the received vector.
 */
using Opsive.ThirdPersonController;
using UnityEngine;

namespace FenteRel.ThirdPersonController.Integration.Photon
{
    public class PUNShootableWeapon : ShootableWeapon
    {
        private NetworkCharacter m_networkCharacter;
        public FireMode FireMode {
            get { return m_FireMode; }
        }
    
        public override void Awake()
        {
            base.Awake();

            // Requires a NetworkCharacter on this object or a parent, because Fire and
            // FireDirection dereference it.
            m_networkCharacter = GetComponentInParent<NetworkCharacter>();
        }

        protected override void Fire() {
            
            base.Fire();
            
            // Stored after base.Fire, so remote clients receive it on a later serialization tick.
            if (m_networkCharacter.PhotonView.isMine)
            {
                m_networkCharacter.m_TargetLookDirectionLookPointSend = FireDirection();
            }
        }
        
        protected override Vector3 FireDirection()
        {
            if (m_networkCharacter.PhotonView.isMine)
            {
                return base.FireDirection();
            }
            else
            {
                // This is Vector3.zero until the first streamed value arrives.
                return m_networkCharacter.m_TargetLookDirectionLookPoint;
            }
            
        }
    }
}
