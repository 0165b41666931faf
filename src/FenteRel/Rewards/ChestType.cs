namespace FenteRel.Rewards
{
    /// <summary>
    /// Kinds of reward chest.
    /// </summary>
    public enum ChestType
    {
        Metal
    }
}
