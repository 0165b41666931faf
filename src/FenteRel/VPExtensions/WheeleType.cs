namespace FenteRel.VPExtensions
{
    /// <summary>
    /// When VPAeroWheele lifts the front: only driving forward, or in reverse gear too.
    /// </summary>
    public enum WheeleType
    {
        Forward,
        BackAndForward
    }
}
