using System;
using System.Text;

namespace TorroVel
{
	/// <summary>
	/// Turns key strings into key bytes.
	/// </summary>
	public static class Encryption
	{
		/// <summary>
		/// The bytes of a hex string, two digits a byte. Text that is not hex (a placeholder) is
		/// taken as its UTF-8 bytes.
		/// </summary>
		public static byte[] StringToByteArray(string hex)
		{
			try
			{
				return Convert.FromHexString(hex);
			}
			catch (FormatException)
			{
				return Encoding.UTF8.GetBytes(hex);
			}
		}
	}
}
