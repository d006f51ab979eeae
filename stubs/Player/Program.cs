// Stands in for the Unity player's start: `dotnet run --project stubs/Player [-- --server URL] [--scene NAME]`, then commands on standard input.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		string server = null, scene = null;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--server") server = args[++i];
			else if (args[i] == "--scene") scene = args[++i];
		}
		using (GamePlayer player = GamePlayer.Boot(server, scene))
		{
			string line;
			while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
			{
				try
				{
					Console.Out.Write(player.Command(line));
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("command failed: " + line + ": " + e.Message);
				}
				Console.Out.Flush();
			}
		}
		return 0;
	}
}
