/*
 * Runs the screen a player sees inside a room: the player roster, the start control and the
 * selected game mode. Show wires it to the network listener's disconnect, join and leave events
 * and fills it from the network manager's player list; Hide and OnDestroy remove those handlers.
 * Every roster change refetches the whole player list and rebuilds the rows rather than using the
 * player passed to the handler. Only the room's master client can start the game, which shows a
 * loading view, waits two seconds and then starts the network game.
 */
using ExitGames.Client.Photon;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections;
using System.Collections.Generic;
using FenteRel.CSD.Data;
using FenteRel.CSD.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
    using Network = com.FenteRel.Network;
    public class GameStatView : View
    {
        [TabGroup("STAT", Order = -30)]
        public GameObject playerListObject, startGameBtnObj, messageObj;

        [TabGroup("STAT")]
        public Transform content;

        /// <summary>
        /// Row pool; rows are hidden rather than destroyed, and a row's list position doubles as
        /// the serial number it shows.
        /// </summary>
        public List<PlayerView> playerElements = new List<PlayerView>();

        public CustomButton startGameButton;


        [TabGroup("GAME SELECT", Order = -40)]
        public TMPro.TMP_Text gameModeText;

        [TabGroup("GAME SELECT", Order = 40)]
        public Image gameModeRendererImage;

        Network.NetworkPlayer[] networkPlayers;

        private void OnEnableView()
        {
            Network.NetworkListener.onDisconnectFromNetwork += NetworkListener_onDisconnectFromNetwork;

            Network.NetworkListener.onPlayerConnectedToRoom += NetworkListener_onPlayerConnectedToRoom;
            Network.NetworkListener.onPlayerDisconnectedFromRoom += NetworkListener_onPlayerDisconnectedFromRoom;


            networkPlayers = Network.NetworkManager.Instance.GetPlayerList();

            UpdatePlayerList();
            SetStat();

            SetSelectedGameModeData();
        }

        private void OnDisableView()
        {
            Network.NetworkListener.onDisconnectFromNetwork -= NetworkListener_onDisconnectFromNetwork;

            Network.NetworkListener.onPlayerConnectedToRoom -= NetworkListener_onPlayerConnectedToRoom;
            Network.NetworkListener.onPlayerDisconnectedFromRoom -= NetworkListener_onPlayerDisconnectedFromRoom;

        }

        /// <summary>
        /// Removing a handler that is not subscribed leaves a C# event unchanged, so this is
        /// harmless after Hide has already run.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            OnDisableView();
        }
        public override void Show(bool isOptionalTween = false)
        {
            // Handlers are added only on the first Show; a second Show while active is logged and
            // skipped, so subscriptions are never doubled.
            if (!Active)
            {

                OnEnableView();

                base.Show(isOptionalTween);
            }
            else
            {
                Debug.LogError("Trying To Show Two Time View");
            }
        }

        public override void Hide(bool isOptionalTween = false)
        {

            OnDisableView();

            base.Hide(isOptionalTween);

        }

        void UpdatePlayerList()
        {
            // Every row is hidden first so AddPlayer claims rows in order from the start of the
            // list.
            for (int i = 0; i < playerElements.Count; i++)
            {
                playerElements[i].gameObject.SetActive(false);
            }

            AddPlayers(networkPlayers);
        }

        void AddPlayers(Network.NetworkPlayer[] players)
        {
            for (int i = 0; i < players.Length; i++)
            {
                AddPlayer(players[i]);
            }
        }

        void AddPlayer(Network.NetworkPlayer player)
        {
            // Reuses the first hidden row and creates a new one only when every row is active.
            // Example: 3 rows and 4 players fill rows 0 to 2, then instantiate row 3, shown as
            // serial 4.
            for (int i = 0; i < playerElements.Count; i++)
            {
                if (!playerElements[i].gameObject.activeSelf)
                {
                    playerElements[i].SetPlayer(i, player);
                    return;
                }
            }
            CreateElement(player);
        }

        void RemovePlayer(Network.NetworkPlayer player)
        {
            for (int i = 0; i < playerElements.Count; i++)
            {
                // Only the first row whose id matches is hidden.
                if (playerElements[i].playerId == player.Id)
                {
                    playerElements[i].gameObject.SetActive(false);
                    break;
                }
            }
        }

        void ClearRoomPlayers()
        {
            playerElements = new List<PlayerView>();
            // The count is taken up front and child 0 destroyed each pass, since DestroyImmediate
            // removes the child at once and shifts the rest down.
            var childCount = content.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                DestroyImmediate(content.transform.GetChild(0).gameObject);
            }
        }

        void CreateElement(Network.NetworkPlayer player)
        {
            var uiElement = Instantiate(playerListObject, content.transform);
            playerElements.Add(uiElement.GetComponent<PlayerView>());
            playerElements[playerElements.Count - 1].SetPlayer(playerElements.Count - 1, player);
        }

        void SetStat()
        {
            // Non-master clients see a message in place of the start button; the master's button
            // is enabled only when the network manager accepts the selected mode.
            if (Network.NetworkManager.Instance.Player.IsMaster)
            {
                startGameBtnObj.SetActive(true);
                messageObj.SetActive(false);
                if (Network.NetworkManager.Instance.AbleToStartGame(DataManager.selectedGameMode))
                {
                    startGameButton.interactable = true;
                }
                else
                {
                    startGameButton.interactable = false;
                }
            }
            else
            {
                startGameBtnObj.SetActive(false);
                messageObj.SetActive(true);
            }
        }

        void SetSelectedGameModeData()
        {
            gameModeText.GetComponent<I2.Loc.Localize>().SetTerm(DataManager.GetMultiplayerGameModeName().ToUpper());
            // Modes other than the three listed keep whatever sprite the image already had.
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
                default:
                    break;
            }
        }

        IEnumerator WaitAndLoadGame()
        {
            GlobalUIManager.ShowView<LoadingView>();
            // WaitForSeconds runs on scaled time, so a time scale of zero holds the start back.
            yield return new WaitForSeconds(2f);

            Network.NetworkManager.Instance.StartGame();
        }

        public void OnStartGame()
        {
            // Started by name, so the string must stay equal to the coroutine's method name. The
            // coroutine runs up to its wait before this call returns, so the room is closed after
            // the loading view appears and two seconds before StartGame.
            StartCoroutine("WaitAndLoadGame");

            // Free roam rooms stay listed and joinable after the start; other modes are hidden
            // from the list and closed to new players.
            if (DataManager.selectedGameMode != GameMode.FreeRoam)
            {
                PhotonNetwork.room.IsVisible = false;
                PhotonNetwork.room.IsOpen = false;
            }
        }

        public void OnLeaveRoom()
        {
            Network.NetworkManager.Instance.LeaveRoom();
            Hide();
            GarageUIManager.ShowView<GameListView>();
        }

        private void NetworkListener_onDisconnectFromNetwork()
        {
            // Losing the connection takes the same path as pressing leave, hiding this view and
            // returning to the game list.
            OnLeaveRoom();
        }

        private void NetworkListener_onPlayerConnectedToRoom(Network.NetworkPlayer player)
        {
            networkPlayers = Network.NetworkManager.Instance.GetPlayerList();

            UpdatePlayerList();
            SetStat();
        }


        private void NetworkListener_onPlayerDisconnectedFromRoom(Network.NetworkPlayer player)
        {
            networkPlayers = Network.NetworkManager.Instance.GetPlayerList();

            UpdatePlayerList();
            SetStat();
        }
    }
}
