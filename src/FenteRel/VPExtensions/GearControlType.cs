namespace FenteRel.VPExtensions
{
    /// <summary>
    /// Gear shifting chosen in the control settings; saved as its int value.
    /// </summary>
    public enum GearControlType
    {
        Auto,
        Manual
    }
}
