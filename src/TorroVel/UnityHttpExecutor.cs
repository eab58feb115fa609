/*
 * Starts each JSON POST through UnityWebRequest and returns a Call that the caller polls instead
 * of waiting on it. Post sends at once; the Call keeps the request and its async operation until
 * Dispose releases the request, so its status and text must be read first.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace TorroVel
{
	/// <summary>
	/// The QueueExecutor's HTTP back end over the engine's UnityWebRequest.
	/// </summary>
	public class UnityHttpExecutor
	{
		/// <summary>
		/// One POST; poll IsDone, then read StatusCode (0 when no answer came), Text and NetworkError.
		/// </summary>
		public class Call
		{
			private readonly UnityWebRequest request;
			private readonly UnityWebRequestAsyncOperation operation;

			internal Call(UnityWebRequest request, UnityWebRequestAsyncOperation operation)
			{
				this.request = request;
				this.operation = operation;
			}

			public bool IsDone { get { return operation.isDone; } }
			/// <summary>
			/// A connection error reads as 0, which QueueExecutor treats as no answer; any other
			/// outcome passes the HTTP status through.
			/// </summary>
			public long StatusCode { get { return request.result == UnityWebRequest.Result.ConnectionError ? 0 : request.responseCode; } }
			public string Text { get { return request.downloadHandler.text; } }
			public string NetworkError { get { return request.error; } }

			public void Dispose()
			{
				request.Dispose();
			}
		}

		public Call Post(string url, string body, Dictionary<string, string> headers)
		{
			UnityWebRequest request = new UnityWebRequest(url, "POST");
			// The body is sent as UTF-8, the same bytes QueueExecutor signs for X-Signature.
			request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
			request.downloadHandler = new DownloadHandlerBuffer();
			foreach (KeyValuePair<string, string> header in headers)
			{
				request.SetRequestHeader(header.Key, header.Value);
			}
			return new Call(request, request.SendWebRequest());
		}
	}
}
