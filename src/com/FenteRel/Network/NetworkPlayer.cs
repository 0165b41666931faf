namespace com.FenteRel.Network
{
	/// <summary>
	/// Backend-neutral view of one player; Self keeps the backend's own player object.
	/// </summary>
	public class NetworkPlayer
	{
		public string Id { get; private set; }

		public string Name { get; private set; }

		public bool IsMaster { get; private set; }

		public object Self { get; private set; }

		public void SetFromPUNPlayer (PhotonPlayer player)
		{
			Id = player.ID.ToString ();
			Name = player.NickName;
			IsMaster = player.IsMasterClient;
			Self = player;
		}
	}
}
