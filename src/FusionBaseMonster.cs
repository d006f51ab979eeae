/*
 * Shows the base monster picked for fusion: its avatar, up to five skill slots, and its current
 * and projected max level. Avatar and skill icons come either from a local load, whose callback
 * fills the texture later, or from GUIHelper with a placeholder. A five-slot dictionary tracks
 * which skill each slot holds. ClearBaseMonsterSkill must run first to create the empty slots.
 * SelectSkill and DeselectSkill then fill and empty those slots and keep the slot icons in step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FusionBaseMonster : MonoBehaviour
{
    public UITexture avatar;
    public UITexture[] skills;
    public UILabel maxlv;
    public UILabel gainMaxlv;
    public UITable table;
    public GameObject btnStart;

    // Start is called before the first frame update
    void Start()
    {

    }

    /// <summary>
    /// The skills array is indexed up to 4 here, so it needs five entries whatever the monster's
    /// skill count.
    /// </summary>
    public void DisplayBaseMonster(MonsterStats monster, FusionType fuionType = FusionType.home)
    {
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(monster.Icon, DevelopmentSettings.GetDefaultResourcePath("icon"), (url, data) =>
            {
                if (data != null)
                    avatar.mainTexture = data as Texture2D;
            });
        }
        else
        {
            GUIHelper.SetTexture(avatar.gameObject, "Monster_HeadShot",
                    monster.ResourceId, SetTexture.HeadShotPlaceHolder);
        }

        int numberSkillDisplay = monster.skills.Length;
        for (int i = 0; i < numberSkillDisplay; i++)
        {
            // The loop variable is shared by every iteration, so the callback, which can run after
            // the loop has finished, needs this per-iteration copy to reach the right slot.
            int index = i;
            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                ResourceManager.Load<Texture2D>(monster.skills[i].Icon, DevelopmentSettings.GetDefaultResourcePath("skill"), (url, data) =>
                {
                    if (data != null)
                    {
                        // In local mode the slot is enabled only once its icon arrives, so a
                        // failed load leaves the slot as it was.
                        skills[index].enabled = true;
                        skills[index].mainTexture = data as Texture2D;
                    }
                });
            }
            else
            {
                skills[i].enabled = true;
                GUIHelper.SetTexture(skills[i].gameObject, "SkillIcons",
                        monster.skills[i].ResourceId, SetTexture.SkillIconPlaceHolder);
            }
        }

        // Slots past the monster's skill count show the placeholder when inheriting and are hidden
        // for any other fusion type.
        for (int i = numberSkillDisplay; i < 5; i++)
        {
            if (fuionType == FusionType.inherit)
            {
                skills[i].enabled = true;
                skills[i].mainTexture = SetTexture.SkillIconPlaceHolder;
            }
            else
            {
                skills[i].enabled = false;
            }
        }
        
        // The table is laid out again because slots were just enabled or disabled.
        table.Reposition();
    }

    /// <summary>
    /// Each selected material adds its own max level, minus the limit break's initial max, plus the
    /// limit break's step. For example, base 50 with one material of 40, init 30 and up 5 gives 50
    /// + 10 + 5 = 65. The sum is capped at 150, and the loop stops once the cap is hit.
    /// </summary>
    public void DisplayGainLevel(MonsterStats monster, List<MonsterStats> selectedMonster, LimitBreakModel limit_break_master)
    {
        int gain_max_lv  = monster.max_level;
        int global_max_level = 150;
        foreach (MonsterStats m in selectedMonster)
        {
            gain_max_lv += m.max_level - limit_break_master.init_max_level + limit_break_master.up_max_level;
            if (gain_max_lv > global_max_level)
            {
                gain_max_lv = global_max_level;
                break;
            }
        }
        gainMaxlv.text = gain_max_lv.ToString();
        maxlv.text = monster.max_level.ToString();
    }

    /// <summary>
    /// Maps slot index 0 to 4 to the chosen skill's key, with null meaning the slot is free. It
    /// stays empty until ClearBaseMonsterSkill fills it.
    /// </summary>
    private Dictionary<int, string> dictSelectedSkill = new Dictionary<int, string>(5);

    public void ClearBaseMonsterSkill ()
    {
        dictSelectedSkill.Clear();
        for (int i = 0; i < 5; i++)
        {
            dictSelectedSkill.Add(i, null);
            skills[i].mainTexture = SetTexture.SkillIconPlaceHolder;
        }
    }

    /// <summary>
    /// Returns the slot the skill landed in. It returns -1 when the skill is already chosen, when
    /// every slot is full, or when the slots were never created, because then Values holds no null.
    /// </summary>
    public int SelectSkill (Skill skill, Texture texture)
    {
        // The result is assigned to a string, so this concatenates the owner id and the skill id
        // into one key per monster and skill.
        string resultSkillId = skill.user_monster_id + skill.skill_id;

        if (!dictSelectedSkill.Values.Contains(resultSkillId))
        {
            if (dictSelectedSkill.Values.Contains(null))
            {
                int position = FindKeyNull(dictSelectedSkill);
                if (position == -1)
                    return -1;

                dictSelectedSkill[position] = resultSkillId;
                skills[position].mainTexture = texture;
                return position;
            }
            else
            {
                return -1;
            }
        }
        return -1;
    }

    public void DeselectSkill(Skill skill)
    {
        // The emptied slot is not compacted, so the next SelectSkill can reuse it while the other
        // slots keep their positions.
        int position = FindKeyByValue(dictSelectedSkill, skill.user_monster_id + skill.skill_id);
        if (position == -1)
            return;

        dictSelectedSkill[position] = null;
        skills[position].mainTexture = SetTexture.SkillIconPlaceHolder;
    }

    /// <summary>
    /// Returns the first free slot in dictionary enumeration order, or -1 when none is free.
    /// </summary>
    private int FindKeyNull(Dictionary<int, string> dictionary)
    {
        foreach (KeyValuePair<int, string> p in dictionary)
        {
            if (p.Value == null) return p.Key;
        }
        return -1;
    }

    private int FindKeyByValue(Dictionary<int, string> dictionary, string value) {
        foreach (KeyValuePair<int, string> p in dictionary) {
            // value comes from a string concatenation and is never null, while a free slot's null
            // value simply fails to match.
            if (value.Equals(p.Value)) return p.Key;
        }
        return -1;
    }

    public void SetButtonTitle(string title)
    {
        // Looks up the child named title under the start button and sets the text of its label.
        btnStart.transform.Find("title").gameObject.GetComponent<UILabel>().text = title;
    }
}
