/*
 * Maps a NetworkSource to a network backend. Only PUN gets a working controller, added as a
 * component to the given GameObject, and only PUN gets a PUNListener and PhotonView from
 * SetListener; every other source gets a NullNetworkController that does nothing.
 */
using UnityEngine;


namespace com.FenteRel.Network
{
	public class NetworkFectory
	{
		public static INetwork GetObject (NetworkSource source, GameObject gameObject)
		{
			switch (source) {
			case NetworkSource.UNet:
				return new NullNetworkController ();
			case NetworkSource.PUN:
				return gameObject.AddComponent<PUNController> ();
			case NetworkSource.SFS2X:
				return new NullNetworkController ();
			default:
				return new NullNetworkController ();
			}
		}

		public static void SetListener (NetworkSource source, GameObject gameObject)
		{
			switch (source) {
			case NetworkSource.UNet:
				break;
			case NetworkSource.PUN:
				// PUNController looks up this PhotonView and PUNListener on its own GameObject in
				// Start, so both must be added to the same object as the controller.
				gameObject.AddComponent<PUNListener> ();
				gameObject.AddComponent<PhotonView> ();
				break;
			case NetworkSource.SFS2X:
				break;
			}
		}
	}
}
