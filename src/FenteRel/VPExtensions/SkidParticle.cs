using UnityEngine;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// Sand thrown up by a slipping wheel: thrust (0..1) sets the emission rate, burst (0..1) how
    /// fast the sand flies.
    /// </summary>
    public class SkidParticle : MonoBehaviour
    {
        public ParticleSystem particle;
        public float maxEmission = 60f;
        public Vector2 speedRange = new Vector2(1f, 6f);

        public void SetThrust(float thrust)
        {
            ParticleSystem.EmissionModule emission = particle.emission;
            emission.rateOverTime = maxEmission * Mathf.Clamp01(thrust);
        }

        public void SetBurst(float burst)
        {
            ParticleSystem.MainModule main = particle.main;
            main.startSpeedMultiplier = Mathf.Lerp(speedRange.x, speedRange.y, Mathf.Clamp01(burst));
        }
    }
}
