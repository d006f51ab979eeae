/*
 * Position tween implementing IPopupAnimation. Show builds both curves on first use, activates the
 * object, then plays forward over 0.5 s on a curve that rises past 1 before settling at 1, or in
 * reverse over 0.35 s on a curve that eases in and out. setOnFinishedDelegate sets the completion
 * callback.
 */
using UnityEngine;

[AddComponentMenu("Zero/UI/Popup position")]
public class PopupPosition : TweenPosition, IPopupAnimation {
  AnimationCurve appearAnimation;
  AnimationCurve disappearAnimation;
  bool setupAnimation = false;

  public void SetupAnimation() {

    if (setupAnimation)
      return;

    setupAnimation = true;

    appearAnimation = new AnimationCurve(new Keyframe(0, 0.006855845f, 0, 1), new Keyframe(0.4441543f, 1.023405f, 0.8134587f, 0.8134587f), new Keyframe(0.4465424f, 1.0253f, 0.7730722f, 0.7730722f), new Keyframe(0.6250777f, 1.025882f, -0.05237545f, -0.05237545f), new Keyframe(0.8216585f, 0.9897562f, -0.1501635f, -0.1501635f), new Keyframe(1, 1, 0.3236896f, 0.3236896f));
    disappearAnimation = new AnimationCurve(new Keyframe(0, 0, 0f, 0f), new Keyframe(1, 1, 0f, 0f));

    // Only x and y of the configured endpoints are kept; z comes from the current position, so the
    // tween never moves the popup in depth.
    float z = this.gameObject.transform.localPosition.z;
    this.from = new Vector3(from.x, from.y, z);
    this.to = new Vector3(to.x, to.y, z);
  }

  public void Show(bool show) {
    SetupAnimation();

    gameObject.SetActive(true);

    if (show) {
      this.duration = 0.5f;
      this.animationCurve = appearAnimation;
    } else {
      this.duration = 0.35f;
      this.animationCurve = disappearAnimation;
    }
    Play(show);
  }

  public void setOnFinishedDelegate(OnFinished callback) {
    onFinished = callback;
  }
}
