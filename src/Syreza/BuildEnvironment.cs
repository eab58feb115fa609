using System;

namespace Syreza
{
	/// <summary>
	/// This build's settings, read from the Environment asset: production or not, and its
	/// parameters for debug logging, the support mail address and the Android store.
	/// </summary>
	public static class BuildEnvironment
	{
		public enum AndroidPlatform
		{
			Google,
			Amazon
		}

		public static bool Get_IsProduction()
		{
			return Environment.CurrentEnvironmentType == EnvironmentType.Production;
		}

		public static bool Get_DebugEnabled()
		{
			return Environment.GetParameterValue("DebugEnabled") == "true";
		}

		public static string Get_SupportEmail()
		{
			return Environment.GetParameterValue("SupportEmail");
		}

		public static AndroidPlatform Get_AndroidPlatform()
		{
			return (AndroidPlatform)Enum.Parse(typeof(AndroidPlatform), Environment.GetParameterValue("AndroidPlatform"));
		}
	}
}
