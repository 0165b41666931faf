using UnityEngine;

namespace com.FenteRel.Network
{
	/// <summary>
	/// Base of a backend's settings asset; NetworkManager keeps it and hands it to the backend's Init.
	/// </summary>
	public abstract class NetworkSettings : ScriptableObject
	{
	}
}
