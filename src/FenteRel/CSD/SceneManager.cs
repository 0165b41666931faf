namespace FenteRel.CSD
{
    /// <summary>
    /// Loads the game's scenes by name through Unity's SceneManager. The test drive load covers
    /// the screen with the loading view, which TestDriveModeUI hides once the car is ready; the
    /// online scenes are covered by their callers and hidden by the scene's UI.
    /// </summary>
    public class SceneManager : Manager
    {
        public string initialSceneName = "Garage";
        public string garageSceneName = "Garage";
        public string testDriveSceneName = "TestDrive";
        public string freeRoamSceneName = "FreeRoam";
        public string dragRaceSceneName = "DragRace";
        public string climbingChallengeSceneName = "ClimbingChallenge";
        public string hackSceneName = "Hack";

        public void LoadInitialScene()
        {
            LoadScene(initialSceneName);
        }

        public void LoadGarageScene()
        {
            LoadScene(garageSceneName);
        }

        public void LoadTestDriveScene()
        {
            GlobalUIManager.StartSceneLoader();
            LoadScene(testDriveSceneName);
        }

        /// <summary>
        /// The scene of the game mode the player picked.
        /// </summary>
        public void LoadOnlineScene()
        {
            switch (DataManager.selectedGameMode)
            {
                case GameMode.DragRace:
                    LoadScene(dragRaceSceneName);
                    break;
                case GameMode.ClimbingChallenge:
                    LoadScene(climbingChallengeSceneName);
                    break;
                default:
                    LoadScene(freeRoamSceneName);
                    break;
            }
        }

        public void LoadHackScene()
        {
            LoadScene(hackSceneName);
        }

        void LoadScene(string sceneName)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
    }
}
