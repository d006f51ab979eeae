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
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
		public WWW(string url, byte[] postData, Hashtable headers)
			: this(url, postData, headers?.Cast<DictionaryEntry>().ToDictionary(e => e.Key.ToString(), e => e.Value?.ToString())) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			createdFrame = Engine.frame;
			task = Task.Run(() => Fetch(url, postData, headers));
			pending.Add(this);
		}

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> reqHeaders)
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
					foreach (var h in reqHeaders)
					{
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							hasType = true;
							if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				if (req.Content != null && !hasType) req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				using (var resp = await client.SendAsync(req).ConfigureAwait(false))
				{
					data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					headers["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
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
		public float progress { get { return done ? 1f : 0f; } }
		public float uploadProgress { get { return done ? 1f : 0f; } }
		public int bytesDownloaded { get { return done ? data.Length : 0; } }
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
		public Dictionary<string, string> responseHeaders { get { Wait(); return headers; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); if (!t.LoadImage(bytes)) t.Resize(8, 8); return t; } }
		public Texture2D textureNonReadable { get { return texture; } }
		public AudioClip audioClip { get { return new AudioClip { name = url }; } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		public void Dispose() { }

		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace("+", " ")); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<string[]> files = new List<string[]>(); // name, fileName, mime, index into fields
		readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? ""))); }
		public void AddField(string fieldName, string value, Encoding e) { fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? ""))); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add(new[] { fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream", fields.Count.ToString() });
			fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		public Hashtable headers
		{
			get { return new Hashtable { { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"" } }; }
		}

		public byte[] data
		{
			get
			{
				if (files.Count == 0)
					return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.Value)))));
				var ms = new MemoryStream();
				for (int i = 0; i < fields.Count; i++)
				{
					var file = files.FirstOrDefault(x => x[3] == i.ToString());
					var head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i].Key + "\"" +
						(file != null ? "; filename=\"" + file[1] + "\"\r\nContent-Type: " + file[2] : "") + "\r\n\r\n";
					var b = Encoding.UTF8.GetBytes(head); ms.Write(b, 0, b.Length);
					ms.Write(fields[i].Value, 0, fields[i].Value.Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				var end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"); ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}
}
