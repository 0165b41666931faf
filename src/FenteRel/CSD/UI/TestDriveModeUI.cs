namespace FenteRel.CSD.UI
{
    /// <summary>
    /// UI manager of the test drive scene.
    /// </summary>
    public class TestDriveModeUI : GamePlayUIManager
    {
        /// <summary>
        /// Takes the global loading screen away once the car is ready.
        /// </summary>
        public void HideLoadingView()
        {
            GlobalUIManager.HideView<LoadingView>();
        }
    }
}
