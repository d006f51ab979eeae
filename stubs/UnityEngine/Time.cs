// Stand-in for Unity's Time: game time advances 1/30 s a frame (see Engine.Frame), so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)Engine.time; } }
		public static float timeSinceLevelLoad { get { return (float)Engine.time; } }
		public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float unscaledTime { get { return (float)Engine.unscaledTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return (float)Engine.time; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return Engine.frame; } }
		/// Game frames, not the wall clock, so that runs are repeatable.
		public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
	}
}
