/*
 * Fills one skill row. With isActive true, ShowSkill shows the hint image, name, level, SP,
 * description, a target marker chosen by range, the status-effect texture, the type sprite and the
 * icon; with false it keeps name, level and SP, blanks the description, hides the hint, markers,
 * effect and type, and shows skillDefault as the icon.
 */
using System;
using UnityEngine;

public class SkillView : GUIController {
  public UITexture skillIcon;
  public UILabel skillName;
  public UILabel skillLevel;
  public UILabel skillSP;
  public UILabel skillDescription;
  public Texture2D skillDefault;
  public UISprite singleTarget;
  public UISprite allTarget;
  public UITexture skillStatusEffect;
  public UISprite skillType;
  public bool isMultipleLine;
  public UITexture skillHint;

  public void ShowSkill(Skill skill, bool isActive = true) {
    if (isActive) {
      this.skillHint.gameObject.SetActive(true);
      // Resources.Load returns null when nothing exists at skill.SkillHint, and the as cast keeps
      // it null, so mainTexture becomes null.
      this.skillHint.mainTexture =
        Resources.Load(skill.SkillHint) as Texture2D;      
    }
    else {
      this.skillHint.gameObject.SetActive(false);
    }

    if (isActive) {
      this.skillName.text = skill.skill_name;
      this.skillLevel.text = skill.skill_level.ToString();
      this.skillSP.text = skill.sp.ToString();
      this.skillDescription.text = skill.description;
      // Range 1 shows only the single-target marker and 0 only the all-target one; any other value
      // hides both.
      this.singleTarget.gameObject.SetActive(skill.range == 1);
      this.allTarget.gameObject.SetActive(skill.range == 0);

      GUIHelper.SetUITexture(this.skillStatusEffect.gameObject, skill.TextureSkillEffect, Vector3.one * 50.0f);
      this.skillStatusEffect.gameObject.SetActive(true);

      this.skillType.spriteName = skill.SpriteSkillType;
      this.skillType.gameObject.SetActive(true);


      if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
        // Null data from the load falls back to skillDefault.
        ResourceManager.Load<Texture2D>(skill.Icon, delegate(string url, object data) {
          if (data != null) {
            skillIcon.mainTexture = (Texture2D)data;
          }
          else {
            skillIcon.mainTexture = skillDefault;
          }
        });
      }
      else {
        GUIHelper.SetTexture(skillIcon.gameObject, "SkillIcons", skill.ResourceId, SetTexture.SkillIconPlaceHolder);
      }
    } else {
      this.skillName.text = skill.skill_name;
      this.singleTarget.gameObject.SetActive(false);
      this.allTarget.gameObject.SetActive(false);
      this.skillDescription.text = String.Empty;
      this.skillLevel.text = skill.skill_level.ToString();
      this.skillSP.text = skill.sp.ToString();
      this.skillStatusEffect.gameObject.SetActive(false);
      this.skillType.gameObject.SetActive(false);
      skillIcon.mainTexture = skillDefault;
    }
  }
}
