// Stand-in for Unity's Ping: no packet is sent (no run reaches outside hosts); it answers at once as reachable.
namespace UnityEngine
{
	public sealed class Ping
	{
		public Ping(string address) { ip = address; }
		public string ip { get; private set; }
		public bool isDone { get { return true; } }
		public int time { get { return 1; } }
		public void DestroyPing() { }
	}
}
