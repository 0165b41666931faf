/*
 * Receives Photon PUN callbacks as a PunBehaviour and turns each one into a NetworkListener event,
 * wrapping Photon rooms and players in NetworkRoom and NetworkPlayer so subscribers need no Photon
 * types. It also holds the PunRPC targets that PUNController calls through the PhotonView they
 * share.
 */
using UnityEngine;
namespace com.FenteRel.Network
{
	public class PUNListener : Photon.PunBehaviour
	{
		/// <summary>
		/// Replaced with a new array on each room list update; earlier arrays already handed to
		/// subscribers are not changed.
		/// </summary>
		NetworkRoom[] rooms;

		void Start ()
		{
		}

		void Update ()
		{

		}

		/// <summary>
		/// Connection success is raised here, once the master server is reached, and not from
		/// OnConnectedToPhoton, where lobby and room calls are not yet possible.
		/// </summary>
		public override void OnConnectedToMaster ()
		{
			Debug.Log ("Connected To MaSTER");
			NetworkListener.RaiseOnConnectionSuccess ();
		}

		/// <summary>
		/// Left empty so that success is reported only from OnConnectedToMaster.
		/// </summary>
		public override void OnConnectedToPhoton ()
		{
		}

		public override void OnPhotonRandomJoinFailed (object[] codeAndMsg)
		{
			NetworkListener.RaiseOnRandomRoomJoinFailed (codeAndMsg);
		}

		/// <summary>
		/// The cause reaches subscribers as the name of its enum value.
		/// </summary>
		public override void OnFailedToConnectToPhoton (DisconnectCause cause)
		{
			NetworkListener.RaiseOnConnectionFail (cause.ToString ());
		}

		public override void OnJoinedLobby ()
		{
			NetworkListener.RaiseOnJoinLobby ();
		}

		public override void OnLeftLobby ()
		{
			NetworkListener.RaiseOnLeftLobby ();
		}

		public override void OnReceivedRoomListUpdate ()
		{
			RoomInfo[] photonRooms = PhotonNetwork.GetRoomList ();
			rooms = new NetworkRoom[photonRooms.Length];
			for (int i = 0; i < photonRooms.Length; i++) {
				rooms [i] = new NetworkRoom ();
				rooms [i].SetFromPUNRoom (photonRooms [i]);
			}
			NetworkListener.RaiseOnReceiveRoomUpdate (rooms);
		}

		public override void OnCreatedRoom ()
		{
			NetworkListener.RaiseOnCreatedRoom ();
		}

		public override void OnJoinedRoom ()
		{
			NetworkListener.RaiseOnJoinedRoom ();
		}

		/// <summary>
		/// Photon's code and message are dropped; subscribers only learn that creation failed.
		/// </summary>
		public override void OnPhotonCreateRoomFailed (object[] codeAndMsg)
		{
			NetworkListener.RaiseOnCreateRoomFailed ();

		}

		public override void OnPhotonJoinRoomFailed (object[] codeAndMsg)
		{
			NetworkListener.RaiseOnJoinRoomFail ();

		}

		public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer)
		{
			NetworkPlayer player = new NetworkPlayer ();
			player.SetFromPUNPlayer (newPlayer);
			NetworkListener.RaiseOnPlayerConnectedToRoom (player);
		}

		/// <summary>
		/// A new wrapper is made for each event; GameManager reads its Self back as a PhotonPlayer
		/// to find the views recorded for that player.
		/// </summary>
		public override void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer)
		{
			NetworkPlayer player = new NetworkPlayer ();
			player.SetFromPUNPlayer (otherPlayer);
			NetworkListener.RaiseOnPlayerDisconnectedToRoom (player);
		}

		public override void OnDisconnectedFromPhoton ()
		{
			NetworkListener.RaiseOnDissconnectFromNetwork ();
			Debug.Log ("Photon Disconnected");
		}

		#region RPC Functions
		/// <summary>
		/// Raises the same event as a local StartGame, so the receiving client also runs
		/// PUNController's start handling.
		/// </summary>
		[PunRPC]
		public void StartNewGame ()
		{
			NetworkDebug.Log ("RPC : Start New Game");
			NetworkListener.RaiseOnStartGame ();
		}

		/// <summary>
		/// Photon finds RPC methods by name, so a private method works; the parameters must match
		/// the order PUNController.Spawn sends them in.
		/// </summary>
		[PunRPC]
		private void SpawnOnNetwork (string prefabId, Vector3 position, Quaternion rotation, int spawnId)
		{
			NetworkListener.RaiseOnSpawnPlayer (prefabId, position, rotation, spawnId);
		}
		#endregion
	}
}
