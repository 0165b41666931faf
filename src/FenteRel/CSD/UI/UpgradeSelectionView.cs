namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Garage screen choosing between performance upgrades and paint.
    /// </summary>
    public class UpgradeSelectionView : View
    {
    }
}
