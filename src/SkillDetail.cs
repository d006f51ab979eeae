/*
 * Single-skill popup driven by the Popup component on the same object. ShowPopup shows the overlay
 * background and fills prefabSkill's SkillView before showing the popup; the close button, once
 * the popup is Ready, or a swipe up while touch isn't locked hides the overlay and then the popup.
 */
using UnityEngine;

public class SkillDetail : GUIController {
  private const string k_titleFormat = "[402b12]{0}[-]";

  public TouchComponent touchComponent;
  public UITexture monsterImage;
  public UITable tableSkill;
  public GameObject skillContainer;
  public GameObject buttonClose;
  public GameObject prefabSkill;

  private bool locked = false;

  public void Awake() {
    if (buttonClose != null) {
      UIEventListener.Get(buttonClose).onClick = OnButtonCloseClicked;
    }
  }

  public void ShowPopup(Skill skill) {
    if (skill != null) {
      ViewsManager.Instance.ShowOverlayBackground(true, true);
      ModifySkillView(skill, this.prefabSkill);
    }
    // A null skill still opens the popup, without showing the overlay or updating the view.
    InternalShow(true);
  }

  public void ModifySkillView(Skill skill, GameObject skillView) {
    var view = skillView.GetComponent<SkillView>();
    view.ShowSkill(skill);
    skillView.SetActive(true);
  }

  public void OnSwipeUp() {
    if (!this.locked) {
      InternalShow(false);
    }
  }

  private void InternalShow(bool show) {
    var popup = base.gameObject.GetComponent<Popup>();
    if (show) {
      popup.Show();
    }
    else {
      ViewsManager.Instance.HideOverlayBackground(true);
      popup.Hide(null);
    }
  }

  private void OnButtonCloseClicked(GameObject button) {
    var popup = base.gameObject.GetComponent<Popup>();
    // Clicks arriving before the popup is Ready are ignored.
    if (!popup.Ready) {
      return;
    }
    
    InternalShow(false);
  }
  
  public void LockTouch(bool lockTouch) {
    this.locked = lockTouch;
  }
}
