using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace FenteRel.CSD.UI
{
    using Network = com.FenteRel.Network;

    /// <summary>
    /// Quick match: joins a random open room of the selected mode, or opens one and waits for an
    /// opponent. Each player's car travels in its player property CarIdKey. When the room is full,
    /// the master starts the race after startDelay; a master left alone for aiRaceWaitTime starts
    /// it against the AI when the game allows AI races.
    /// </summary>
    public class AutoJoinRoomView : View
    {
        public const string CarIdKey = "CarID";

        /// <summary>
        /// Car pictures the opponent's slot cycles through while searching.
        /// </summary>
        public List<Sprite> carRenderers;
        public AutoJoinPlayerItem playerItem;
        public AutoJoinPlayerItem opponentItem;
        public float startDelay = 3f;
        public float aiRaceWaitTime = 20f;

        public override void Show(bool isOptionalTween = false)
        {
            base.Show(isOptionalTween);
            SetListeners(false);
            if (!Network.NetworkManager.Instance.IsConnectedToPhoton())
            {
                GlobalUIManager.GetView<MessageView>().Show("NOT CONNECTED", "QUICK MATCH", onOk: OnBackButton);
                return;
            }
            SetListeners(true);

            int carId = DataManager.SelectedCarID;
            PhotonNetwork.player.SetCustomProperties(new Hashtable { { CarIdKey, carId } });
            playerItem.SetPlayer(PhotonNetwork.player, carId);
            opponentItem.StartRenderAnimation();
            PhotonNetwork.JoinRandomRoom(new Hashtable { { CreateGameView.GameModeKey, (int)DataManager.selectedGameMode } }, (byte)DataManager.GetMultiplayerMaxRoomPlayer());
        }

        public override void Hide(bool isOptionalTween = false)
        {
            base.Hide(isOptionalTween);
            SetListeners(false);
            StopCoroutine("WaitForOpponent");
            StopCoroutine("StartRace");
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            SetListeners(false);
        }

        public void OnBackButton()
        {
            if (PhotonNetwork.room != null)
            {
                Network.NetworkManager.Instance.LeaveRoom();
            }
            Hide();
            GarageUIManager.ShowView<GameModeSelectionView>();
        }

        private void SetListeners(bool listen)
        {
            if (listen)
            {
                Network.NetworkListener.onRandomRoomJoinFailed += NetworkListener_onRandomRoomJoinFailed;
                Network.NetworkListener.onCreateRoomFailed += NetworkListener_onCreateRoomFailed;
                Network.NetworkListener.onJoinedRoom += NetworkListener_onJoinedRoom;
                Network.NetworkListener.onPlayerConnectedToRoom += NetworkListener_onPlayerConnectedToRoom;
                Network.NetworkListener.onPlayerDisconnectedFromRoom += NetworkListener_onPlayerDisconnectedFromRoom;
                Network.NetworkListener.onDisconnectFromNetwork += NetworkListener_onDisconnectFromNetwork;
            }
            else
            {
                Network.NetworkListener.onRandomRoomJoinFailed -= NetworkListener_onRandomRoomJoinFailed;
                Network.NetworkListener.onCreateRoomFailed -= NetworkListener_onCreateRoomFailed;
                Network.NetworkListener.onJoinedRoom -= NetworkListener_onJoinedRoom;
                Network.NetworkListener.onPlayerConnectedToRoom -= NetworkListener_onPlayerConnectedToRoom;
                Network.NetworkListener.onPlayerDisconnectedFromRoom -= NetworkListener_onPlayerDisconnectedFromRoom;
                Network.NetworkListener.onDisconnectFromNetwork -= NetworkListener_onDisconnectFromNetwork;
            }
        }

        /// <summary>
        /// The opponent is the first player in the room other than the local one; a player who
        /// gave no car shows the local car.
        /// </summary>
        private void ShowOpponent()
        {
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                if (player != PhotonNetwork.player)
                {
                    int carId = (player.CustomProperties[CarIdKey] as int?) ?? DataManager.SelectedCarID;
                    opponentItem.SetOpponentData(player.NickName, carId);
                    return;
                }
            }
        }

        private void NetworkListener_onRandomRoomJoinFailed(object[] codeAndMsg)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>
            {
                { CreateGameView.GameModeKey, (int)DataManager.selectedGameMode }
            };
            // A room name must be unique, so the player's name gets a random number.
            string roomName = PhotonNetwork.player.NickName + " " + Random.Range(1000, 10000);
            Network.NetworkManager.Instance.CreateRoom(roomName, DataManager.GetMultiplayerMaxRoomPlayer(), properties);
        }

        private void NetworkListener_onCreateRoomFailed()
        {
            GlobalUIManager.GetView<MessageView>().Show("CREATE ROOM FAILED", "QUICK MATCH", onOk: OnBackButton);
        }

        private void NetworkListener_onJoinedRoom()
        {
            if (PhotonNetwork.room.PlayerCount >= PhotonNetwork.room.MaxPlayers)
            {
                ShowOpponent();
            }
            else if (PhotonNetwork.isMasterClient)
            {
                StartCoroutine("WaitForOpponent");
            }
        }

        private void NetworkListener_onPlayerConnectedToRoom(Network.NetworkPlayer player)
        {
            ShowOpponent();
            if (PhotonNetwork.isMasterClient && PhotonNetwork.room.PlayerCount >= PhotonNetwork.room.MaxPlayers)
            {
                StopCoroutine("WaitForOpponent");
                StartCoroutine("StartRace");
            }
        }

        /// <summary>
        /// An opponent who leaves before the start sends the search back to waiting.
        /// </summary>
        private void NetworkListener_onPlayerDisconnectedFromRoom(Network.NetworkPlayer player)
        {
            StopCoroutine("StartRace");
            opponentItem.StartRenderAnimation();
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.room.IsOpen = true;
                PhotonNetwork.room.IsVisible = true;
                StopCoroutine("WaitForOpponent");
                StartCoroutine("WaitForOpponent");
            }
        }

        private void NetworkListener_onDisconnectFromNetwork()
        {
            GlobalUIManager.GetView<MessageView>().Show("DISCONNECTED", "QUICK MATCH", onOk: OnBackButton);
        }

        IEnumerator WaitForOpponent()
        {
            yield return new WaitForSeconds(aiRaceWaitTime);
            if (Manager.GameManager.isDragRaceAIEnabled)
            {
                StartCoroutine("StartRace");
            }
        }

        /// <summary>
        /// Closes the room so nobody joins a race under way, then loads the race for everyone.
        /// </summary>
        IEnumerator StartRace()
        {
            PhotonNetwork.room.IsOpen = false;
            PhotonNetwork.room.IsVisible = false;
            yield return new WaitForSeconds(startDelay);
            GlobalUIManager.StartSceneLoader();
            Network.NetworkManager.Instance.StartGame();
        }
    }
}
