using UnityEngine;
using System.Collections.Generic;

namespace com.FenteRel.Network
{
	public class GameManager : MonoBehaviour
	{
		public static GameManager Instance;
		public GameObject m_playerPrefab;
		public SpawnPrefab[] playerPrefabs;
		private Dictionary<PhotonPlayer, List<PhotonView>> m_connectedPlayers = new Dictionary<PhotonPlayer, List<PhotonView>> ();
		private GameObject m_player;
		private PUNSettings m_settings;

		private void Awake ()
		{
			// Last instance to wake wins; no duplicate check.
			Instance = this;
		}

		void Start ()
		{
			// Null when the manager's settings are not PUNSettings, and SpawnPlayer then throws.
			m_settings = NetworkManager.Instance.settings as PUNSettings;

			SpawnPlayer ();
		}

		private void OnEnable ()
		{
			NetworkListener.onSpawnPlayer += NetworkListener_onSpawnPlayer;
			NetworkListener.onPlayerDisconnectedFromRoom += NetworkListener_OnPlayerDisconnectedFromRoom;
		}


		private void OnDisable ()
		{
			NetworkListener.onSpawnPlayer -= NetworkListener_onSpawnPlayer;
			NetworkListener.onPlayerDisconnectedFromRoom -= NetworkListener_OnPlayerDisconnectedFromRoom;
		}

		void Update ()
		{
#if UNITY_EDITOR
			if (Input.GetKeyDown (KeyCode.M)) {
				NetworkPlayer player = new NetworkPlayer ();
				player.SetFromPUNPlayer (PhotonNetwork.player);
				NetworkListener_OnPlayerDisconnectedFromRoom (player);
			}
#endif
		}

		public void AddPlayer (PhotonPlayer player, List<PhotonView> views)
		{
			if (m_connectedPlayers.ContainsKey (player)) {
				m_connectedPlayers [player].AddRange (views);
			} else {
				m_connectedPlayers.Add (player, views);
			}
		}

		private void SpawnPlayer ()
		{
			// Random spawn in a 20 by 20 square around the origin, one unit up.
			Vector3 position = new Vector3 (Random.Range (-10f, 10f), 1, Random.Range (-10f, 10f));
			if (m_settings.useManualInstantiation) {
				// Manual path always spawns the first prefab in the list.
				NetworkManager.Instance.SpawnPlayer (playerPrefabs [0].id, position, Quaternion.identity);
			} else {
				m_player = PhotonNetwork.Instantiate ("Network Player", position, Quaternion.identity, 0);
			}

		}

		private GameObject GetPrefab (int id)
		{
			for (int i = 0; i < playerPrefabs.Length; i++) {
				// Prefab ids must be integer strings; a non-numeric id throws here.
				if (int.Parse (playerPrefabs [i].id) == id) {
					return playerPrefabs [i].prefab;
				}
			}

			return null;
		}

		#region Player Spawn Listeners
		private void NetworkListener_onSpawnPlayer (string prefabId, Vector3 position, Quaternion rotation, int spawnId)
		{
			int parsedPrefabId;
			if (!int.TryParse (prefabId, out parsedPrefabId)) {
				NetworkDebug.LogError ("Invalid prefab id : " + prefabId);
				return;
			}
			// Rejects non-positive IDs and IDs already in use, so a replayed buffered spawn does
			// not create a duplicate view.
			if (spawnId <= 0 || PhotonView.Find (spawnId) != null) {
				NetworkDebug.LogError ("Invalid view id for spawn : " + spawnId);
				return;
			}
			GameObject prefab = GetPrefab (parsedPrefabId);
			if (prefab != null) {
				m_player = Instantiate (prefab, position, rotation);
				PhotonView view = m_player.GetComponent<PhotonView> ();
				view.viewID = spawnId;
				// Only the local player's object gets the camera, placed behind and above it.
				if (view.isMine) {
					Camera.main.transform.SetParent (m_player.transform);
					Camera.main.transform.localPosition = new Vector3 (0, 1, -5);
					Camera.main.transform.LookAt (m_player.transform);
				}
			} else {
				NetworkDebug.LogError ("Please add prefab in list : " + gameObject.name);
			}
		}
		#endregion

		private void NetworkListener_OnPlayerDisconnectedFromRoom (NetworkPlayer player)
		{
			PhotonPlayer photonPlayer = player.Self as PhotonPlayer;
			// Only objects recorded through AddPlayer are removed; when Photon auto-cleans,
			// nothing is done here.
			if (!m_settings.autoCleanUpPlayerObjects && m_connectedPlayers.ContainsKey (photonPlayer)) {
				for (int i = 0; i < m_connectedPlayers [photonPlayer].Count; i++) {
					if (m_settings.useManualInstantiation) {
						Destroy (m_connectedPlayers [photonPlayer] [i].gameObject);
					} else {
						PhotonNetwork.Destroy (m_connectedPlayers [photonPlayer] [i].gameObject);
					}
				}
			}
		}
	}
}
