// Stand-in for Unity's WWW: a real HTTP request (GET, or POST of a WWWForm) made in the background. A
// coroutine can yield it. The frame loop waits for open requests, so each is answered by the next
// frame (a request that fails or times out ends with an error). This machine has no network: only
// this machine's own servers are asked; any other host fails at once with an error.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		internal static readonly List<WWW> running = new List<WWW>();

		readonly Task request;
		volatile bool finished;
		byte[] body = new byte[0];
		string failure;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			request = Fetch(url, form);
			running.Add(this);
		}

		async Task Fetch(string url, WWWForm form)
		{
			await Task.Yield();
			try
			{
				if (!new Uri(url).IsLoopback)
				{
					throw new HttpRequestException("no network here: " + new Uri(url).Host);
				}
				using (HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content()))
				{
					body = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
					{
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			finished = true;
		}

		internal static void AwaitRunning()
		{
			foreach (WWW www in running.ToArray())
			{
				www.request.Wait();
			}
			running.Clear();
		}

		// Lets the request go (Unity frees its native request); what was read from it stays with the caller.
		public void Dispose()
		{
			body = new byte[0];
		}

		public bool isDone { get { return finished; } }
		public string error { get { return finished ? failure : null; } }
		public string text { get { return finished ? Encoding.UTF8.GetString(body) : string.Empty; } }

		public Texture2D texture
		{
			get
			{
				Texture2D result = new Texture2D(2, 2);
				if (finished)
				{
					result.LoadImage(body);
				}
				return result;
			}
		}
	}
}
