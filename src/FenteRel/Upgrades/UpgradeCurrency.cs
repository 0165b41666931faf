namespace FenteRel.Upgrades
{
    /// <summary>
    /// The price of an upgrade. A new instance is free, which is how owned items are shown.
    /// </summary>
    [System.Serializable]
    public class UpgradeCurrency
    {
        public long coins;

        public long GetCoins()
        {
            return coins;
        }
    }
}
