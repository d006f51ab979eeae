/*
 * Alpha tween implementing IPopupAnimation: Show activates the object, sets the fade endpoints and
 * plays forward to show or in reverse to hide, and setOnFinishedDelegate sets the tween's
 * completion callback.
 */
using UnityEngine;

[AddComponentMenu("Zero/UI/Popup alpha")]
public class PopupAlpha : TweenAlpha, IPopupAnimation {
  AnimationCurve appearAnimation;
  AnimationCurve disappearAnimation;
  bool setupAnimation = false;

  public void SetupAnimation() {

    if (setupAnimation)
      return;

    setupAnimation = true;
  }

  public void Show(bool show) {
    SetupAnimation();

    gameObject.SetActive(true);

    if (show) {
      from = 1f;
      to = 1f;
    } else {
      from = 0f;
      to = 1f;
    }

    Play(show);
  }

  public void setOnFinishedDelegate(OnFinished callback) {
    onFinished = callback;
  }
}
