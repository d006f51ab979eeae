// Stand-in for Unity's AudioClip and AudioSource: nothing is heard; a clip "plays" for its length in game time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get { return 1f; } }
	}

	public class AudioSource : Behaviour
	{
		double until = -1;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, playOnAwake = true;
		public bool isPlaying { get { return loop ? until >= 0 : Engine.time < until; } }
		public void Play() { until = clip == null ? -1 : Engine.time + clip.length; }
		public void Stop() { until = -1; }
		public void Pause() { until = -1; }
	}
}
