/*
 * Fades the screen to black while lowering the background music in step, then stops the music,
 * restores full volume, fires onFadeOutFinished and, if destroyOnFinished is set, removes this
 * component. The shutter is a 1x1 black texture stretched over the screen in OnGUI and tinted by
 * the alpha.
 */
using UnityEngine;

public class TransitionBattleTutorialEnd : MonoBehaviour {
	public System.Action onFadeOutFinished;
	private Texture2D screenShutterTexture = null;
	private float screenShutterAlpha = 0f;
	public float FADE_OUT_DURATION = 2f;
	public bool destroyOnFinished = true;
	private bool fadeOutFinished = false;

	void Start() {
		screenShutterAlpha = 0f;
		if (screenShutterTexture == null) {
			screenShutterTexture = new Texture2D(1, 1);
			screenShutterTexture.SetPixel(0, 0, Color.black);
			screenShutterTexture.Apply();
		}
	}
	void Update() {
		if (fadeOutFinished) {
			return;
		}
		SoundManager.Instance.ChangeVolumeBackgroundMusic(1f - screenShutterAlpha);
		FadeOut();
	}

	void FadeOut() {
		if (screenShutterAlpha < 1) {
			// Alpha rises by frame time over the duration. For example, 2 s at 60 fps adds about
			// 0.0083 per frame, so it reaches 1 after about 120 frames.
			screenShutterAlpha += Time.deltaTime / FADE_OUT_DURATION;
		}
		else {
			fadeOutFinished = true;
			SoundManager.Instance.StopMusic();
			SoundManager.Instance.ChangeVolumeBackgroundMusic(1f);
			if (onFadeOutFinished != null) {
				onFadeOutFinished();
			}
			if (destroyOnFinished) {
				Destroy(this);
			}
		}
	}
	
	void OnGUI() {
		if (screenShutterAlpha > 0) {
			GUI.color = new Color(1, 1, 1, screenShutterAlpha);
			GUI.DrawTexture(new Rect(0, 0,Screen.width, Screen.height), screenShutterTexture);
		}
	}
}
