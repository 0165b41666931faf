using UnityEngine;

namespace com.FenteRel.Network
{
	/// <summary>
	/// Unity's log with a prefix, so network messages can be told apart in the console.
	/// </summary>
	public static class NetworkDebug
	{
		private const string k_Prefix = "[Network] ";

		public static void Log (string message)
		{
			Debug.Log (k_Prefix + message);
		}

		public static void LogWarning (string message)
		{
			Debug.LogWarning (k_Prefix + message);
		}

		public static void LogError (string message)
		{
			Debug.LogError (k_Prefix + message);
		}
	}
}
