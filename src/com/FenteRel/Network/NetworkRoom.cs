using System.Collections.Generic;

namespace com.FenteRel.Network
{
	/// <summary>
	/// Backend-neutral view of one room: its name and a copy of its custom properties.
	/// </summary>
	public class NetworkRoom
	{
		public string Name { get; private set; }

		public Dictionary<string, object> CustomProperty { get; private set; }

		/// <summary>
		/// A null room (one just left) clears the name and properties.
		/// </summary>
		public void SetFromPUNRoom (RoomInfo room)
		{
			if (room == null) {
				Name = null;
				CustomProperty = null;
				return;
			}

			Name = room.Name;
			CustomProperty = new Dictionary<string, object> ();
			foreach (var prop in room.CustomProperties) {
				CustomProperty [prop.Key.ToString ()] = prop.Value;
			}
		}
	}
}
