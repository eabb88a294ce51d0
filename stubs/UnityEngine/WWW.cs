// Stand-in for UnityEngine.WWW: a real HTTP request through HttpClient (GET, or POST with a body); a coroutine yields it until it is done.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task task;
		volatile bool sent;
		byte[] result;
		string failure;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, byte[] postData)
		{
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			task = Send(request);
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
				{
					sent = true;
					result = await response.Content.ReadAsByteArrayAsync(cancel.Token);
					if (!response.IsSuccessStatusCode)
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e is OperationCanceledException ? "Aborted" : e.Message;
				result = new byte[0];
			}
		}

		public bool isDone { get { return task.IsCompleted; } }

		public override bool keepWaiting { get { return !isDone; } }

		public float progress { get { return isDone ? 1f : 0f; } }

		// The body goes out with the request; it has been sent once the response begins.
		public float uploadProgress { get { return sent || isDone ? 1f : 0f; } }

		public string error { get { return isDone ? failure : null; } }

		public byte[] bytes { get { return isDone ? result : new byte[0]; } }

		// No image is decoded; a texture stands for the downloaded picture.
		public Texture2D textureNonReadable { get { return isDone && failure == null ? new Texture2D() : null; } }

		public void Dispose()
		{
			cancel.Cancel();
		}
	}
}
