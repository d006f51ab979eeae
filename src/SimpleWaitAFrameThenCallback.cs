using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Runs a callback on the next frame or after some game time. The object is created on first use
/// and kept across scene loads.
/// </summary>
public class SimpleWaitAFrameThenCallback : MonoBehaviour {

	private static SimpleWaitAFrameThenCallback _instance;
	public static SimpleWaitAFrameThenCallback instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("_SimpleWaitAFrameThenCallback");
				_instance = go.AddComponent<SimpleWaitAFrameThenCallback>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}

	public void waitAFrameThenCallback(Action callback) {
		StartCoroutine(WaitAFrame(callback));
	}

	/// <summary>
	/// The time is game time (WaitForSeconds), so it runs on with the frames, not the clock.
	/// </summary>
	public void waitSomeTimeThenCallback(Action callback, float seconds) {
		StartCoroutine(WaitSomeTime(callback, seconds));
	}

	private IEnumerator WaitAFrame(Action callback) {
		yield return null;
		callback();
	}

	private IEnumerator WaitSomeTime(Action callback, float seconds) {
		yield return new WaitForSeconds(seconds);
		callback();
	}
}
