using UnityEngine;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// One-shot sounds of the car's visual effects, played where this component sits.
    /// </summary>
    public class VPAudioFmod : MonoBehaviour
    {
        public VPFmodSoundEvent exhaustFireSound = new VPFmodSoundEvent();

        public void PlayExhaustFire()
        {
            exhaustFireSound.PlayOneShot(transform.position);
        }
    }
}
