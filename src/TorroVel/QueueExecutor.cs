using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorroVel
{
	/// <summary>
	/// Sends the queued requests to the game server one at a time and hands each answer back inside
	/// Update, on the game thread: to the request's callback, then (on success) to the listeners of its
	/// request type. Requests whose [API] says persisted are kept in the persistence until the server
	/// has answered them, and QueuePersistedRequests sends the ones not yet queued again (after a failed
	/// connection or a restart).
	/// </summary>
	// Wire format: POST baseUrl + [API] route, body = the request as JSON, headers Content-Type
	// application/json, X-Application-Id, X-User-Id, X-Session, X-Version, X-Locale, X-Platform,
	// User-Agent (those not set are left out) and, with a shared key, X-Signature = hex HMAC-SHA256 of
	// the body. A 2xx answer is the response as JSON; another status is a ServerError (Code = status,
	// ServerMessage = the answer's "message"), and 426 Upgrade Required also raises
	// ForceUpgradeReceivedEvent. No answer at all is an Error with Code 0.
	public class QueueExecutor
	{
		private const string PersistedRequestsKey = "queue_persisted_requests";
		private const int UpgradeRequired = 426;

		private class Entry
		{
			public Type requestType;
			public Type responseType;
			public string route;
			public string body;
			public string persistedId;
			public Action<Response, Error> callback;
		}

		/// <summary>A persisted request as stored: its id, type name and JSON body.</summary>
		internal class PersistedRequest
		{
			public string id;
			public string type;
			public string body;
		}

		private readonly string baseUrl;
		private readonly int applicationId;
		private readonly IPersistence persistence;
		private readonly UnityHttpExecutor http;
		private readonly byte[] sharedKey;
		private readonly Queue<Entry> queue = new Queue<Entry>();
		private readonly Dictionary<Type, List<ResponseListener>> listeners = new Dictionary<Type, List<ResponseListener>>();
		private Entry current;
		private UnityHttpExecutor.Call call;

		public QueueExecutor(string baseUrl, int applicationId, IPersistence persistence, UnityHttpExecutor http, byte[] sharedKey)
		{
			this.baseUrl = baseUrl ?? string.Empty;
			this.applicationId = applicationId;
			this.persistence = persistence;
			this.http = http;
			this.sharedKey = sharedKey;
		}

		public long UserId { get; set; }
		public string Session { get; set; }
		public string Version { get; set; }
		public string Locale { get; set; }
		public string Platform { get; set; }
		public string UserAgent { get; set; }

		public event Action ForceUpgradeReceivedEvent;

		public void ListenToRequests(ResponseListener listener, params Type[] requestTypes)
		{
			foreach (Type requestType in requestTypes)
			{
				List<ResponseListener> typeListeners;
				if (!listeners.TryGetValue(requestType, out typeListeners))
				{
					listeners[requestType] = typeListeners = new List<ResponseListener>();
				}
				typeListeners.Add(listener);
			}
		}

		public void QueueRequest<T>(Request<T> request, Action<T, Error> callback = null) where T : Response
		{
			Type requestType = request.GetType();
			APIAttribute api = Api(requestType);
			Entry entry = new Entry { requestType = requestType, responseType = typeof(T), route = api.route, body = JsonConvert.SerializeObject(request) };
			if (callback != null)
			{
				entry.callback = (response, error) => callback((T)response, error);
			}
			if (api.persisted)
			{
				entry.persistedId = Guid.NewGuid().ToString("N");
				List<PersistedRequest> stored = StoredRequests();
				stored.Add(new PersistedRequest { id = entry.persistedId, type = requestType.FullName + ", " + requestType.Assembly.GetName().Name, body = entry.body });
				persistence.Put(PersistedRequestsKey, stored);
			}
			queue.Enqueue(entry);
		}

		public void QueuePersistedRequests()
		{
			foreach (PersistedRequest stored in StoredRequests())
			{
				Type requestType = Type.GetType(stored.type);
				if (requestType == null || (current != null && current.persistedId == stored.id) || queue.Any(e => e.persistedId == stored.id))
				{
					continue;
				}
				Type baseType = requestType.BaseType;
				while (!baseType.IsGenericType || baseType.GetGenericTypeDefinition() != typeof(Request<>))
				{
					baseType = baseType.BaseType;
				}
				queue.Enqueue(new Entry { requestType = requestType, responseType = baseType.GetGenericArguments()[0], route = Api(requestType).route, body = stored.body, persistedId = stored.id });
			}
		}

		/// <summary>
		/// Called every frame: hands back the answer that has come in, then sends the next request.
		/// </summary>
		public void Update()
		{
			if (current != null && call.IsDone)
			{
				Entry done = current;
				UnityHttpExecutor.Call answer = call;
				current = null;
				call = null;
				Complete(done, answer);
				answer.Dispose();
			}
			if (current == null && queue.Count > 0)
			{
				current = queue.Dequeue();
				call = http.Post(baseUrl + current.route, current.body, Headers(current.body));
			}
		}

		private void Complete(Entry entry, UnityHttpExecutor.Call answer)
		{
			long status = answer.StatusCode;
			Response response = null;
			Error error = null;
			if (status == 0)
			{
				error = new Error(answer.NetworkError, 0);
			}
			else if (status < 200 || status >= 300)
			{
				string message = answer.Text;
				try
				{
					message = (string)JObject.Parse(answer.Text)["message"] ?? answer.Text;
				}
				catch (JsonException)
				{
				}
				error = new ServerError("Server answered " + status + ": " + message, (int)status, message);
			}
			else
			{
				try
				{
					response = (Response)JsonConvert.DeserializeObject(answer.Text, entry.responseType);
				}
				catch (JsonException e)
				{
					error = new Error("Unreadable answer: " + e.Message, (int)status);
				}
			}

			if (entry.persistedId != null && status != 0)
			{
				List<PersistedRequest> stored = StoredRequests();
				stored.RemoveAll(r => r.id == entry.persistedId);
				persistence.Put(PersistedRequestsKey, stored);
			}
			if (status == UpgradeRequired && ForceUpgradeReceivedEvent != null)
			{
				Run(() => ForceUpgradeReceivedEvent());
			}
			if (entry.callback != null)
			{
				Run(() => entry.callback(response, error));
			}
			List<ResponseListener> typeListeners;
			if (error == null && listeners.TryGetValue(entry.requestType, out typeListeners))
			{
				foreach (ResponseListener listener in typeListeners.ToArray())
				{
					Run(() => listener(entry.requestType, response));
				}
			}
		}

		private Dictionary<string, string> Headers(string body)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>
			{
				{ "Content-Type", "application/json" },
				{ "X-Application-Id", applicationId.ToString() },
				{ "X-User-Id", UserId.ToString() },
			};
			string[,] optional = { { "X-Session", Session }, { "X-Version", Version }, { "X-Locale", Locale }, { "X-Platform", Platform }, { "User-Agent", UserAgent } };
			for (int i = 0; i < optional.GetLength(0); i++)
			{
				if (optional[i, 1] != null)
				{
					headers[optional[i, 0]] = optional[i, 1];
				}
			}
			if (sharedKey != null && sharedKey.Length > 0)
			{
				using (HMACSHA256 hmac = new HMACSHA256(sharedKey))
				{
					headers["X-Signature"] = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(body))).ToLowerInvariant();
				}
			}
			return headers;
		}

		private List<PersistedRequest> StoredRequests()
		{
			return persistence.Get<List<PersistedRequest>>(PersistedRequestsKey, null) ?? new List<PersistedRequest>();
		}

		private static APIAttribute Api(Type requestType)
		{
			return (APIAttribute)Attribute.GetCustomAttribute(requestType, typeof(APIAttribute));
		}

		private static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}
	}
}
