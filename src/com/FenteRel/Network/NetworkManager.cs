using System.Collections.Generic;
using FenteRel.CSD;
using UnityEngine;

namespace com.FenteRel.Network
{
	/// <summary>
	/// The game's entry point to the network: holds the backend NetworkFectory builds for the
	/// chosen source and hands each call on to it. Made once by NetworkInitializer and kept across
	/// scene loads.
	/// </summary>
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager Instance;
		public NetworkSettings settings;
		private INetwork m_network;

		public NetworkPlayer Player {
			get {
				return m_network.Player;
			}
		}

		private void Awake ()
		{
			Instance = this;
			DontDestroyOnLoad (gameObject);
		}

		private void Update ()
		{
			if (m_network != null) {
				m_network.UpdateNetwork ();
			}
		}

		public void Init (NetworkSource source, NetworkSettings networkSettings)
		{
			settings = networkSettings;
			m_network = NetworkFectory.GetObject (source, gameObject);
			NetworkFectory.SetListener (source, gameObject);
			m_network.Init (settings);
		}

		public void Connect (string userId)
		{
			m_network.Connect (userId);
		}

		public bool IsConnectedToPhoton ()
		{
			return PhotonNetwork.connected;
		}

		public NetworkPlayer[] GetPlayerList ()
		{
			return m_network.GetPlayerList ();
		}

		/// <summary>
		/// Free roam starts with the master alone; the races need an opponent in the room.
		/// </summary>
		public bool AbleToStartGame (GameMode gameMode)
		{
			int playerCount = m_network.GetPlayerList ().Length;
			switch (gameMode) {
			case GameMode.FreeRoam:
				return playerCount >= 1;
			default:
				return playerCount >= 2;
			}
		}

		public void StartGame ()
		{
			m_network.StartGame ();
		}

		public void CreateRoom (string roomName, int maxUser, Dictionary<string, object> roomProperty)
		{
			m_network.CreateRoom (roomName, maxUser, roomProperty);
		}

		public void JoinRoom (string roomName)
		{
			m_network.JoinRoom (roomName);
		}

		public void LeaveRoom ()
		{
			NetworkRoom room = m_network.CurrentRoom;
			m_network.LeaveRoom (room != null ? room.Name : null);
		}

		public void SpawnPlayer (string prefabId, Vector3 position, Quaternion rotation)
		{
			m_network.Spawn (prefabId, position, rotation);
		}
	}
}
