namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Notice shown once to players of the beta.
    /// </summary>
    public class BetaInfoView : View
    {
    }
}
