/*
 * A swipe up on the diary item detail popup raises btnCloseClick with the popup's own GameObject,
 * if a handler is set.
 */
using UnityEngine;

public class DiaryItemDetailPopup : GUIController {
  public VoidDelegate btnCloseClick;

  void Start() {
  }

  // Update is called once per frame
  void Update() {
  }

  public void OnSwipeUp() {
    if (btnCloseClick != null) {
      btnCloseClick(gameObject);
    }
  }

  public delegate void VoidDelegate(GameObject go);
}
