// Stand-in for Unity's Ping: no packet is sent (no run reaches outside hosts); it answers at once.
namespace UnityEngine
{
	public sealed class Ping
	{
		public Ping(string address) { }
		public bool isDone { get { return true; } }
		public int time { get { return 1; } }
	}
}
