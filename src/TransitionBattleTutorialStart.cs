/*
 * Holds the screen fully black for STAND_DURATION seconds, then fades the black shutter away over
 * FADE_IN_DURATION, calls onFadeInFinished and removes this component. The shutter is a 1x1 black
 * texture drawn over the whole screen in OnGUI, with the alpha as its tint.
 */
using UnityEngine;

public class TransitionBattleTutorialStart : MonoBehaviour {
	public System.Action onFadeInFinished;
	private Texture2D screenShutterTexture = null;
	private float screenShutterAlpha = 0f;
	private float timeStart;
	public float STAND_DURATION = 2f;
	public float FADE_IN_DURATION = 2f;

    void Start() {
        screenShutterAlpha = 1f;
        if (screenShutterTexture == null) {
            screenShutterTexture = new Texture2D(1, 1);
            screenShutterTexture.SetPixel(0, 0, Color.black);
            screenShutterTexture.Apply();
        }
        timeStart = Time.time;
    }
	void Update() {
        // timeStart is taken in Start, so the stand period counts from the component's first
        // frame.
        if (Time.time > timeStart + STAND_DURATION) {
            FadeIn();
        }
	}

	void FadeIn() {
		if (screenShutterAlpha > 0) {
			screenShutterAlpha -= Time.deltaTime / FADE_IN_DURATION;
		}
		else {
			if (onFadeInFinished != null) {
				onFadeInFinished();
			}
			Destroy(this);
		}
	}
	
	void OnGUI() {
		if (screenShutterAlpha > 0) {
			GUI.color = new Color(1, 1, 1, screenShutterAlpha);
			GUI.DrawTexture(new Rect(0, 0,Screen.width, Screen.height), screenShutterTexture);
		}
	}
}
