namespace TorroVel
{
	/// <summary>
	/// A request that failed; Code is the HTTP status, 0 when no answer came.
	/// </summary>
	public class Error
	{
		public Error(string message, int code)
		{
			Message = message;
			Code = code;
		}

		public string Message { get; private set; }
		public int Code { get; private set; }
	}

	/// <summary>
	/// The server answered with an error status; ServerMessage is the "message" it sent (e.g. "unknown username").
	/// </summary>
	public class ServerError : Error
	{
		public ServerError(string message, int code, string serverMessage) : base(message, code)
		{
			ServerMessage = serverMessage;
		}

		public string ServerMessage { get; private set; }
	}
}
