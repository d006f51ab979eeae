/*
 * Fills in a skill popup spawned by DungeonResultController. With animationType 0 and a monster
 * set, it lays the monster's current skill icons in a row on the skill bar and shows the newly
 * learned skill. Otherwise it shows an awaken skill's current and new icons. In both modes the
 * monster image is loaded and scaled last. All fields are read in Start, so they must be assigned
 * before the frame after instantiation.
 */
using UnityEngine;

public class DungeonSkillAnimation : MonoBehaviour
{
    public int animationType;
    public GameObject skillBar;
    public UITexture monsterTexture;
    public UITexture skillTexture;
    public UITexture awakenSkillTexture;
    public UILabel skillName;

    public AwakenSkill awakenSkillInfo;
    public Skill learningSkill;
    public MonsterStats monsterInfo;

    public NcCurveAnimation curveAnimation;

    void Start()
    {
        if (animationType == 0 && monsterInfo != null)
        {
            // The row uses 100-unit spacing, starting at -50 times the skill count. For example, 3
            // skills start at -150 and sit at -150, -50 and 50, leaving skillXPos at 150, the next
            // slot. Null entries are skipped without advancing the position.
            int skillCount = monsterInfo.skills.Length + 1;
            float skillXPos = (skillCount - 1) * -50;
            int skillIndex = 0;
            foreach (Skill skill in monsterInfo.skills)
            {
                if (skill == null)
                    continue;

                GameObject go = new GameObject();
                go.name = "Skill " + skillIndex++;
                go.transform.parent = skillBar.transform;
                UITexture texture = go.AddComponent<UITexture>();
                texture.shader = Shader.Find("Unlit/Transparent Colored");
                texture.transform.localScale = new Vector3(90f, 90f, 1f);
                texture.transform.localPosition = new Vector3(skillXPos, 0, 0);
                if (DevelopmentSettings.USE_LOCAL_RESOURCE)
                {
                    GUIHelper.SetUITexture(go, skill.Icon, Vector3.zero, false, false);
                }
                else
                {
                    GUIHelper.SetTexture(go, "SkillIcons", skill.ResourceId, SetTexture.SkillIconPlaceHolder);
                }
                skillXPos += 100;
            }

            // The final position becomes the value scale of curve 1, so that curve's output scales
            // with the end of the row.
            NcCurveAnimation.NcInfoCurve curveInfo=curveAnimation.GetCurveInfo(1);
            curveInfo.m_fValueScale=skillXPos;

            skillName.text = learningSkill.name;

            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                GUIHelper.SetUITexture(skillTexture.gameObject, learningSkill.Icon, Vector3.zero, false, false);
            }
            else
            {
                GUIHelper.SetTexture(skillTexture.gameObject, "SkillIcons", learningSkill.ResourceId, SetTexture.SkillIconPlaceHolder);
            }
            // The bar fades to full alpha over 0.2 s after a 2 s delay.
            if (skillBar != null) ShowSkillBar(2.0f);
        }
        else
        {
            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                GUIHelper.SetUITexture(skillTexture.gameObject, awakenSkillInfo.current_skill.Icon, Vector3.zero, false, false);
                GUIHelper.SetUITexture(awakenSkillTexture.gameObject, awakenSkillInfo.awaken_skill.Icon, Vector3.zero, false, false);
            }
            else
            {
                GUIHelper.SetTexture(skillTexture.gameObject, "SkillIcons", this.awakenSkillInfo.current_skill.ResourceId, SetTexture.SkillIconPlaceHolder);
                GUIHelper.SetTexture(awakenSkillTexture.gameObject, "SkillIcons", this.awakenSkillInfo.awaken_skill.ResourceId, SetTexture.SkillIconPlaceHolder);
            }
            skillName.text = this.awakenSkillInfo.awaken_skill.name;
        }

        // Set monster texture.
        GUIHelper.ScaleMonserTexture(monsterInfo, monsterTexture.gameObject);
        // The helper scales the texture first, and the large-monster factor then multiplies that
        // result.
        monsterTexture.gameObject.transform.localScale = monsterTexture.gameObject.transform.localScale * DevelopmentSettings.sMonsterScaleLarge;

        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            GUIHelper.SetUITexture(monsterTexture.gameObject, monsterInfo.LargeIcon, Vector3.zero, false, false);
        }
        else
        {
            GUIHelper.SetTexture(monsterTexture.gameObject, "Monster", monsterInfo.ResourceId, SetTexture.MonsterPlaceHolder);
        }
    }

    void ShowSkillBar(float delay)
    {
        iTween.FadeTo(skillBar, iTween.Hash("alpha", 1.0f, "time", 0.2f, "delay", delay));
    }

    void Update()
    {

    }
}
