/*
 * Keeps floating name labels for connected players. AddPlayer stores each player's car by ID and
 * creates a label under the first child that follows that car through mainCamera. RemovePlayer
 * drops both dictionary entries and destroys the label.
 */
using UnityEngine;
using System.Collections.Generic;
using FenteRel.CSD.Utility;
using TMPro;

namespace FenteRel.CSD
{
    public class OnlinePlayerNamesManager : Manager
    {
        public GameObject playerNameObject;
        public Camera mainCamera;

        public Dictionary<int, GameObject> connectedPlayers = new Dictionary<int, GameObject>();
        public Dictionary<int, GameObject> connectedPlayersNames = new Dictionary<int, GameObject>();

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            connectedPlayers.Clear();
            connectedPlayersNames.Clear();
        }

        /// <summary>
        /// The RTL fix is applied first, then any name over 15 characters is cut to 15 characters
        /// plus "...". For example, a 20-character name becomes 18 characters.
        /// </summary>
        public string GetTruncatedName (string name)
        {
            name = I2.Loc.LocalizationManager.ApplyRTLfix(name, 0, true);
            if (name.Length > 15)
            {
                name = name.Substring(0, 15) + "...";
            }
            return name;
        }

        public void AddPlayer (int playerID, string playerName, GameObject linkedCar)
        {
            // Assigning through the indexer means a repeated ID replaces its stored entries
            // instead of throwing.
            connectedPlayers[playerID] = linkedCar;

            GameObject go = Instantiate(playerNameObject);

            go.transform.SetParent(transform.GetChild(0));

            // By default SetParent keeps world scale, so the local scale is reset to one after
            // parenting.
            go.transform.localScale = Vector3.one;

            go.GetComponent<PlayerTargetFollow>().SetTargets(linkedCar.transform, mainCamera);

            go.GetComponent<TMP_Text>().text = GetTruncatedName(playerName);

            go.SetActive(true);

            connectedPlayersNames[playerID] = go;
        }

        public void RemovePlayer (int playerID)
        {
            if (connectedPlayers.ContainsKey(playerID))
            {
                connectedPlayers.Remove(playerID);
            }

            if (connectedPlayersNames.ContainsKey(playerID))
            {
                Destroy(connectedPlayersNames[playerID]);
                connectedPlayersNames.Remove(playerID);
            }
        }
    }
}
