// Stand-in for Unity's Input: a mouse the Player can set (Engine.SetMouse); no keyboard, touches or sensors.
namespace UnityEngine
{
	public static class Input
	{
		static Vector2 nextPos, pos;
		static bool nextDown, down;
		static int downFrame = -1, upFrame = -1;

		internal static void Set(Vector2 position, bool pressed) { nextPos = position; nextDown = pressed; }
		internal static void BeginFrame()
		{
			pos = nextPos;
			if (nextDown && !down) downFrame = Engine.frame;
			if (!nextDown && down) upFrame = Engine.frame;
			down = nextDown;
		}

		public static Vector3 mousePosition { get { return pos; } }
		public static bool GetMouseButton(int button) { return button == 0 && down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && downFrame == Engine.frame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && upFrame == Engine.frame; }
		public static void ResetInputAxes() { downFrame = upFrame = -1; }
	}
}
