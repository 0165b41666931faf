using System.Collections.Generic;
using UnityEngine;

namespace com.FenteRel.Network
{
	/// <summary>
	/// One networking backend (PUNController, or the no-op NullNetworkController); NetworkManager
	/// hands every call on to the one NetworkFectory gives.
	/// </summary>
	public interface INetwork
	{
		NetworkPlayer Player { get; }

		NetworkRoom CurrentRoom { get; }

		void Init (NetworkSettings settings);

		void Connect (string userId);

		void JoinLobby ();

		NetworkRoom[] GetRoomList ();

		NetworkPlayer[] GetPlayerList ();

		void CreateRoom (string roomName, int maxUser, Dictionary<string, object> roomProperty);

		void JoinRoom (string roomName);

		void LeaveRoom (string roomName);

		void StartGame ();

		void Disconnect ();

		void UpdateNetwork ();

		void Spawn (string id, Vector3 position, Quaternion rotation);
	}
}
