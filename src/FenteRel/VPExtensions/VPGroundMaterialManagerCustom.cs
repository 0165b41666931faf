using UnityEngine;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// The scene's tyre particle colours for each ground physic material.
    /// </summary>
    public class VPGroundMaterialManagerCustom : MonoBehaviour
    {
        [System.Serializable]
        public class GroundParticles
        {
            public PhysicMaterial physicMaterial;
            public GroundMaterialParticleConfig particleConfig = new GroundMaterialParticleConfig();
        }

        public GroundParticles[] groundParticles = new GroundParticles[0];
        public GroundMaterialParticleConfig defaultParticleConfig = new GroundMaterialParticleConfig();

        /// <summary>
        /// The first entry for the material, else the default config.
        /// </summary>
        public GroundMaterialParticleConfig GetParticleConfig(PhysicMaterial material)
        {
            for (int i = 0; i < groundParticles.Length; i++)
            {
                if (groundParticles[i].physicMaterial == material)
                    return groundParticles[i].particleConfig;
            }
            return defaultParticleConfig;
        }
    }
}
