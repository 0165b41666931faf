namespace FenteRel.VPExtensions
{
    /// <summary>
    /// How firm the ground under a car is; a car on UltraSoft sand can get stuck.
    /// </summary>
    public enum GroundType
    {
        Hard,
        Soft,
        UltraSoft
    }
}
