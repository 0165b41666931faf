namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Home screen of the garage.
    /// </summary>
    public class MainView : View
    {
    }
}
