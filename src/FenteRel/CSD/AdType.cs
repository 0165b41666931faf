namespace FenteRel.CSD
{
    /// <summary>
    /// Kind of ad reported to AdManager's listeners.
    /// </summary>
    public enum AdType
    {
        VIDEO
    }
}
