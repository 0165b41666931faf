/*
 * Shows one room of the lobby list as a pooled row that re-reads its room by index from the list
 * view on every frame, and goes back to the pool once the list no longer reaches that index.
 * Selection runs through a static event shared by every row. The clicked row raises its index, and
 * each enabled row highlights itself only if the index matches. The matching row also asks the
 * list view to show that room's players. Joining goes through the network manager by room name,
 * with a different loading screen depending on whether the room's game is already running.
 */
using PixelCrushers.DialogueSystem.ArticyDraftIntegration;
using PixelCrushers.DialogueSystem.Demo;
using Sirenix.OdinInspector;
using System;
using System.Linq;
using FenteRel.CSD.Data;
using FenteRel.CSD.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    using Network = com.FenteRel.Network;
    public class GameElementView : View
    {
        public delegate void OnRoomItemSelected(int roomID);
        /// <summary>
        /// Static, so one invocation list spans all rows; each row adds its handler in OnEnable and
        /// removes it in OnDisable, so disabled pooled rows stop reacting.
        /// </summary>
        public static event OnRoomItemSelected onRoomItemSelected;

        public TMPro.TMP_Text gameNameText;

        public Button selectedButton;

        public GameObject selectedRect;

        public I2.Loc.Localize roomStateText;
        internal Network.NetworkRoom networkRoom;

        public GameListView gameListView;

        public TMPro.TMP_Text gamePlayerCountText;

        public TMPro.TMP_Text serialNoText;

        int roomIndex;

        void RaiseOnRoomItemSelected(int roomID) {
            if (onRoomItemSelected != null) {
                onRoomItemSelected(roomID);
            }
        }

        private void OnEnable()
        {
            gameListView = GarageUIManager.GetView<GameListView>();
            onRoomItemSelected += GameElementView_OnRoomItemSelected;

            // Pooled rows come back unselected whatever state they were returned in.
            selectedRect.SetActive(false);
        }

        private void OnDisable() {
            onRoomItemSelected -= GameElementView_OnRoomItemSelected;
        }

        private void Update() {
            // Example: with 3 rooms listed, a row holding index 3 needs a count of 4, so it goes
            // back to the pool.
            if (gameListView.CurrentRooms.Count < roomIndex+1) {
                ResourceManager.Instance.ReturnObjectToPool(gameObject);
            }
            else {
                SetNetworkRoom(roomIndex);
            }
        }

        private void GameElementView_OnRoomItemSelected(int roomID) {
            if (roomIndex == roomID) {
                selectedRect.SetActive(true);
                gameListView.SetPlayerListFromRoomInfo(gameListView.CurrentRooms[roomIndex]);
            }else
                selectedRect.SetActive(false);
        }

        public void SetNetworkRoom(int index) {
            // An index past the end leaves the row's earlier room and texts untouched.
            if (index < gameListView.CurrentRooms.Count) {
                roomIndex = index;
                var room = gameListView.CurrentRooms[index];
                networkRoom = new Network.NetworkRoom();
                networkRoom.SetFromPUNRoom(room);

                gameObject.SetActive(true);

                // Clamped so a room reporting 5 players with a maximum of 4 shows 4/4.
                gamePlayerCountText.text = $"{ Mathf.Clamp(room.PlayerCount, 0, room.MaxPlayers)}/{ room.MaxPlayers}";

                serialNoText.text = (roomIndex + 1).ToString();
                gameNameText.text = I2.Loc.LocalizationManager.ApplyRTLfix(room.Name);

                // Checked against the unclamped count, so any room at or above its maximum gets a
                // disabled button.
                if (room.PlayerCount >= room.MaxPlayers)
                {
                    selectedButton.interactable = false;
                    roomStateText.SetTerm("FULL");
                }
                else
                {
                    selectedButton.interactable = true;
                    roomStateText.SetTerm("JOIN");
                }
            }
        }

        public void Dispose() {
            gameObject.SetActive(false);
        }

        public void OnJoin() {
            // The running state comes from the room's custom property, which must hold a bool for
            // the cast to succeed; a missing key or property set counts as not running.
            if (networkRoom.CustomProperty != null && networkRoom.CustomProperty.ContainsKey("IsGameRunning") && (bool)networkRoom.CustomProperty["IsGameRunning"])
            {
                GlobalUIManager.StartSceneLoader();
                Network.NetworkManager.Instance.JoinRoom(networkRoom.Name);

            }
            else
            {
                GlobalUIManager.GetView<LoadingPopupView>().Show("JOINING TO ROOM");
                Network.NetworkManager.Instance.JoinRoom(networkRoom.Name);
            }

        }

        public void OnSelectItem() {
            RaiseOnRoomItemSelected(roomIndex);
        }
    }
}
