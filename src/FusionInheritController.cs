/*
 * Shows the base monster for skill inheritance in five skill cells and tracks which inherited
 * skill fills each cell. The avatar is drawn through the FusionBaseMonster on baseMonsterObject,
 * while skills go to FusionSkillControl cells. Selection uses a five-slot dictionary in which null
 * marks a free slot. ClearBaseMonsterSkill creates the empty slots. SelectSkill and DeselectSkill
 * then fill and empty them, switching each cell between its skill image and its empty frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FusionInheritController : MonoBehaviour
{
    FusionBaseMonster componentBaseMonster;
    public GameObject baseMonsterObject;
    public FusionSkillControl[] skillCell = new FusionSkillControl[5];

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Cells up to the skill count show the skill image and the rest show the empty frame; every
    /// one of the five cells is then activated.
    /// </summary>
    public void DisplayBaseMonster(MonsterStats monster)
    {
        // The component is fetched again on each call, because the avatar widget belongs to it.
        componentBaseMonster = baseMonsterObject.GetComponent<FusionBaseMonster>();
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(monster.Icon, DevelopmentSettings.GetDefaultResourcePath("icon"), (url, data) =>
            {
                if (data != null)
                    componentBaseMonster.avatar.mainTexture = data as Texture2D;
            });
        }
        else
        {
            GUIHelper.SetTexture(componentBaseMonster.avatar.gameObject, "Monster_HeadShot",
                    monster.ResourceId, SetTexture.HeadShotPlaceHolder);
        }

        int numberSkillDisplay = monster.skills.Length;
        for (int i = 0; i < 5; i++)
        {
            // Copy of the loop index for the load callback, which can run after the loop has moved
            // on.
            int index = i;
            if (i < numberSkillDisplay)
            {
                if (DevelopmentSettings.USE_LOCAL_RESOURCE)
                {
                    ResourceManager.Load<Texture2D>(monster.skills[i].Icon, DevelopmentSettings.GetDefaultResourcePath("skill"), (url, data) =>
                    {
                        if (data != null)
                        {
                            // In local mode the skill image appears only once the icon loads,
                            // while the GUIHelper path shows it at once with the placeholder
                            // argument.
                            skillCell[index].imageSkill.SetActive(true);
                            skillCell[index].skillImage.mainTexture = data as Texture2D;
                        }
                    });
                }
                else
                {
                    GUIHelper.SetTexture(skillCell[i].skillImage.gameObject, "SkillIcons",
                            monster.skills[i].ResourceId, SetTexture.SkillIconPlaceHolder);
                    skillCell[i].imageSkill.SetActive(true);
                }
            }
            else
            {
                skillCell[i].imageFrame.SetActive(true);
            }

            skillCell[i].gameObject.SetActive(true);
        }
    }

    private Dictionary<int, string> dictSelectedSkill = new Dictionary<int, string>(5);

    public void ClearBaseMonsterSkill()
    {
        dictSelectedSkill.Clear();
        for (int i = 0; i < 5; i++)
        {
            dictSelectedSkill.Add(i, null);
            skillCell[i].DisableImage();
        }
    }

    /// <summary>
    /// Returns the filled slot, or -1 when the skill is a duplicate, the slots are full, or
    /// ClearBaseMonsterSkill has not run.
    /// </summary>
    public int SelectSkill(Skill skill, Texture texture)
    {
        // The owner id and the skill id are concatenated into the key stored as the slot value.
        string resultSkillId = skill.user_monster_id + skill.skill_id;

        if (!dictSelectedSkill.Values.Contains(resultSkillId))
        {
            if (dictSelectedSkill.Values.Contains(null))
            {
                int position = FindKeyNull(dictSelectedSkill);
                if (position == -1)
                    return -1;

                dictSelectedSkill[position] = resultSkillId;
                skillCell[position].EnableImage(texture);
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
        int position = FindKeyByValue(dictSelectedSkill, skill.user_monster_id + skill.skill_id);
        if (position == -1)
            return;

        dictSelectedSkill[position] = null;
        // The cell goes back to its empty frame, and the other slots keep their positions.
        skillCell[position].imageFrame.SetActive(true);
        skillCell[position].imageSkill.SetActive(false);
    }

    private int FindKeyNull(Dictionary<int, string> dictionary)
    {
        foreach (KeyValuePair<int, string> p in dictionary)
        {
            if (p.Value == null) return p.Key;
        }
        return -1;
    }

    /// <summary>
    /// value is a concatenation result and never null, and null slot values do not match it.
    /// </summary>
    private int FindKeyByValue(Dictionary<int, string> dictionary, string value) {
        foreach (KeyValuePair<int, string> p in dictionary) {
            if (value.Equals(p.Value)) return p.Key;
        }
        return -1;
    }
}
