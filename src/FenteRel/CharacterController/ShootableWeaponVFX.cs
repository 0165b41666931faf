/*
 * Plays and stops a set of particle effects in response to the OnItemUse and OnItemStopUse events
 * sent to the root object of this hierarchy. Listening is registered on enable and removed on
 * disable, so a disabled component ignores the events. Continuous particles start only once per
 * run of use, guarded by m_play, while one-shot particles restart on every use event and are left
 * to finish on stop. The virtual methods let subclasses replace this behaviour.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

namespace FenteRel.CharacterController
{
    public class ShootableWeaponVFX : MonoBehaviour
    {
        public WeaponParticle[] weaponParticles;
        /// <summary>
        /// True between a use event and the next stop; keeps repeated use events from restarting
        /// continuous particles.
        /// </summary>
        internal bool m_play = false;

        private GameObject m_GameObject;

        public virtual void Awake()
        {
            m_GameObject = gameObject;
        }

        public virtual void Start()
        {
            
        }

        public virtual void OnEnable()
        {
            RegisterEvents();
        }

        public virtual void OnDisable()
        {
            UnregisterEvents();
        }

        public virtual void Update()
        {
            
        }

        private void RegisterEvents()
        {
            EventHandler.RegisterEvent(transform.root.gameObject, "OnItemUse", OnItemUse);
            EventHandler.RegisterEvent(transform.root.gameObject, "OnItemStopUse", OnItemStopUse);
        }

        private void UnregisterEvents()
        {
            EventHandler.UnregisterEvent(transform.root.gameObject, "OnItemUse", OnItemUse);
            EventHandler.UnregisterEvent(transform.root.gameObject, "OnItemStopUse", OnItemStopUse);
        }

        public virtual void OnItemUse()
        {
            for (int i = 0; i < weaponParticles.Length; i++)
            {
                if (!m_play && !weaponParticles[i].oneShot)
                {
                    weaponParticles[i].particle.Play();
                }
                else if(weaponParticles[i].oneShot)
                    weaponParticles[i].particle.Play();
            }
            m_play = true;
        }

        public virtual void OnItemStopUse()
        {
            m_play = false;
            for (int i = 0; i < weaponParticles.Length; i++)
            {
                if (!weaponParticles[i].oneShot)
                {
                    weaponParticles[i].particle.Stop();
                }
            }
        }
    }
}
