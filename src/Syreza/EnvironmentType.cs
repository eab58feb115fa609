namespace Syreza
{
	/// <summary>
	/// The kind of build an Environment asset describes.
	/// </summary>
	public enum EnvironmentType
	{
		Development,
		Production
	}
}
