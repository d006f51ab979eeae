// Stand-in for Unity's AudioClip, AudioSource and AudioListener: nothing is heard; a clip "plays" for its length in game time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
		public int samples { get { return (int)(length * frequency); } }
		public int frequency { get { return 44100; } }
		public int channels { get { return 2; } }
		public bool isReadyToPlay { get { return true; } }
	}

	public class AudioSource : Behaviour
	{
		double until = -1;
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, panStereo;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume, bypassEffects;
		public float minDistance = 1f, maxDistance = 500f;
		public float time { get; set; }
		public bool isPlaying { get { return loop ? until >= 0 : Engine.time < until; } }
		public void Play() { until = clip == null ? -1 : Engine.time + clip.length; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { until = -1; }
		public void Pause() { until = -1; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
