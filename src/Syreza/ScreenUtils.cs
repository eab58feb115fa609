using UnityEngine;

namespace Syreza
{
	/// <summary>
	/// Facts about the device's screen.
	/// </summary>
	public static class ScreenUtils
	{
		/// <summary>
		/// A high-density screen, which gets the double-size sprites: its shorter side has at least
		/// 640 pixels.
		/// </summary>
		public static bool IsRetina()
		{
			return Mathf.Min(Screen.width, Screen.height) >= 640;
		}
	}
}
