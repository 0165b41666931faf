namespace FenteRel.CSD.UI
{
    /// <summary>
    /// State of an upgrade card: Open can be bought, Disabled is already installed, Locked waits for
    /// the cards before it.
    /// </summary>
    public enum UpgradeItemState
    {
        Open,
        Disabled,
        Locked
    }
}
