namespace FenteRel.VPExtensions
{
    /// <summary>
    /// The skid particles of one wheel, driven together by VPVisualFX.
    /// </summary>
    [System.Serializable]
    public class SkidParticleWrapper
    {
        public SkidParticle[] skidParticles = new SkidParticle[0];
    }
}
