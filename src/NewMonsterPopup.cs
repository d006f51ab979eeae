/*
 * Holds public references for a new-monster popup: the monster texture, labels for name, level,
 * SP, HP and attack and defense stats, star sprites, a close button and a btnCloseClick delegate.
 */
using UnityEngine;

public class NewMonsterPopup : GUIController {
  public GameObject closeNewMonsterButton;

  public VoidDelegate btnCloseClick;

  public UITexture monster;
  public UILabel lblLV;
  public UILabel lblSP;
  public UILabel lblHP;
  public UILabel lblMonsterName;
  public UILabel lblAttack;
  public UILabel lblDefense;
  public UILabel lblMagicAttack;
  public UILabel lblMagicDefense;
  public UISprite[] stars;

  // Use this for initialization
  void Start() {

  }

  // Update is called once per frame
  void Update() {

  }

  public delegate void VoidDelegate(GameObject go);
}
