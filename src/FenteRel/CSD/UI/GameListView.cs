/*
 * Lists the Photon rooms that match the selected game mode and the search text, along with totals
 * of rooms and players. Show subscribes to the static NetworkListener events and rebuilds the
 * list; Hide and OnDestroy unsubscribe. RefreshRooms filters PhotonNetwork.GetRoomList into
 * CurrentRooms, and its setter resizes the LoopScrollRect before the cells are redrawn. A room
 * update event repeats that rebuild. A successful join moves on to GameStatView; a failed join
 * shows a message and leaves the list open.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    using Network = com.FenteRel.Network;

    /// <summary>
    /// Room list of the selected game mode. The rows (GameElementView) read CurrentRooms by index;
    /// the search text keeps only rooms whose name contains it. Joining a room goes to its lobby
    /// (GameStatView).
    /// </summary>
    public class GameListView : View
    {
        public LoopScrollRect loopScrollRect;
        public TMP_InputField searchInputField;
        public TMP_Text totalRoomText;
        public TMP_Text totalPlayerText;
        public TMP_Text gameModeText;
        public Image gameModeRendererImage;
        public TMP_Text selectedRoomNameText;
        public TMP_Text selectedRoomPlayersText;

        public string searchText = string.Empty;

        /// <summary>
        /// Starts empty, so the rows have nothing to read before the first refresh. RefreshRooms
        /// always replaces it with a new list.
        /// </summary>
        private List<RoomInfo> m_CurrentRooms = new List<RoomInfo>();

        /// <summary>
        /// Setting the list also sets the scroll view's row count.
        /// </summary>
        internal List<RoomInfo> CurrentRooms
        {
            get { return m_CurrentRooms; }
            set
            {
                m_CurrentRooms = value;
                // The row count has to be set here, before RefreshCells, so the scroll view never
                // asks for an index past the end of the list.
                loopScrollRect.totalCount = m_CurrentRooms.Count;
            }
        }

        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            // Removing the handlers before adding them means a second Show without a Hide still
            // leaves exactly one subscription, because removing a handler that is not attached
            // does nothing.
            SetListeners(false);
            SetListeners(true);
            SetSelectedGameModeData();
            // No room is selected when the view opens, so the name and head count start blank.
            selectedRoomNameText.text = string.Empty;
            selectedRoomPlayersText.text = string.Empty;
            RefreshRooms();
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            // The NetworkListener events are static. Without this, a hidden view would keep
            // refreshing and would react to joins made from other screens.
            SetListeners(false);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            SetListeners(false);
        }

        public void OnSearchValueChanged()
        {
            searchText = searchInputField.text;
            RefreshRooms();
        }

        /// <summary>
        /// Before joining, the lobby knows only a room's name and head count, so the selected room
        /// shows those.
        /// </summary>
        public void SetPlayerListFromRoomInfo(RoomInfo room)
        {
            // ApplyRTLfix prepares the name for right-to-left languages.
            selectedRoomNameText.text = LocalizationManager.ApplyRTLfix(room.Name);
            selectedRoomPlayersText.text = room.PlayerCount + "/" + room.MaxPlayers;
        }

        public void OnCreateNewEventButton()
        {
            Hide();
            GarageUIManager.ShowView<CreateGameView>();
        }

        public void OnBackButton()
        {
            Hide();
            GarageUIManager.ShowView<GameModeSelectionView>();
        }

        /// <summary>
        /// Rooms of the selected mode whose name contains the search text, ignoring case.
        /// </summary>
        private void RefreshRooms()
        {
            List<RoomInfo> rooms = new List<RoomInfo>();
            int players = 0;
            // The search is trimmed and lower-cased. An empty search matches every room of the
            // mode, because Contains("") is true; for example "  Dune " becomes "dune" and matches
            // "Big DUNES".
            string search = searchText.Trim().ToLowerInvariant();
            foreach (RoomInfo room in PhotonNetwork.GetRoomList())
            {
                object mode = room.CustomProperties[CreateGameView.GameModeKey];
                // The mode property must be a boxed int equal to the selected mode, because Equals
                // on a boxed value does not match another numeric type. Rooms with no mode value
                // are skipped.
                if (mode == null || !mode.Equals((int)DataManager.selectedGameMode) || !room.Name.ToLowerInvariant().Contains(search))
                {
                    continue;
                }
                rooms.Add(room);
                // The player total counts only the rooms that passed the filter.
                players += room.PlayerCount;
            }
            CurrentRooms = rooms;
            loopScrollRect.RefreshCells();
            totalRoomText.text = rooms.Count.ToString();
            totalPlayerText.text = players.ToString();
        }

        private void SetSelectedGameModeData()
        {
            SetTerm(gameModeText, DataManager.GetMultiplayerGameModeName().ToUpper());
            // Any other mode leaves the previous sprite in place.
            switch (DataManager.selectedGameMode)
            {
                case GameMode.FreeRoam:
                    gameModeRendererImage.sprite = GarageUIManager.freeRoamRenderer;
                    break;
                case GameMode.DragRace:
                    gameModeRendererImage.sprite = GarageUIManager.dragRaceRenderer;
                    break;
                case GameMode.ClimbingChallenge:
                    gameModeRendererImage.sprite = GarageUIManager.climbingChallengeRenderer;
                    break;
            }
        }

        private void SetListeners(bool listen)
        {
            if (listen)
            {
                Network.NetworkListener.onReceiveRoomUpdate += NetworkListener_onReceiveRoomUpdate;
                Network.NetworkListener.onJoinedRoom += NetworkListener_onJoinedRoom;
                Network.NetworkListener.onJoinRoomFail += NetworkListener_onJoinRoomFail;
            }
            else
            {
                Network.NetworkListener.onReceiveRoomUpdate -= NetworkListener_onReceiveRoomUpdate;
                Network.NetworkListener.onJoinedRoom -= NetworkListener_onJoinedRoom;
                Network.NetworkListener.onJoinRoomFail -= NetworkListener_onJoinRoomFail;
            }
        }

        private void NetworkListener_onReceiveRoomUpdate(Network.NetworkRoom[] rooms)
        {
            RefreshRooms();
        }

        private void NetworkListener_onJoinedRoom()
        {
            Hide();
            GarageUIManager.ShowView<GameStatView>();
        }

        private void NetworkListener_onJoinRoomFail()
        {
            // The view stays open after a failed join, so the player can pick another room.
            GlobalUIManager.GetView<MessageView>().Show("JOIN ROOM FAILED", "JOIN ROOM");
        }
    }
}
