using UnityEngine;

namespace FenteRel.CharacterController
{
    /// <summary>
    /// One effect of a weapon: a looping particle runs while the weapon is used, a oneShot one plays
    /// again on every use.
    /// </summary>
    [System.Serializable]
    public class WeaponParticle
    {
        public ParticleSystem particle;
        public bool oneShot;
    }
}
