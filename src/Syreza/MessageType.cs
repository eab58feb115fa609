namespace Syreza
{
	/// <summary>
	/// The look of a toast message.
	/// </summary>
	public enum MessageType
	{
		Normal,
		Info,
		Error
	}
}
