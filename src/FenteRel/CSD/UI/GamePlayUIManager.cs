namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Base of the UI managers of the race and drive scenes.
    /// </summary>
    public abstract class GamePlayUIManager : UIManager
    {
    }
}
