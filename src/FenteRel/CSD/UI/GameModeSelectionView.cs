/*
 * Lets the player pick a game mode in the garage. Each mode button logs an analytics event with
 * the current car name, stores the mode in DataManager, hides this view and opens the next garage
 * view. Drag race first checks whether the tutorial was played; if not, it asks through a
 * MessageView.
 */
using UnityEngine;

namespace FenteRel.CSD.UI
{
    public class GameModeSelectionView : View
    {
        public void OnClimbingRaceButton()
        {
            Debug.Log("OnClimbingRaceButton");
            UnityAnalyticsManager.LogEvent("Climbing Challenge", GarageCarManager.carConfigController.CarName);
            DataManager.selectedGameMode = GameMode.ClimbingChallenge;
            Hide();
            GarageUIManager.ShowView<GameListView>();
        }
        public void OnDragRaceButton()
        {
            Debug.Log("OnDragRaceButton");

            if (DataManager.IsTutorialPlayed)
            {
                UnityAnalyticsManager.LogEvent("Drag Race", GarageCarManager.carConfigController.CarName);
                DataManager.selectedGameMode = GameMode.DragRace;
                Hide();
                GarageUIManager.ShowView<AutoJoinRoomView>();
            }
            else
            {
                GlobalUIManager.GetView<MessageView>().Show("DO YOU WANTS TO PLAY DRAG RACE TUTORIAL ?", "DRAG RACE TUROTIAL", 0, OnTutorialYes, OnTutorialNo);
            }
        }

        public void OnTutorialYes()
        {
            // This does not mark the tutorial as played. It only sets the flag on GlobalUIManager
            // before the test-drive scene loads.
            GlobalUIManager.userWantoPlayTutorial = true;
            Manager.GetManager<SceneManager>().LoadTestDriveScene();
        }

        public void OnTutorialNo()
        {
            DataManager.IsTutorialPlayed = true;
            // The played flag is set first, so re-entering takes the played branch and opens the
            // room view without asking again.
            OnDragRaceButton();
        }

        public void OnFreeRoamButton()
        {
            Debug.Log("OnFreeRoamButton");
            UnityAnalyticsManager.LogEvent("Free roam", GarageCarManager.carConfigController.CarName);
            DataManager.selectedGameMode = GameMode.FreeRoam;
            Hide();
            GarageUIManager.ShowView<GameListView>();
        }
    }
}
