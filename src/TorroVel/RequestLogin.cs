namespace TorroVel
{
	/// <summary>
	/// Looks up the account registered for the user's device id.
	/// </summary>
	[API("user/deviceLogin", description = "Find the user registered for this device id.")]
	public class RequestDeviceLogin : Request<SessionUser>
	{
		public SessionUser user { get; set; }
		public string advertisingId { get; set; }
	}

	/// <summary>
	/// Registers a new account for the user's device.
	/// </summary>
	[API("user/autoRegister", description = "Register a new user for this device.")]
	public class RequestAutoRegister : Request<SessionUser>
	{
		public bool applicationSpecific { get; set; }
		public SessionUser user { get; set; }
		public bool acceptedTerms { get; set; }
	}

	/// <summary>
	/// Signs the stored user in and returns the session.
	/// </summary>
	[API("user/login", description = "Log the user in and start a session.")]
	public class RequestLogin : Request<SessionUser>
	{
		public SessionUser user { get; set; }
		public string advertisingId { get; set; }
	}
}
