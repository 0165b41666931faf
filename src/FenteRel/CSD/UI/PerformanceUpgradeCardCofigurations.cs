using FenteRel.Upgrades;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// What one performance upgrade card shows and adds to the car. The *UpgradeValue fields are
    /// the card's stat changes, except where PerformanceUpgradeView treats them as absolute values
    /// (engine power, turbo ratio, transmission shift time).
    /// </summary>
    public class PerformanceUpgradeCardCofigurations
    {
        public int itemIndex;
        public string itemName;
        public string itemDetails;
        public UpgradeCurrency itemPrice;
        public Upgrade upgrade;
        public float powerUpgradeValue;
        public float torqueUpgradeValue;
        public float shiftTimeUpgradeValue;
        public float speedUpgradeValue;
        public float[] forwardGearRatios;
    }
}
