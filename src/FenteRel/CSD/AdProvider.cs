namespace FenteRel.CSD
{
    /// <summary>
    /// Ad networks; the remote ad order lists them by name.
    /// </summary>
    public enum AdProvider
    {
        UnityAds,
        Chartboost,
        Admob
    }
}
