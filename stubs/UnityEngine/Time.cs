// Stand-in for Unity's Time: game time advances 1/30 s a frame (see Engine.Frame), so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)Engine.time; } }
		public static float deltaTime { get { return Engine.FrameTime; } }
		public static float fixedDeltaTime { get { return Engine.FrameTime; } }
		public static int frameCount { get { return Engine.frame; } }
		/// Game time too, not the wall clock, so that runs are repeatable.
		public static float realtimeSinceStartup { get { return (float)Engine.time; } }
	}
}
