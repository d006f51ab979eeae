// Stands in for the GELF log server: receives the GELF JSON datagrams GelfLog.GrayLog sends over UDP, keeps them and prints each to
// standard error (`gelf: ` and its full message, else its short one).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class GelfReceiver : IDisposable
	{
		readonly UdpClient udp;
		readonly List<JObject> messages = new List<JObject>();
		public int Port { get; private set; }

		GelfReceiver(int port)
		{
			udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
			Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
			Task.Run(Loop);
		}

		/// <summary>Listens on 127.0.0.1:port (a free port when 0).</summary>
		public static GelfReceiver Start(int port = 0) { return new GelfReceiver(port); }

		/// <summary>The messages received so far (a copy), oldest first; a datagram that is not JSON is kept as {"invalid": text}.</summary>
		public List<JObject> Messages { get { lock (messages) return new List<JObject>(messages); } }

		async Task Loop()
		{
			while (true)
			{
				UdpReceiveResult r;
				try { r = await udp.ReceiveAsync(); }
				catch (Exception) { return; }
				string text = Encoding.UTF8.GetString(r.Buffer);
				JObject m;
				try { m = JObject.Parse(text); }
				catch (Exception) { m = new JObject { ["invalid"] = text }; }
				lock (messages) messages.Add(m);
				Console.Error.WriteLine("gelf: " + ((string)m["full_message"] ?? (string)m["short_message"] ?? text).Replace("\n", "\\n"));
			}
		}

		public void Dispose() { udp.Dispose(); }
	}
}
