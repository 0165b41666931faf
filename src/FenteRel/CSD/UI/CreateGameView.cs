using System.Collections.Generic;
using TMPro;

namespace FenteRel.CSD.UI
{
    using Network = com.FenteRel.Network;

    /// <summary>
    /// Opens a new room for the selected game mode, sized for that mode, and goes to the room's
    /// lobby (GameStatView) once the room is joined.
    /// </summary>
    public class CreateGameView : View
    {
        /// <summary>
        /// Room property holding the room's GameMode as an int; the room list and the quick match
        /// look rooms up by it.
        /// </summary>
        public const string GameModeKey = "GameMode";

        public TMP_InputField roomNameInput;

        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            Network.NetworkListener.onJoinedRoom -= NetworkListener_onJoinedRoom;
            Network.NetworkListener.onJoinedRoom += NetworkListener_onJoinedRoom;
            Network.NetworkListener.onCreateRoomFailed -= NetworkListener_onCreateRoomFailed;
            Network.NetworkListener.onCreateRoomFailed += NetworkListener_onCreateRoomFailed;
            roomNameInput.text = DataManager.UserName;
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            RemoveListeners();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        /// <summary>
        /// Opens a room of the selected mode, named after the input; an empty name asks for one.
        /// </summary>
        public void OnCreateButton()
        {
            string roomName = roomNameInput.text.Trim();
            if (string.IsNullOrEmpty(roomName))
            {
                GlobalUIManager.GetView<MessageView>().Show("ENTER ROOM NAME", "CREATE ROOM");
                return;
            }
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                { GameModeKey, (int)DataManager.selectedGameMode }
            };
            Network.NetworkManager.Instance.CreateRoom(roomName, DataManager.GetMultiplayerMaxRoomPlayer(), properties);
        }

        public void OnBackButton()
        {
            Hide();
            GarageUIManager.ShowView<GameListView>();
        }

        private void RemoveListeners()
        {
            Network.NetworkListener.onJoinedRoom -= NetworkListener_onJoinedRoom;
            Network.NetworkListener.onCreateRoomFailed -= NetworkListener_onCreateRoomFailed;
        }

        private void NetworkListener_onJoinedRoom()
        {
            Hide();
            GarageUIManager.ShowView<GameStatView>();
        }

        private void NetworkListener_onCreateRoomFailed()
        {
            GlobalUIManager.GetView<MessageView>().Show("CREATE ROOM FAILED", "CREATE ROOM");
        }
    }
}
