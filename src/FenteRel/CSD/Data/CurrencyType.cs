namespace FenteRel.CSD.Data
{
    /// <summary>
    /// The two currencies of the wallet (Currency).
    /// </summary>
    public enum CurrencyType
    {
        Coin,
        Key
    }
}
