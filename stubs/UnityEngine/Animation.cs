// Stand-in for Unity's Animation, AnimationClip and AnimationState: clips are named, nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public float frameRate { get; set; } = 30f;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f, time, normalizedTime, weight = 1f, length;
		public bool enabled;
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playingName;
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public bool isPlaying { get { return playingName != null; } }
		public AnimationState this[string name] { get { if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name }; return s; } }
		public bool Play() { return Play(clip != null ? clip.name : ""); }
		public bool Play(string animation) { playingName = animation; return true; }
		public bool Play(string animation, PlayMode mode) { return Play(animation); }
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public bool IsPlaying(string name) { return playingName == name; }
		public void Stop() { playingName = null; }
		public void Stop(string name) { if (playingName == name) playingName = null; }
		public void Sample() { }
		public void AddClip(AnimationClip c, string newName) { this[newName].clip = c; }
		public AnimationClip GetClip(string name) { return states.TryGetValue(name, out var s) ? s.clip : null; }
		public int GetClipCount() { return states.Count; }
		public IEnumerator GetEnumerator() { return states.Values.GetEnumerator(); }
	}
}
