namespace FenteRel.CSD
{
    /// <summary>
    /// Physics step presets of TimeManager.
    /// </summary>
    public enum TimeSample
    {
        SLOW,
        FAST
    }
}
