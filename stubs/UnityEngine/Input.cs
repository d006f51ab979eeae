// Stand-in for Unity's Input: a mouse that stays up at the origin (the Player's commands go through NGUI's messages); no keyboard, touches or sensors.
namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static void ResetInputAxes() { }
	}
}
