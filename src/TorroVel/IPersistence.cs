namespace TorroVel
{
	/// <summary>
	/// Keeps values by key so that they outlive the program.
	/// </summary>
	public interface IPersistence
	{
		/// <summary>The value kept under key, or defaultValue when there is none.</summary>
		T Get<T>(string key, T defaultValue = default(T));

		/// <summary>Keeps value under key; false when it could not be written.</summary>
		bool Put(string key, object value);
	}
}
