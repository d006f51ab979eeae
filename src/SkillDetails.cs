/*
 * Start copies skillInfo into the widget: name, description, level and SP labels, the icon texture
 * and the range sprite; skillInfo must be assigned before Start runs.
 */
using System;
using UnityEngine;

public class SkillDetails : MonoBehaviour {
  public Skill skillInfo;
  public UILabel nameLabel;
  public UITexture iconTexture;
  public UILabel descriptionLabel ;
  public UILabel levelLabel;
  public UILabel spLabel;
  public UISprite typeIconSprite;
  public UISprite rangeIconSprite;

  // Use this for initialization
  void Start() {
    SetLabelText(nameLabel, skillInfo.name);
    SetLabelText(descriptionLabel, skillInfo.description);
    SetLabelText(levelLabel, skillInfo.skill_level.ToString());
    SetLabelText(spLabel, skillInfo.sp.ToString());
    SetSkillIcon(skillInfo);
    SetSkillTypeIcon(skillInfo);
    SetSkillRangeIcon(skillInfo);
  }

  private void SetLabelText(UILabel label, string text) {
    // Null or empty text leaves the label's existing text in place rather than blanking it.
    if (String.IsNullOrEmpty(text)) {
      return;
    }
    label.text = text;
  }

  private void SetSkillIcon(Skill skill) {
    GUIHelper.SetUITexture(iconTexture.gameObject, skill.Icon, Vector3.zero, false);
  }

  private void SetSkillTypeIcon(Skill skill) {
  }

  private void SetSkillRangeIcon(Skill skill) {
    rangeIconSprite.spriteName = skill.RangeSpriteName;
  }

  // Update is called once per frame
  void Update() {

  }
}
