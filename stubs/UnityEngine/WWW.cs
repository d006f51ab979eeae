// Stand-in for Unity's WWW and WWWForm: a real HTTP request (System.Net.Http), finished by the frame after it starts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		internal static readonly List<WWW> pending = new List<WWW>();
		readonly Task task;
		readonly int createdFrame;
		bool done;
		byte[] data = new byte[0];
		string err;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
		{
			this.url = url;
			createdFrame = Engine.frame;
			task = Task.Run(() => Fetch(url, postData, headers));
			pending.Add(this);
		}

		async Task Fetch(string url, byte[] postData, Hashtable reqHeaders)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					var path = new Uri(url).LocalPath;
					if (File.Exists(path)) data = File.ReadAllBytes(path); else err = "Couldn't open file " + path;
					return;
				}
				var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				bool hasType = false;
				if (reqHeaders != null)
					foreach (DictionaryEntry h in reqHeaders)
					{
						string key = h.Key.ToString(), value = h.Value?.ToString();
						if (key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							hasType = true;
							req.Content?.Headers.TryAddWithoutValidation(key, value);
						}
						else if (!req.Headers.TryAddWithoutValidation(key, value)) req.Content?.Headers.TryAddWithoutValidation(key, value);
					}
				if (req.Content != null && !hasType) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				using (var resp = await client.SendAsync(req).ConfigureAwait(false))
				{
					data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { err = e is TaskCanceledException ? "Request timeout" : e.Message; }
		}

		void Wait()
		{
			if (done) return;
			task.Wait(TimeSpan.FromSeconds(60));
			if (!task.IsCompleted) err = err ?? "Request timeout";
			done = true;
			pending.Remove(this);
		}

		// Finishes (blocking) each request made in an earlier frame: the engine calls this before the coroutines run.
		internal static void FinishPending(int frame)
		{
			foreach (var w in pending.Where(w => w.createdFrame < frame).ToList()) w.Wait();
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Reading error, bytes or text blocks until the request ends or 60 s pass; Unity's WWW
		/// does not wait for the download there.
		/// </summary>
		public string error { get { Wait(); return err; } }
		public byte[] bytes { get { Wait(); return data; } }
		public string text
		{
			get
			{
				Wait();
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		/// <summary>
		/// Does nothing: the request goes on, unlike Unity's Dispose, which aborts a download in
		/// progress.
		/// </summary>
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
	}
}
