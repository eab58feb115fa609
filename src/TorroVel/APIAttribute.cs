using System;

namespace TorroVel
{
	/// <summary>
	/// Marks a request class with its server route (appended to the QueueExecutor's base URL); persisted
	/// requests are kept until the server has answered them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class APIAttribute : Attribute
	{
		public APIAttribute(string route)
		{
			this.route = route;
		}

		public string route { get; private set; }
		public string description { get; set; }
		public bool persisted { get; set; }
	}
}
