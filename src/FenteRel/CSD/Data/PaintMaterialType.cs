namespace FenteRel.CSD.Data
{
    /// <summary>
    /// Paint finishes; CarConfigData matches them by name.
    /// </summary>
    public enum PaintMaterialType
    {
        Chrome,
        Metallic,
        ClearCoat,
        Glossy,
        Satin,
        Matte
    }
}
