// Stand-in for Unity's ParticleSystem: settings and play state only.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		public Color startColor = Color.white;
		public float startSize = 1f, startSpeed = 5f, startLifetime = 5f, startDelay, duration = 5f, playbackSpeed = 1f, emissionRate = 10f;
		public bool loop = true, playOnAwake = true, enableEmission = true;
		public int particleCount { get { return 0; } }
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }
		public bool isPaused { get { return false; } }
		public void Play() { playing = true; }
		public void Play(bool withChildren) { playing = true; }
		public void Stop() { playing = false; }
		public void Stop(bool withChildren) { playing = false; }
		public void Pause() { playing = false; }
		public void Clear() { }
		public void Emit(int count) { }
		public void Simulate(float t) { }
	}
}
