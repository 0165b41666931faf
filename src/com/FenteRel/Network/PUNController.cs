/*
 * Implements INetwork over Photon PUN. Actions forward to PhotonNetwork, and their results come
 * back as Photon callbacks on PUNListener, which raises them through NetworkListener; only
 * immediate failures of room creation and joining are raised here. It needs a PhotonView and
 * PUNListener on the same GameObject, and Start gives that view id 1 so the SpawnOnNetwork and
 * StartGameRPC calls reach the matching object on every client. Starting a game marks the room as
 * running, tells other clients to show the scene loader, and loads the online scene after half a
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.FenteRel.Network
{
	public class PUNController : MonoBehaviour, INetwork
	{
		private NetworkPlayer m_player;
		private NetworkRoom m_room;
		private PhotonView m_photonView;

		/// <summary>
		/// The same NetworkPlayer instance is reused and refreshed from PhotonNetwork.player on
		/// each read, so a caller holding the returned reference sees later values too.
		/// </summary>
		public NetworkPlayer Player {
			get {
				if (m_player == null) {
					m_player = new NetworkPlayer ();
				}

				m_player.SetFromPUNPlayer (PhotonNetwork.player);
				return m_player;
			}
		}

		public NetworkRoom CurrentRoom {
			get {
				// Stays null until a room is joined; once created, the instance is kept and
				// refreshed on each read.
				if (m_room == null && PhotonNetwork.room != null) {
					m_room = new NetworkRoom ();
				}

				if (m_room != null) {
					m_room.SetFromPUNRoom (PhotonNetwork.room);
				}
				return m_room;
			}
		}

		private void Start ()
		{
			m_photonView = GetComponent<PhotonView> ();
			AssignObserver ();
		}

		private void Update ()
		{
			
		}

		private void OnEnable ()
		{
			RegisterListeners ();
		}

		private void OnDisable ()
		{
			DeRegisterListeners ();
		}

		public void Init (NetworkSettings settings)
		{
			try {
				if (settings != null) {
					// The settings are only checked for null; scene sync lets other clients follow
					// scene loads made by the master client.
					PhotonNetwork.automaticallySyncScene = true;
				}
			} catch (System.Exception) {
				NetworkDebug.LogWarning ("Please provide valid network settings i.e. PUNSettings");
			}
		}

		public void Connect (string userId)
		{
			NetworkDebug.Log ("Connect Request Accepted");
			PhotonNetwork.player.NickName = userId;
			PhotonNetwork.autoJoinLobby = true;
			// Photon keeps clients with different game version strings apart, so every build that
			// should meet must pass the same string.
			PhotonNetwork.ConnectUsingSettings ("v3.0.0");
		}

		public void JoinLobby ()
		{
			PhotonNetwork.JoinLobby ();
		}

		public void CreateRoom (string roomName, int maxUser, Dictionary<string, object> roomProperty)
		{
			RoomOptions roomOptions = new RoomOptions ();
			// The byte cast wraps values above 255; for example, 256 becomes 0.
			roomOptions.MaxPlayers = (byte)maxUser;
			ExitGames.Client.Photon.Hashtable roomPropperties = new ExitGames.Client.Photon.Hashtable ();
			List<string> propertyForLobby = new List<string> ();
			// roomProperty must not be null; every key is also listed for the lobby, so room list
			// entries carry all the properties.
			foreach (KeyValuePair<string, object> prop in roomProperty) {
				roomPropperties.Add (prop.Key, prop.Value);
				propertyForLobby.Add (prop.Key);
			}
			roomOptions.CustomRoomProperties = roomPropperties;

			roomOptions.CustomRoomPropertiesForLobby = propertyForLobby.ToArray ();
			// A false result means the request could not be sent; failures reported later by the
			// server arrive through PUNListener.OnPhotonCreateRoomFailed.
			if (!PhotonNetwork.CreateRoom (roomName, roomOptions, TypedLobby.Default)) {
				NetworkListener.RaiseOnCreateRoomFailed ();
			}
		}

		public void JoinRoom (string roomName)
		{
			if (!PhotonNetwork.JoinRoom (roomName)) {
				NetworkListener.RaiseOnJoinRoomFail ();
			}

		}

		/// <summary>
		/// roomName is not used; Photon leaves whatever room the client is in.
		/// </summary>
		public void LeaveRoom (string roomName)
		{
			PhotonNetwork.LeaveRoom ();
		}

		#region NetworkGetter
		public NetworkRoom[] GetRoomList ()
		{
			RoomInfo[] rooms = PhotonNetwork.GetRoomList ();
			NetworkRoom[] netRooms = new NetworkRoom[rooms.Length];
			for (int i = 0; i < rooms.Length; i++) {
				netRooms [i] = new NetworkRoom ();
				netRooms[i].SetFromPUNRoom (rooms [i]);
			}
			return netRooms;
		}

		public NetworkPlayer[] GetPlayerList ()
		{
			// Each Photon player is wrapped in a new NetworkPlayer, in playerList order.
			NetworkPlayer[] players = new NetworkPlayer[PhotonNetwork.playerList.Length];
			for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
				players [i] = new NetworkPlayer ();
				players[i].SetFromPUNPlayer (PhotonNetwork.playerList [i]);
			}
			return players;
		}

		#endregion

		public void StartGame ()
		{
			NetworkListener.RaiseOnStartGame ();
		}

		public void Disconnect ()
		{
			PhotonNetwork.Disconnect ();
		}

		public void UpdateNetwork ()
		{

		}

		public void Spawn (string id, Vector3 position, Quaternion rotation)
		{
			NetworkDebug.Log ("Spawn On PUN : " + id);
			// The view id is allocated locally and sent with the RPC; AllBuffered runs
			// SpawnOnNetwork on the sender, on current players and on players who join later, all
			// with the same id.
			int spawnId = PhotonNetwork.AllocateViewID ();
			m_photonView.RPC ("SpawnOnNetwork", PhotonTargets.AllBuffered, id, position, rotation, spawnId);
		}

		public void AssignObserver ()
		{
			if (m_photonView != null) {
				// A fixed id lets this view match across clients without network instantiation, so
				// no other view in the scene may use id 1.
				m_photonView.viewID = 1;
				m_photonView.ObservedComponents = new List<Component> ();
				m_photonView.ObservedComponents.Add (this);
				m_photonView.ObservedComponents.Add (GetComponent<PUNListener>());
			}
		}

		private void RegisterListeners ()
		{
			NetworkListener.onStartGame += NetworkListener_onStartGame;
		}

		private void DeRegisterListeners ()
		{
			NetworkListener.onStartGame -= NetworkListener_onStartGame;
		}

		private void NetworkListener_onStartGame ()
		{
			// Requires being in a room, since PhotonNetwork.room is dereferenced here.
			ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.CustomProperties;
			if (roomProperties.ContainsKey ("IsGameRunning")) {
				roomProperties ["IsGameRunning"] = true;
			} else {
				roomProperties.Add ("IsGameRunning", true);
			}
			PhotonNetwork.room.SetCustomProperties (roomProperties, null, false);
			// OthersBuffered skips this client, which loads the scene itself below, and is
			// replayed to players who join later.
			m_photonView.RPC ("StartGameRPC", PhotonTargets.OthersBuffered);
			// Started by name, so it can be stopped with StopCoroutine using the same string.
			StartCoroutine ("WaitAndLoadGamePlay");
		}

        IEnumerator WaitAndLoadGamePlay()
        {
            yield return new WaitForSeconds(0.5f);
            global::FenteRel.CSD.Manager.GetManager<global::FenteRel.CSD.SceneManager>().LoadOnlineScene();
        }

		[PunRPC]
		public void StartGameRPC ()
		{
			global::FenteRel.CSD.Manager.GetManager<global::FenteRel.CSD.UI.GlobalUIManager>().StartSceneLoader();
		}



	}
}
