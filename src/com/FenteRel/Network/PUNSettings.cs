/*
 * A PUN-specific NetworkSettings asset, created from the Network/PUN Settings menu, that holds two
 * flags for how players are spawned and cleaned up.
 */
using UnityEngine;

namespace com.FenteRel.Network
{
	[CreateAssetMenu (fileName = "PUNSettings", menuName = "Network/PUN Settings")]
	public class PUNSettings : NetworkSettings
	{
		[Tooltip ("Spawn players through NetworkManager.SpawnPlayer and a buffered RPC instead of PhotonNetwork.Instantiate")]
		public bool useManualInstantiation;
		[Tooltip ("Photon removes a leaving player's objects itself, so the game managers leave them alone")]
		public bool autoCleanUpPlayerObjects = true;
	}
}
