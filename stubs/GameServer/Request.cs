// Stands in for the game server's request reading: form fields (url-encoded or multipart), the JSON of field "data", the player from the headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Request
	{
		public string Path;
		/// <summary>True when the path came with the candy-hunting event prefix.</summary>
		public bool Event;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public string Body;
		readonly HttpListenerRequest http;
		readonly GameServer server;
		JObject data;
		PlayerState player;

		public Request(GameServer server, HttpListenerRequest http)
		{
			this.server = server;
			this.http = http;
			using (StreamReader sr = new StreamReader(http.InputStream, Encoding.UTF8)) Body = sr.ReadToEnd();
			foreach (string k in http.QueryString.AllKeys) if (k != null) Form[k] = http.QueryString[k];
			string type = http.ContentType ?? "";
			int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && b >= 0)
				ReadMultipart(type.Substring(b + 9).Trim('"'));
			else if (!type.StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
				foreach (string pair in Body.Split('&'))
				{
					if (pair.Length == 0) continue;
					int eq = pair.IndexOf('=');
					string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
					Form[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			else Form["data"] = Body;
		}

		void ReadMultipart(string boundary)
		{
			foreach (string part in Body.Split("--" + boundary))
			{
				int headEnd = part.IndexOf("\r\n\r\n");
				Match name = Regex.Match(part, "name=\"?([^\";\r\n]+)");
				if (headEnd < 0 || !name.Success || name.Index > headEnd) continue;
				string key = name.Groups[1].Value;
				string value = part.Substring(headEnd + 4);
				Form[key] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
			}
		}

		public string Header(string name) { return http.Headers[name]; }

		/// <summary>A raw form field, or null.</summary>
		public string Field(string name)
		{
			string v;
			return Form.TryGetValue(name, out v) ? v : null;
		}

		/// <summary>The JSON of form field "data"; {} when absent or empty.</summary>
		public JObject Data
		{
			get
			{
				if (data == null)
				{
					string s = Field("data");
					try { data = string.IsNullOrWhiteSpace(s) ? new JObject() : JObject.Parse(s); }
					catch (Exception e) { throw new ApiException(400, "Bad data JSON: " + e.Message); }
				}
				return data;
			}
		}

		/// <summary>The player's key: the ZERO-UID header, else the owner of the bearer token, else the default player.</summary>
		public string PlayerKey
		{
			get
			{
				string uid = Header("ZERO-UID");
				if (!string.IsNullOrEmpty(uid)) return uid;
				string auth = Header("AUTHORIZATION");
				string owner;
				if (!string.IsNullOrEmpty(auth) && server.State.AccessTokens.TryGetValue(auth.Replace("Bearer ", "").Trim(), out owner)) return owner;
				return server.State.DefaultUid;
			}
		}

		/// <summary>The calling player's state, created from new_player.json on first sight, its monsters' auto-recovery brought up to now.</summary>
		public PlayerState Player
		{
			get
			{
				if (player == null)
				{
					player = server.State.GetPlayer(PlayerKey, Header("ZERO-NICK"), Header("ZERO-UUID"));
					player.Recover();
				}
				return player;
			}
		}
	}
}
