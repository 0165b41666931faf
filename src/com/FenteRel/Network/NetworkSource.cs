namespace com.FenteRel.Network
{
	/// <summary>
	/// The backend NetworkFectory builds; only PUN has a working controller.
	/// </summary>
	public enum NetworkSource
	{
		UNet,
		PUN,
		SFS2X
	}
}
