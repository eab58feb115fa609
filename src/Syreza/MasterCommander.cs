namespace Syreza
{
	/// <summary>
	/// The game's master commander: the scene's MasterCommanderBase, typed as this class.
	/// </summary>
	public class MasterCommander : MasterCommanderBase
	{
		public new static MasterCommander Instance
		{
			get
			{
				return (MasterCommander)Fenlera.Singleton<MasterCommanderBase>.Instance;
			}
		}
	}
}
