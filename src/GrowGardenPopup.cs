using UnityEngine;

public class GrowGardenPopup : GUIController {
  public GameObject oneHourButton;
  public GameObject eightHourButton;

  public VoidDelegate btnCloseClick;

  // Use this for initialization
  void Start() {
  }

  // Update is called once per frame
  void Update() {
  }

  /// <summary>
  /// Calls the close delegate with null rather than the popup's object.
  /// </summary>
  public void OnSwipeUp() {
    Debug.Log(" swipe up");
    if (btnCloseClick != null) {
      btnCloseClick(null);
    }
  }

  public delegate void VoidDelegate(GameObject go);
}
