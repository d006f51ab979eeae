using UnityEngine;

/// <summary>
/// Swipe-up forwards to closeOverLayPopup with this object when it is set.
/// </summary>
public class PumpkinTransition : GUIController {
  public GameObject overLayPopup;
  public GameObject transitionObove;
  public GameObject transitionScene;

  public VoidDelegate closeOverLayPopup;

  // Use this for initialization
  void Start() {
  }

  // Update is called once per frame
  void Update() {
  }

  public void OnSwipeUp() {
    if (closeOverLayPopup != null) {
      closeOverLayPopup(gameObject);
    }
  }

  public delegate void VoidDelegate(GameObject go);
}
