/*
 * Sell confirmation popup: Start wires No to hide the popup, disables Yes, and shows a head-shot
 * avatar for each selected monster. Close deactivates and destroys the object before running
 * CloseCallback, if set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SellMonsterPopup : Popup {

  public UIButton btnYes;
  public UIButton btnNo;
  public UILabel txtConfirm;
  public List<GameObject> monsterAvatar;
  public List<UITexture> monstersTexture;
  public List<MonsterStats> selectedmonsters;
  public Action CloseCallback;
  // Use this for initialization
  private void Start() {
    UIEventListener.Get(btnNo.gameObject).onClick = delegate {
      Hide(null);
    };

    GUIHelper.EnableWidgetButton(btnYes.gameObject, false);

    int i = 0;
    // The i-th selected monster fills monsterAvatar[i], so monsterAvatar needs at least as many
    // entries as selectedmonsters.
    foreach ( MonsterStats m in selectedmonsters) {
      GameObject g = monsterAvatar[i];
      GUIHelper.SetTexture(g.GetComponent<UITexture>().gameObject, "Monster_HeadShot", m.ResourceId, SetTexture.HeadShotPlaceHolder);
      g.SetActive(true);

      ++i;
    }
  }

  // Update is called once per frame
  private void Update() {
  }

  protected override void Close() {
    gameObject.SetActive(false);
    Destroy(this.gameObject);
    if (CloseCallback != null) {
      CloseCallback();
    }
  }
}
