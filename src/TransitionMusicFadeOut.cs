/*
 * Lowers the background music from full volume to silence over FADE_OUT_DURATION seconds, then
 * stops it, restores the volume to 1 and fires onFadeOutFinished once.
 */
using UnityEngine;

// Transition 
public class TransitionMusicFadeOut : MonoBehaviour {
	public System.Action onFadeOutFinished;
	private float fadeOutLevel = 0f;
	public float FADE_OUT_DURATION = 2f;
	private bool fadeOutFinished = false;

    void Start() {
		fadeOutLevel = 0f;
    }
	void Update() {
		if (fadeOutFinished) {
			return;
		}
		SoundManager.Instance.ChangeVolumeBackgroundMusic(1f - fadeOutLevel);
		FadeOut();
	}

	void FadeOut() {
		if (fadeOutLevel < 1) {
			fadeOutLevel += Time.deltaTime / FADE_OUT_DURATION;
		}
		else {
			fadeOutFinished = true;
			SoundManager.Instance.StopMusic();
			SoundManager.Instance.ChangeVolumeBackgroundMusic(1f);
			// The component removes itself only when a callback is set; without one it stays, and
			// Update returns early.
			if (onFadeOutFinished != null) {
                onFadeOutFinished();
                onFadeOutFinished = null;
				Destroy(this);
			}
		}
	}
}
