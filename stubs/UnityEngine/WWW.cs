// Stand-in for the Unity engine: WWW, a real HTTP request made in the background with HttpClient.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;

		// Posts postData (a GET when it is null) with the given headers; Content-Type goes on the content.
		public WWW(string url, byte[] postData, Hashtable headers) => Task.Run(() => Send(url, postData, headers));

		public bool isDone => done;
		// Set when the request failed or the status was 400 or more.
		public string error { get; private set; }
		// The response body (on an error status too).
		public string text { get; private set; }

		async Task Send(string url, byte[] postData, Hashtable headers)
		{
			try
			{
				using var request = new HttpRequestMessage(HttpMethod.Post, url);
				if (postData is not null)
					request.Content = new ByteArrayContent(postData);
				if (headers is not null)
					foreach (DictionaryEntry h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value?.ToString()))
							request.Content?.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value?.ToString());
				using var response = await client.SendAsync(request, cancel.Token);
				text = await response.Content.ReadAsStringAsync(cancel.Token);
				if ((int)response.StatusCode >= 400)
					error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
			}
			catch (Exception e)
			{
				error = e.Message;
				text ??= "";
			}
			done = true;
		}

		public void Dispose() => cancel.Cancel();
	}
}
