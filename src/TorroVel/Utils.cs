using System;

namespace TorroVel
{
	/// <summary>
	/// Helpers shared by the server calls.
	/// </summary>
	public static class Utils
	{
		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public static long GetEpochTimestamp()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
