/*
 * A static event hub between the network backend and game code: PUNListener and PUNController call
 * the Raise methods when Photon reports something, and game code such as GameManager subscribes to
 * the static events. Every Raise method checks for subscribers first, so raising an event nobody
 * listens to does nothing. Because the events are static, subscribers must remove their handlers
 * when disabled, as GameManager and PUNController do in OnDisable, or the events keep those
 * objects referenced.
 */
using UnityEngine;
namespace com.FenteRel.Network
{
	public class NetworkListener
	{
		public delegate void OnDisconnectFromNetwork ();
		/// <summary>
		/// Raised from PUNListener.OnDisconnectedFromPhoton.
		/// </summary>
		public static event OnDisconnectFromNetwork onDisconnectFromNetwork;

		#region Functions
		public delegate void OnConnectionSuccess ();
		public static event OnConnectionSuccess onConnectionSuccess;

		/// <summary>
		/// The cause is a plain string so any backend can report it; PUN passes the name of its
		/// DisconnectCause value.
		/// </summary>
		public delegate void OnConnectionFail (string cause);
		public static event OnConnectionFail onConnectionFail;

		public delegate void OnJoinLobby ();
		public static event OnJoinLobby onJoinLobby;

		public delegate void OnLeftLobby ();
		public static event OnLeftLobby onLeftLobby;

		public delegate void OnJoinLobbyFail ();
		public static event OnJoinLobbyFail onJoinLobbyFail;

		public delegate void OnCreatedRoom ();
		public static event OnCreatedRoom onCreatedRoom;

		public delegate void OnCreateRoomFailed ();
		public static event OnCreateRoomFailed onCreateRoomFailed;

		public delegate void OnJoinedRoom ();
		public static event OnJoinedRoom onJoinedRoom;

		public delegate void OnJoinRoomFail ();
		public static event OnJoinRoomFail onJoinRoomFail;

		public delegate void OnLeftRoom ();
		public static event OnLeftRoom onLeftRoom;

		/// <summary>
		/// PUNListener builds a new array of wrapped rooms for each room list update it receives.
		/// </summary>
		public delegate void OnReceiveRoomUpdate (NetworkRoom[] rooms);
		public static event OnReceiveRoomUpdate onReceiveRoomUpdate;

		public delegate void OnPlayerConnectedToRoom (NetworkPlayer player);
		public static event OnPlayerConnectedToRoom onPlayerConnectedToRoom;

		public delegate void OnPlayerDisconnectedFromRoom (NetworkPlayer player);
		public static event OnPlayerDisconnectedFromRoom onPlayerDisconnectedFromRoom;

		public delegate void OnStartGame ();
		public static event OnStartGame onStartGame;

		/// <summary>
		/// spawnId is a PhotonView id allocated by the spawning client; GameManager sets it on the
		/// new object's view so the object has the same id on every client.
		/// </summary>
		public delegate void OnSpawnPlayer (string prefabId, Vector3 position, Quaternion rotation, int spawnId);
		public static event OnSpawnPlayer onSpawnPlayer;

		/// <summary>
		/// The code and message array arrives exactly as Photon passed it.
		/// </summary>
		public delegate void OnRandomRoomJoinFailed (object[] codeAndMsg);
		public static event OnRandomRoomJoinFailed onRandomRoomJoinFailed;
		#endregion

		public static void RaiseOnRandomRoomJoinFailed (object[] codeAndMsg)
		{
			if (onRandomRoomJoinFailed != null) {
				onRandomRoomJoinFailed.Invoke (codeAndMsg);
			}
		}

		#region Functions
		public static void RaiseOnConnectionSuccess ()
		{
			if (onConnectionSuccess != null) {
				onConnectionSuccess.Invoke ();
			}
		}

		public static void RaiseOnConnectionFail (string cause)
		{
			if (onConnectionFail != null) {
				onConnectionFail.Invoke (cause);
			}
		}

		public static void RaiseOnJoinLobby ()
		{
			if (onJoinLobby != null) {
				onJoinLobby.Invoke ();
			}
		}

		public static void RaiseOnLeftLobby ()
		{
			if (onLeftLobby != null) {
				onLeftLobby.Invoke ();
			}
		}

		public static void RaiseOnJoinLobbyFail ()
		{
			if (onJoinLobbyFail != null) {
				onJoinLobbyFail.Invoke ();
			}
		}

		public static void RaiseOnCreatedRoom ()
		{
			if (onCreatedRoom != null) {
				onCreatedRoom.Invoke ();
			}
		}

		public static void RaiseOnCreateRoomFailed ()
		{
			if (onCreateRoomFailed != null) {
				onCreateRoomFailed.Invoke ();
			}
		}

		public static void RaiseOnJoinedRoom ()
		{
			if (onJoinedRoom != null) {
				onJoinedRoom.Invoke ();
			}
		}

		public static void RaiseOnJoinRoomFail ()
		{
			if (onJoinRoomFail != null) {
				onJoinRoomFail.Invoke ();
			}
		}

		public static void RaiseOnLeftRoom ()
		{
			if (onLeftRoom != null) {
				onLeftRoom.Invoke ();
			}
		}

		public static void RaiseOnReceiveRoomUpdate (NetworkRoom[] rooms)
		{
			if (onReceiveRoomUpdate != null) {
				onReceiveRoomUpdate.Invoke (rooms);
			}
		}

		public static void RaiseOnPlayerConnectedToRoom (NetworkPlayer player)
		{
			if (onPlayerConnectedToRoom != null) {
				onPlayerConnectedToRoom.Invoke (player);
			}
		}

		/// <summary>
		/// Raises onPlayerDisconnectedFromRoom; PUNListener calls it when another player leaves the
		/// room.
		/// </summary>
		public static void RaiseOnPlayerDisconnectedToRoom (NetworkPlayer player)
		{
			if (onPlayerDisconnectedFromRoom != null) {
				onPlayerDisconnectedFromRoom.Invoke (player);
			}
		}

		/// <summary>
		/// Raised both by PUNController.StartGame and by the StartNewGame RPC; PUNController's own
		/// handler then marks the room as running and loads the game.
		/// </summary>
		public static void RaiseOnStartGame ()
		{
			if (onStartGame != null) {
				onStartGame.Invoke ();
			}
		}

		public static void RaiseOnSpawnPlayer (string prefabId, Vector3 position, Quaternion rotation, int spawnId)
		{
			if (onSpawnPlayer != null) {
				onSpawnPlayer.Invoke (prefabId, position, rotation, spawnId);
			}
		}
		#endregion

		/// <summary>
		/// Calls the delegate directly, which behaves the same as Invoke in the other Raise
		/// methods.
		/// </summary>
		public static void RaiseOnDissconnectFromNetwork ()
		{
			if (onDisconnectFromNetwork != null) {
				onDisconnectFromNetwork ();
			}
		}

	}
}
