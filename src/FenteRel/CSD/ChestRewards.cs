namespace FenteRel.CSD
{
    /// <summary>
    /// What a reward chest item gives.
    /// </summary>
    public enum ChestRewards
    {
        Coin,
        Key,
        Part
    }
}
