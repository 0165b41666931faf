namespace FenteRel.CSD
{
    /// <summary>
    /// What a car prefab is spawned for: the local player, a remote player, the drag race AI or the garage.
    /// </summary>
    public enum CarType
    {
        Local,
        Network,
        AI,
        Garage
    }
}
