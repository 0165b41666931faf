/*
 * Spawns the local player at a random spot when the scene starts and handles network spawn and
 * disconnect events. With manual instantiation enabled in the PUN settings, SpawnPlayer asks
 * NetworkManager to spawn the first prefab entry, and the object is created in
 * NetworkListener_onSpawnPlayer, which finds the prefab by numeric id, assigns the received view
 * id and gives the camera the player whose view is owned locally. Otherwise
 * PhotonNetwork.Instantiate creates the player and the camera is set at once. On disconnect,
 * objects listed for that player are destroyed when automatic cleanup is off.
 */
using UnityEngine;
using Opsive.ThirdPersonController;
using com.FenteRel.Network;
using System.Collections.Generic;

namespace FenteRel.CharacterController {
    public class GameManager : MonoBehaviour {
        /// <summary>
        /// Set in Awake, so the last GameManager to wake is the one other code reaches.
        /// </summary>
        public static GameManager Instance;
        public SpawnPrefab[] playerPrefabs;
        public GameType gameType;

        GameObject m_player;

        private PUNSettings m_settings;

        /// <summary>
        /// Views per player, read on disconnect to destroy their objects; a player missing from it
        /// is skipped.
        /// </summary>
        Dictionary<PhotonPlayer, List<PhotonView>> m_connectedPlayers = new Dictionary<PhotonPlayer, List<PhotonView>>();

        private void Awake() {
            Instance = this;
        }

        void Start() {
            m_settings = NetworkManager.Instance.settings as PUNSettings;
            SpawnPlayer();
        }

        void OnEnable() {
            NetworkListener.onSpawnPlayer += NetworkListener_onSpawnPlayer;
            NetworkListener.onPlayerDisconnectedFromRoom += NetworkListener_OnPlayerDisconnectedFromRoom;
        }

        void OnDisable() {
            NetworkListener.onSpawnPlayer -= NetworkListener_onSpawnPlayer;
            NetworkListener.onPlayerDisconnectedFromRoom -= NetworkListener_OnPlayerDisconnectedFromRoom;
        }

        void SpawnPlayer() {
            // Random X and Z within -10 to 10 and a fixed height of 1.
            Vector3 position = new Vector3(Random.Range(-10.0f, 10.0f), 1, Random.Range(-10.0f, 10.0f));
            if(m_settings.useManualInstantiation)
                NetworkManager.Instance.SpawnPlayer(playerPrefabs[0].id, position, Quaternion.identity);
            else {
                // PUN loads the prefab named "Network Player" from a Resources folder and creates
                // it in interest group 0.
                m_player = PhotonNetwork.Instantiate("Network Player", position, Quaternion.identity,0);
                SetCamera();
            }
        }

        GameObject GetPrefab(int id) {
            for (int i = 0; i < playerPrefabs.Length; i++) {
                // Ids are stored as strings and parsed on every lookup; a non-numeric id makes
                // int.Parse throw FormatException.
                if (int.Parse(playerPrefabs[i].id) == id)
                    return playerPrefabs[i].prefab;
            }
            // Null makes the spawn handler log an error instead of instantiating.
            return null;
        }

        void SetCamera() {
            Camera cam = Opsive.ThirdPersonController.Utility.FindCamera(this.gameObject);
            cam.GetComponent<CameraController>().Character = m_player;
        }

        void NetworkListener_onSpawnPlayer(string prefabId, Vector3 position, Quaternion rotation, int spawnId) {
            GameObject player = GetPrefab(int.Parse(prefabId));
            if (player != null) {
                m_player = Instantiate(player, position, rotation);
                PhotonView pv = m_player.GetComponent<PhotonView>();
                // Giving the local copy the view id sent with the spawn event ties it to the same
                // networked object on other clients.
                pv.viewID = spawnId;
                // Only the locally owned copy takes the camera, so spawns of remote players leave
                // it untouched.
                if (pv.isMine)
                    SetCamera();
            }
            else {
                NetworkDebug.LogError("Please add prefab in list : " + gameObject.name);
            }
        }

        void NetworkListener_OnPlayerDisconnectedFromRoom(com.FenteRel.Network.NetworkPlayer player) {
            PhotonPlayer pp = player.Self as PhotonPlayer;
            // When this setting is on, the handler destroys nothing.
            if (!m_settings.autoCleanUpPlayerObjects) {
                if (m_connectedPlayers.ContainsKey(pp)) {
                    for (int i=0; i<m_connectedPlayers[pp].Count;i++) {
                        // Manually spawned objects were created with a plain Instantiate, so they
                        // are removed with Object.Destroy; PUN-instantiated ones go through
                        // PhotonNetwork.Destroy.
                        if(m_settings.useManualInstantiation)
                            Object.Destroy(m_connectedPlayers[pp][i].gameObject);
                        else
                            PhotonNetwork.Destroy(m_connectedPlayers[pp][i].gameObject);
                    }

                }
                
            }

            
        }


    }
}
