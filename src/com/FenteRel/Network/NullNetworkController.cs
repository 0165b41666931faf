/*
 * A do-nothing INetwork for sources without an implementation: every action is ignored, Player and
 * CurrentRoom are null, and list queries return empty arrays rather than null, so callers can loop
 * over them without a null check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.FenteRel.Network
{
	public class NullNetworkController : INetwork
	{
		public NullNetworkController ()
		{
		}

		/// <summary>
		/// Callers that read Player or CurrentRoom through INetwork must handle null when this
		/// controller is in use.
		/// </summary>
		public NetworkPlayer Player {
			get {
				return null;
			}
		}

		public NetworkRoom CurrentRoom {
			get {
				return null;
			}
		}

		public void Init (NetworkSettings settings)
		{
			
		}

		public void Connect (string userId)
		{
			
		}

		public void JoinLobby ()
		{
			
		}

		public NetworkRoom[] GetRoomList ()
		{
			// A new empty array is returned on each call.
			return new NetworkRoom[0];
		}

		public NetworkPlayer[] GetPlayerList ()
		{
			return new NetworkPlayer[0];
		}

		public void CreateRoom (string roomName, int maxUser, Dictionary<string, object> roomProperty)
		{
			
		}

		public void JoinRoom (string roomName)
		{
			
		}

		public void LeaveRoom (string roomName)
		{
			
		}

		public void StartGame ()
		{
			
		}

		public void Disconnect ()
		{
			
		}

		public void UpdateNetwork ()
		{
			
		}

		public void Spawn (string id, Vector3 position, Quaternion rotation)
		{
			
		}
	}
}
