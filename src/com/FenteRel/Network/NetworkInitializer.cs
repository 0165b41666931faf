/*
 * Creates a "Network Manager" object with a NetworkManager initialised from this component's
 * source and settings, but only when no NetworkManager is found in the scene, so a later
 * initializer skips creation.
 */
using UnityEngine;

namespace com.FenteRel.Network
{
	public class NetworkInitializer : MonoBehaviour
	{
		[Tooltip ("Settings for specific network, create from Assets/Create/Network")]
		public NetworkSettings settings;
		public NetworkSource networkSource = NetworkSource.UNet;
		public void Awake ()
		{
			if (FindObjectOfType<NetworkManager> () == null) {
				GameObject managerObject = new GameObject ("Network Manager");
				managerObject.AddComponent<NetworkManager> ().Init (networkSource, settings);
				
			}
		}
	}
}
