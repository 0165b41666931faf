namespace FenteRel.CSD.Portals
{
    /// <summary>
    /// How a portal's content comes in: a scene by name or a prefab by id.
    /// </summary>
    public enum LoadType
    {
        Scene,
        Prefab
    }
}
