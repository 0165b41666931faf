namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Name of the visual upgrade slot a garage UI point belongs to, as in the car's visual upgrade
    /// keys ("Body").
    /// </summary>
    public enum VisualUpgradeName
    {
        Body
    }
}
