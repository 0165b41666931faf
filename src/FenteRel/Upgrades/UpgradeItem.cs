namespace FenteRel.Upgrades
{
    /// <summary>
    /// One level of a performance upgrade: its name, description and price. The subclasses add
    /// what the level does to the car.
    /// </summary>
    [System.Serializable]
    public class UpgradeItem
    {
        public UpgradeText name = new UpgradeText();
        public UpgradeText details = new UpgradeText();
        public UpgradeCurrency currency = new UpgradeCurrency();
    }
}
