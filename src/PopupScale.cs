/*
 * Scale tween implementing IPopupAnimation: showing grows the popup from 0.001 to full size over
 * 0.5 s on a curve that overshoots 1 before settling, and hiding plays in reverse over 0.25 s on a
 * curve whose slope is 2 at its end, so the shrink starts fast. Curves are built once, on the
 * first Show.
 */
using UnityEngine;

[AddComponentMenu("Zero/UI/Popup scale")]
public class PopupScale : TweenScale, IPopupAnimation {
  AnimationCurve appearAnimation;
  AnimationCurve disappearAnimation;
  bool setupAnimation = false;

  public void SetupAnimation() {

    if (setupAnimation)
      return;

    setupAnimation = true;

    appearAnimation = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.6776219f, 1.081104f, 0.653495f, 0.653495f), new Keyframe(1f, 1f, 0, 0));
    disappearAnimation = new AnimationCurve(new Keyframe(0, 0, 0f, 0f), new Keyframe(1, 1, 2f, 2f));

    float z = this.gameObject.transform.localPosition.z;
    this.from = new Vector3(from.x, from.y, z);
    this.to = new Vector3(to.x, to.y, z);
  }

  public void Show(bool show) {
    SetupAnimation();

    gameObject.SetActive(true);

    if (show) {
      this.duration = 0.5f;
      // Endpoints are reset on every show, so a later hide shrinks from 1 back toward 0.001.
      this.from = new Vector3(0.001f, 0.001f, 1);
      this.to = new Vector3(1, 1, 1);
      this.animationCurve = appearAnimation;
    } else {
      this.duration = 0.25f;
      this.animationCurve = disappearAnimation;
    }
    Play(show);
  }

  public void setOnFinishedDelegate(OnFinished callback) {
    onFinished = callback;
  }
}
