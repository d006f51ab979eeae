// Stand-in for Unity's Input: the mouse is the Player's pointer (Engine.Pointer, moved by NGUI's simulated touches); no keyboard, touches or sensors.
namespace UnityEngine
{
	public static class Input
	{
		static Vector3 position;
		static bool down;
		static int pressFrame = -1, releaseFrame = -1;

		/// The pointer from the next frame on: a press or release counts for the frame that runs next.
		internal static void Pointer(Vector3 at, bool pressed)
		{
			position = at;
			if (pressed && !down) pressFrame = Engine.frame;
			if (!pressed && down) releaseFrame = Engine.frame;
			down = pressed;
		}

		internal static void Reset() { position = Vector3.zero; down = false; pressFrame = releaseFrame = -1; }

		public static Vector3 mousePosition { get { return position; } }
		public static bool GetMouseButton(int button) { return button == 0 && down; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down && pressFrame == Engine.frame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !down && releaseFrame == Engine.frame; }
		public static void ResetInputAxes() { }
	}
}
