/*
 * Holds public references to a holdup popup, its cancel and continue buttons, and a btnCloseClick
 * delegate taking a GameObject.
 */
using UnityEngine;

public class HoldupPopup : GUIController {
  public GameObject holdupPopup;
  public GameObject cancelHoldupButton;
  public GameObject continueHoldUpButton;

  public VoidDelegate btnCloseClick;

  // Use this for initialization
  void Start() {
  }

  void Update() {
  }

  public void OnSwipeUp() {
  }

  public delegate void VoidDelegate(GameObject go);
}
