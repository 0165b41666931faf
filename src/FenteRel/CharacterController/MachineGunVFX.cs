/*
 * Spins a gun barrel that speeds up while the item is in use and slows to a stop afterwards; its
 * overrides do not call the base methods, so it plays no weaponParticles.
 */
using UnityEngine;

namespace FenteRel.CharacterController {
    public class MachineGunVFX : ShootableWeaponVFX {
        public Transform barrel;
        public Vector3 rotationAxis;
        public float maxRotationSpeed;
        public float rotationRate;

        private float m_rotationSpeed = 0;
        private float m_targetSpeed = 0;

        public override void Update() {
            // Each frame closes deltaTime * rotationRate of the gap; for example, a rate of 5 at
            // 0.02 s closes 10%.
            m_rotationSpeed = Mathf.Lerp(m_rotationSpeed, m_targetSpeed, Time.deltaTime * rotationRate);
            barrel.transform.Rotate(rotationAxis * m_rotationSpeed);
        }

        public override void OnItemUse() {
            m_targetSpeed = maxRotationSpeed;
        }

        public override void OnItemStopUse() {
            m_targetSpeed = 0;
        }
    }
}
