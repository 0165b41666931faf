namespace FenteRel.CSD.UI
{
    /// <summary>
    /// The rows of a race's reward list (drag race and climbing challenge results).
    /// </summary>
    public enum RewardType
    {
        RacePrize,
        TimeBonus,
        PerfectStart,
        PerfectShift,
        GoodShift,
        LateShift,
        EarlyShift,
        Key
    }
}
