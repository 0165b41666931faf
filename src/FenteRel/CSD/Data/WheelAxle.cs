namespace FenteRel.CSD.Data
{
    /// <summary>
    /// Front or rear axle of a car's wheel settings.
    /// </summary>
    public enum WheelAxle
    {
        FRONT,
        REAR
    }
}
