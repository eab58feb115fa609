namespace Syreza
{
	/// <summary>
	/// The game's social manager; Social.Instance is Singleton&lt;SocialManager&gt;.Instance.
	/// </summary>
	public class Social : Fenlera.SocialManager
	{
	}
}
