using Fenlera;
using TorroVel;

namespace Spitfire
{
	/// <summary>
	/// The base class for all the API wrapper. It keeps the IPersistence and the QueueExecuter in one place.
	/// </summary>
    public class Methods
    {
		/// <summary>
		/// Both resolve through the singleton on every access, so they work only after its Awake
		/// has run.
		/// </summary>
		protected static IPersistence Persistence
		{
			get
			{
				return SpitfireGameObject.Instance.Persistence;
			}
		}
		protected static QueueExecutor QueueExecutor
		{
			get
			{
				return SpitfireGameObject.Instance.QueueExecutor;
			}
		}

    }
}
