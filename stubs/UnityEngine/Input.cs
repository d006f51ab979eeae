// Stand-in for Unity's Input: a mouse the Player can set (Engine.SetMouse); no keyboard, touches or sensors.
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector2 nextPos, pos;
		static bool nextDown, down, wasDown;
		static int downFrame = -1, upFrame = -1;

		internal static void Set(Vector2 position, bool pressed) { nextPos = position; nextDown = pressed; }
		internal static void BeginFrame()
		{
			pos = nextPos; wasDown = down; down = nextDown;
			if (down && !wasDown) downFrame = Engine.frame;
			if (!down && wasDown) upFrame = Engine.frame;
		}

		public static Vector3 mousePosition { get { return pos; } }
		public static bool GetMouseButton(int button) { return button == 0 && down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && downFrame == Engine.frame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && upFrame == Engine.frame; }
		public static bool anyKey { get { return down; } }
		public static bool anyKeyDown { get { return downFrame == Engine.frame; } }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static bool GetButton(string name) { return false; }
		public static bool GetButtonDown(string name) { return false; }
		public static bool GetButtonUp(string name) { return false; }
		public static float GetAxis(string name) { return 0f; }
		public static float GetAxisRaw(string name) { return 0f; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { return new Touch(); }
		public static bool multiTouchEnabled { get; set; }
		public static bool imeIsSelected { get { return false; } }
		public static string inputString { get { return ""; } }
		public static string compositionString { get { return ""; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static void ResetInputAxes() { downFrame = upFrame = -1; }
	}
}
