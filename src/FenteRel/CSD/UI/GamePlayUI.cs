namespace FenteRel.CSD.UI
{
    /// <summary>
    /// UI manager of the offline free roam scene.
    /// </summary>
    public class GamePlayUI : GamePlayUIManager
    {
    }
}
