namespace Syreza
{
	/// <summary>
	/// The device's share sheet; the stand-in device writes what was shared to the log.
	/// </summary>
	public static class NativeSharing
	{
		public static void Share(string text, string imagePath, string url, string subject)
		{
			UnityEngine.Debug.Log("[device] share \"" + text + "\"" + (imagePath != null ? " image " + imagePath : "") + (url != null ? " link " + url : "") + (subject != string.Empty ? " subject " + subject : ""));
		}
	}
}
