// Stands in for the game's server: HTTP on 127.0.0.1, POST /v1/<path>, answers computed from the in-memory ServerState.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>Marks a handler method <c>JToken Name(Request r)</c> as the answer to an API path (under /v1).</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ApiAttribute : Attribute
	{
		public string Path;
		public ApiAttribute(string path) { Path = path; }
	}

	/// <summary>A failure answered as a non-2xx HTTP status with {code, error, message}.</summary>
	public class ApiException : Exception
	{
		public int Status, Code;
		public ApiException(int status, string message, int code = 0) : base(message) { Status = status; Code = code == 0 ? status : code; }
	}

	/// <summary>The game server. Handlers live in partial files, one method a path, each marked [Api("/path")].</summary>
	public partial class GameServer : IDisposable
	{
		public const string EventPrefix = "/event/candy_hunting";
		public ServerState State { get; private set; }
		public string Url { get; private set; }
		public int Port { get; private set; }
		/// <summary>Every request handled: "path status", newest last.</summary>
		public List<string> Log = new List<string>();
		/// <summary>Paths a test's own call makes fail, with the HTTP status to answer.</summary>
		public readonly Dictionary<string, int> Failing = new Dictionary<string, int>();

		HttpListener listener;
		readonly Dictionary<string, Func<Request, JToken>> routes = new Dictionary<string, Func<Request, JToken>>();

		public GameServer(string dataDir = null)
		{
			State = new ServerState(dataDir ?? Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "data"));
			foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				foreach (ApiAttribute a in m.GetCustomAttributes<ApiAttribute>())
					routes.Add(a.Path, (Func<Request, JToken>)m.CreateDelegate(typeof(Func<Request, JToken>), this)); // a path twice throws
		}

		/// <summary>Starts a server on 127.0.0.1:port (a free port when 0).</summary>
		public static GameServer Start(int port = 0, string dataDir = null)
		{
			GameServer s = new GameServer(dataDir);
			s.Listen(port);
			return s;
		}

		void Listen(int port)
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = port != 0 ? port : FreePort();
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try { l.Start(); }
				catch (HttpListenerException) { if (port != 0 || attempt > 5) throw; continue; }
				listener = l;
				Port = p;
				Url = "http://127.0.0.1:" + p;
				break;
			}
			Task.Run(Loop);
		}

		static int FreePort()
		{
			TcpListener t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int p = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return p;
		}

		async Task Loop()
		{
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			int status = 200;
			JToken body;
			string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
			try
			{
				Request r = new Request(this, ctx.Request);
				body = Answer(r, path);
			}
			catch (ApiException e)
			{
				status = e.Status;
				body = new JObject { ["code"] = e.Code, ["error"] = e.Message, ["message"] = e.Message };
			}
			catch (Exception e)
			{
				status = 500;
				body = new JObject { ["code"] = 500, ["error"] = e.GetType().Name, ["message"] = "500 Internal Server Error: " + e.Message };
			}
			lock (Log) Log.Add(path + " " + status);
			byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		/// <summary>Finds the handler for a path (with or without /v1 and the event prefix) and wraps its data in the envelope.</summary>
		JToken Answer(Request r, string path)
		{
			if (path.StartsWith("/v1/")) path = path.Substring(3);
			if (path.StartsWith(EventPrefix + "/")) { path = path.Substring(EventPrefix.Length); r.Event = true; }
			r.Path = path;
			Func<Request, JToken> handler;
			if (!routes.TryGetValue(path, out handler))
				throw new ApiException(404, "Not found: " + path);
			int failing;
			lock (Failing) if (Failing.TryGetValue(path, out failing)) throw new ApiException(failing, failing + " Refused: " + path);
			lock (State)
			{
				int appStatus = State.AppStatus(r.Header("ZERO-APP-VERSION"));
				// A bearer token this server never gave is an invalid access token.
				string auth = r.Header("AUTHORIZATION");
				if (appStatus == 1 && !string.IsNullOrEmpty(auth) && !State.AccessTokens.ContainsKey(auth.Replace("Bearer ", "").Trim())) appStatus = 490;
				JToken data = appStatus == 1 ? handler(r) : JValue.CreateNull();
				return new JObject
				{
					["code"] = 200, ["error"] = null, ["app_status"] = appStatus, ["app_message"] = "", ["message"] = "",
					["extra"] = new JObject { ["current_time"] = State.Now(), ["app_url"] = Url + "/store" },
					["data"] = data ?? JValue.CreateNull()
				};
			}
		}

		public void Dispose()
		{
			HttpListener l = listener;
			listener = null;
			if (l != null) { try { l.Stop(); l.Close(); } catch (Exception) { } }
		}
	}
}
