/*
 * Once the popup is Ready, a left-button release above or below an 810-unit band centred
 * vertically on screen hides and destroys it.
 */
using UnityEngine;

public class RewardPopup : Popup {

  const int HEIGHT = 810;
  Vector3 mousePosition = Vector3.zero;

  void Update() {
    if (Ready && Input.GetMouseButtonUp(0)) {
      this.mousePosition = Input.mousePosition;
      this.mousePosition.y = this.mousePosition.y * ViewsManager.Instance.popupUIRoot.pixelSizeAdjustment;
      float height = (float)Screen.height * ViewsManager.Instance.popupUIRoot.pixelSizeAdjustment;
      // E.g. a screen height of 1000 gives margin 95, so the band runs from 95 to 905.
      float margin = (height - (float)HEIGHT) / 2.0f;
      if (this.mousePosition.y < margin || this.mousePosition.y > (float)HEIGHT + margin) {
        Hide(null);
        Destroy(this.gameObject);
      }
    }
  }
}
