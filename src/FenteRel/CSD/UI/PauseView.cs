namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Pause menu of the race scenes; its buttons are wired to the scene's resume and quit handlers.
    /// </summary>
    public class PauseView : View
    {
    }
}
