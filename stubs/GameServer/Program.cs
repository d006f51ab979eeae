// Stands in for the game server's own start: `dotnet run --project stubs/GameServer -- --port N [--gelf-port N]`.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 0, gelfPort = -1;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--gelf-port") gelfPort = int.Parse(args[i + 1]);
			}
			using (GameServer server = GameServer.Start(port))
			using (GelfReceiver gelf = gelfPort >= 0 ? GelfReceiver.Start(gelfPort) : null)
			{
				Console.WriteLine("GameServer listening on " + server.Url + (gelf != null ? ", GELF on udp 127.0.0.1:" + gelf.Port : ""));
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
				stop.WaitOne();
			}
			return 0;
		}
	}
}
