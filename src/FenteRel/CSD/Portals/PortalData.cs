namespace FenteRel.CSD.Portals
{
    /// <summary>
    /// The scene that holds a portal's content.
    /// </summary>
    [System.Serializable]
    public class PortalData
    {
        public int portalId;
        public string sceneName;
    }
}
