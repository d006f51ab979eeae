/*
 * Fills one cell of a monster list with avatar, name, level over max level, HP, SP, rarity stars
 * and up to five skill icons with their levels. A local mode loads icons from default resource
 * paths; the other mode goes through GUIHelper.SetTexture with placeholders. Dead monsters get a
 * greyscale shader on the avatar and skills in local mode, and the dead flag is passed through in
 * the other mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectMonsterCell : MonoBehaviour {
    #region serializable field
    /// <summary>
    /// skills, level_skills and level_progress_texture are indexed 0 to 4, so each needs five
    /// entries.
    /// </summary>
    public List<UITexture> skills;
    public UILabel monsterName;
    public UILabel level;
    public UILabel hp;
    public UILabel sp;
    public UILabel[] level_skills;
    public UISprite[] level_progress_texture;
    public UISprite[] stars;

    public UISlicedSprite background;
    public UITexture avatar;
    #endregion

    #region data
    /// <summary>
    /// ShowMonsterDetail does not set this.
    /// </summary>
    public MonsterStats monster;

    #endregion

    #region Event Handler

    #endregion

    #region GUI functions
    public void ShowMonsterDetail(MonsterStats monsterModel, Texture2D texSkillDefault)
    {
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            // In local mode the avatar is set inside the load callback, and a missing texture
            // leaves the previous image in place.
            ResourceManager.Load<Texture2D>(monsterModel.Icon, DevelopmentSettings.GetDefaultResourcePath("icon"),
                                            delegate(string url, object data)
            {
                if (data != null)
                {
                    Texture2D texture = (Texture2D)data;

                    if (monsterModel.IsDead)
                    {
                        avatar.shader = GUIHelper.GetGreyScaleShader();
                    }
                    else
                    {
                        avatar.shader = GUIHelper.GetTransparentColorShader();
                    }
                    avatar.mainTexture = texture;
                }
            });
        }
        else
        {
            GUIHelper.SetTexture(avatar.gameObject, "Monster_HeadShot",
                monsterModel.ResourceId, SetTexture.HeadShotPlaceHolder, monsterModel.IsDead);
        }

        monsterName.text = monsterModel.name;
        // Level over max level, e.g. level 12 with max_level 50 gives "12/50".
        level.text = "" + monsterModel.level + "/" + monsterModel.max_level;
        // HP and SP show only the maximum values, unlike the deck panel's current/max form.
        hp.text = "" + monsterModel.hp;
        sp.text = "" + monsterModel.sp;
        GUIHelper.SetMonsterRarity(stars, monsterModel.rarity);

        int nSkill = monsterModel.skills.Length;
        for (int i = 0; i < 5; i++)
        {
            // Slots past the monster's skill count hide the icon, its level label and its progress
            // sprite.
            if (i >= nSkill)
            {
                skills[i].gameObject.SetActive(false);
                level_skills[i].enabled = false;
                level_progress_texture[i].enabled = false;
            }
            else
            {
                skills[i].pivot = UIWidget.Pivot.Left;
                int level = 0;

                if (DevelopmentSettings.USE_LOCAL_RESOURCE)
                {
                    Texture2D skillicon = texSkillDefault;
                    if (i < nSkill)
                    {
                        // Resources.Load returns null when nothing exists at the path, which
                        // triggers the default skill icon fallback below.
                        skillicon = Resources.Load(monsterModel.skills[i].Icon) as Texture2D;
                        if (skillicon == null)
                        {
                            skillicon = Resources.Load(DevelopmentSettings.GetDefaultResourcePath("skill")) as Texture2D;
                        }
                
                        if (monsterModel.IsDead)
                        {
                            skills[i].shader = GUIHelper.GetGreyScaleShader();
                        }
                        else
                        {
                            skills[i].shader = GUIHelper.GetTransparentColorShader();
                        }

                        level = monsterModel.skills[i].skill_level;

                        skills[i].gameObject.SetActive(true);
                        skills[i].mainTexture = skillicon;
                    }
                    else
                    {
                        skills[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if(i < nSkill)
                    {
                        GUIHelper.SetTexture(skills[i].gameObject, "SkillIcons", 
                            monsterModel.skills[i].ResourceId,
                            SetTexture.SkillIconPlaceHolder,
                            monsterModel.IsDead);
                        level = monsterModel.skills[i].skill_level;
                    }
                }
                // A level of zero or less is shown as "?".
                level_skills[i].text = level > 0 ? "" + level : "?";
                if (i < nSkill)
                {
                    // The level label is tinted by the skill's attribute and re-enabled together
                    // with its progress sprite, since earlier calls may have hidden them.
                    level_skills[i].color = GameResourceDictionary.getInstance().ColorFromSkillAttribute(monsterModel.skills[i].attribute);
                    level_skills[i].enabled = true;
                    level_progress_texture[i].enabled = true;
                }
            }
        }
    }



	#endregion
}
