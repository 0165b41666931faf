using UnityEngine;

namespace com.FenteRel.Network
{
	/// <summary>
	/// A prefab the game managers can spawn; id is the integer string sent with the spawn RPC.
	/// </summary>
	[System.Serializable]
	public class SpawnPrefab
	{
		public string id;
		public GameObject prefab;
	}
}
