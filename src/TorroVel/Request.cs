using System;

namespace TorroVel
{
	/// <summary>
	/// Base of the request classes: its public properties are the JSON body, T the answer's type.
	/// </summary>
	public abstract class Request<T> where T : Response
	{
	}

	/// <summary>
	/// Base of the server's answers.
	/// </summary>
	public class Response
	{
	}

	/// <summary>
	/// An answer the client keeps a copy of; CacheIdentifier names the copy.
	/// </summary>
	public abstract class CachedResponse : Response
	{
		public abstract object CacheIdentifier { get; }
	}

	/// <summary>
	/// Told of each successful answer to the request types it listens to.
	/// </summary>
	public delegate void ResponseListener(Type request, Response response);
}
