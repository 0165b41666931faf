namespace FenteRel.Rewards
{
    /// <summary>
    /// What a daily reward gives.
    /// </summary>
    public enum RewardType
    {
        Coin,
        Key,
        Part,
        Chest
    }
}
