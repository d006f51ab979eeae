/*
 * Holds one monster's stats, skills and battle-time status effect state. AddStatusEffect stacks
 * modifiers and sets flag bits, and AddEffectTimer registers a timer per status id.
 * StatusEffectTimerUpdate advances those timers with Time.deltaTime; on expiry it removes the
 * effect object and entries and calls RemoveStatusEffect to undo the same modifiers.
 * ResetStatusEffect restores all multipliers and flags at once. Skill SP costs drive
 * LowestSPRequiredOfSkills, SPCanUseSkills and ActiveSkillsFlag.
 */
using System.Collections.Generic;
using UnityEngine;

///<summary>
///Monster data
///</summary>
public class MonsterStats : MonsterBase
{
    public const string DEFAULT_ICON = "icon";
    public const string DEFAULT_IMAGE = "monster";

    //character image size ( size * size )
    public int size;

    //character image offset ( position_x or position_y )
    public int offset;

    public int cut_in_size;

    //character level
    public int level;

    //name
    public string name;

    //rarity
    public int rarity;

    //leader monster flag
    public int is_leader;

    public float attack;   //physics attack power
    public float defense;   //physics defense power
    public float magic_attack;  // magic attack power
    public float magic_defense;   //  magic defense power
    public int luck;   //luck power(probability:PERCENT)
    public float speed;   //speed power(probability:PERCENT)

    //attribute status eg: fire, water, etc
    public int tolerance_fire;
    public int tolerance_water;
    public int tolerance_air;
    public int tolerance_earth;
    public int tolerance_light;
    public int tolerance_dark;
    public int gained_exp;
    public int total_exp;
    public MonsterLevel previous_level;

    public MonsterLevel current_level;

    //skill[]
    public Skill[] skills = new Skill[5];
    public Skill learn_skill;
    public AwakenSkill awaken_skill;
    public Skill[] learn_skills;

    public int active;

    /// <summary>
    /// Cache for LowestSPRequiredOfSkills; -1 means it has not been computed yet.
    /// </summary>
    private int lowest_sp = -1;

    ///<summary>
    ///Parent Gameobject
    ///</summary>
    public GameObject parent;

    /// <summary>
    /// One bit per status effect id, with the id masked to 0-31; AddStatusEffect sets it, and
    /// RemoveStatusEffect or ResetStatusEffect clears it.
    /// </summary>
    public int StatusEffectFlag;

    public int strength;

    /// <summary>
    /// Effect multipliers starting at 1; added effects shift them additively, except speed_eff,
    /// which is multiplied.
    /// </summary>
    public float se_attack = 1f;
    public float se_magic_attack = 1f;
    public float se_defense = 1f;
    public float se_magic_defense = 1f;
    public float current_speed = 1f;
    public float speed_eff = 1f;
    public float se_skill = 1f;
    /// <summary>
    /// One entry per attribute, indexed by attribute - 1, so effects need an attribute from 1 to 7.
    /// </summary>
    public float[] se_tolerance = new float[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f };

    /// <summary>
    /// Effect objects keyed by numeric status id; StatusEffectTimerUpdate removes an entry when its
    /// timer expires.
    /// </summary>
    public Dictionary<int, GameObject> status_effect = new Dictionary<int, GameObject>();
    /// <summary>
    /// For each status effect id, a bitmask of the attributes currently applying that effect.
    /// </summary>
    public int[] StatusEffectAttributeFlag = new int[CharacterAttack.STATUS_EFFECT_COUNT];



    #region NEW PARAMETER
    public bool limit_breakable;   // 限界突破達成したかどうか
    public int addtime;
    public bool in_deck;
    public bool inheritable;
    public int up_level;
    public int up_skill_attack;
    public int up_se_probability;
    public int max_level;
    public int gained_max_level;
    public int updttime;
    #endregion

    /// <summary>
    /// Timers keyed by the string status_id, one per effect, so a repeated effect refreshes its
    /// timer rather than stacking.
    /// </summary>
    public Dictionary<string, EffectTimer> status_effect_timer = new Dictionary<string, EffectTimer>();
    public Vector3 position = new Vector3(1f, 1f, 1f);

    /// <summary>
    /// Computed once as the minimum sp over all skill slots and then cached, so later changes to
    /// skills are not picked up. Skills costing 10, 25 and 5 give 5.
    /// </summary>
    public int LowestSPRequiredOfSkills
    {
        get
        {
            if (lowest_sp < 0)
            {
                lowest_sp = skills[0].sp;
                if (skills.Length > 1)
                {
                    for (int i = 1; i < skills.Length; ++i)
                    {
                        if (lowest_sp > skills[i].sp)
                        {
                            lowest_sp = skills[i].sp;
                        }
                    }
                }
            }

            return lowest_sp;
        }
    }

    /// <summary>
    /// True when current_sp covers the cost of the cheapest skill.
    /// </summary>
    public bool SPCanUseSkills()
    {
        return current_sp >= LowestSPRequiredOfSkills;
    }

    /// <summary>
    /// ORs together the flag of every affordable skill, or of every skill when all is true. With
    /// current_sp 20, a fire group-1 skill at 10 SP (flag 2) and a water group-2 skill at 30 SP
    /// (flag 64) give 2.
    /// </summary>
    public int ActiveSkillsFlag(bool all = false)
    {
        int flag = 0;

        foreach (Skill skill in skills)
        {
            if (all || current_sp >= skill.sp)
            {
                flag |= skill.flag;
            }
        }

        return flag;
    }

    /// <summary>
    /// Elapsed time for one applied status effect, plus the skill that caused it.
    /// </summary>
    public class EffectTimer
    {
        public float timerCounter = 0;
        public string status_id;
        public Skill skill;

        /// <summary>
        /// int.TryParse overwrites result, so a non-numeric id gives 0, not -1.
        /// </summary>
        public int statusID
        {
            get
            {
                int result = -1;
                int.TryParse(status_id, out result);
                return result;
            }
        }
    }

    /// <summary>
    /// An existing timer for the same id is reused: it takes the new skill and restarts from zero.
    /// </summary>
    public void AddEffectTimer(EffectTimer effectTimer)
    {
        if (status_effect_timer.ContainsKey(effectTimer.status_id))
        {
            EffectTimer ef = status_effect_timer[effectTimer.status_id];
            ef.skill = effectTimer.skill;
            ef.timerCounter = 0;
        }
        else
        {
            status_effect_timer.Add(effectTimer.status_id, effectTimer);
            effectTimer.timerCounter = 0;
        }
    }

    public void StatusEffectTimerUpdate()
    {
        // The keys are copied because entries are removed inside the loop, and changing a
        // Dictionary while enumerating it throws.
        List<string> keys = new List<string>(status_effect_timer.Keys);
        float deltaTime = Time.deltaTime;
        foreach (string key in keys)
        {
            EffectTimer eft = status_effect_timer[key];

            eft.timerCounter += deltaTime;
            // Berserk, charge and reverse still accumulate time but never expire here.
            if (eft.skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_BERSERK || eft.skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_CHARGE || eft.skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_REVERSE)
                continue;

            // se_duration is in milliseconds and divided as a float, so 2500 gives 2.5 seconds.
            if (eft.timerCounter >= (eft.skill.status_effect.se_duration / 1000f))
            {
                // Removal runs in this order: the effect object, both dictionary entries, then the
                // stat modifiers; poison also clears its rate through CharacterAttack.
                Common.DestroyStatusEffect(this, eft.statusID);
                status_effect.Remove(eft.statusID);
                status_effect_timer.Remove(eft.status_id);
                RemoveStatusEffect(eft.skill.status_effect, eft.skill.attribute);
                if (eft.skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_POISION)
                {
                    CharacterAttack.RemovePoisonRate(this);
                }
            }
        }
    }

    /// <summary>
    /// True if the level rose or the next-level rate grew, so moving from level 5 at 40 to level 5
    /// at 55 counts.
    /// </summary>
    public bool ExpChanged
    {
        get
        {
            return (current_level.level > previous_level.level || current_level.next_level_exp_rate > previous_level.next_level_exp_rate);
        }
    }

    /// <summary>
    /// Copies this monster's user_monster_id into every skill slot.
    /// </summary>
    public void setUserMonsterIdToSkill()
    {
        foreach (Skill sk in skills)
        {
            sk.user_monster_id = user_monster_id;
        }
    }

    /// <summary>
    /// Divides by 1000, so a speed of 1500 gives 1.5.
    /// </summary>
    public float MilisecondSpeed
    {
        get { return speed / 1000f; }
    }

    public bool HasLearnSkill
    {
        get
        {
            return learn_skills != null && learn_skills.Length > 0;
        }
    }

    public bool HasAwakenSkill
    {
        get
        {
            return awaken_skill != null;
        }
    }

    public string Description()
    {
        string description
            = string.Format("Monster\n======================================\nmonster_id : {0}" +
                            "\nuser_monster_id : {1}" +
                            "\nsize : {2}" +
                            "\nlevel : {3}\nname : {4}\nis_leader : {5}" +
                            "\nhp : {6}\nattack : {7}" +
                            "\ndefense : {8}\nmagic_attack : {9}\nmagic_defense : {10}" +
                            "\nluck : {11}\nspeed : {12}\ntolerance_fire : {13}" +
                            "\ntolerance_water : {14}\ntolerance_air : {15}" +
                            "\ntolerance_earth : {16}\ntolerance_light : {17}" +
                            "\ntolerance_dark : {18}\ncurrent_hp : {19}" +
                            "\ncurrent_sp : {20}\nsp : {21}\nposition:{22}\n",
                            monster_id,
                            user_monster_id,
                            size,
                            level,
                            name,
                            is_leader,
                            hp,
                            attack,
                            defense,
                            magic_attack,
                            magic_defense,
                            luck,
                            speed,
                            tolerance_fire,
                            tolerance_water,
                            tolerance_air,
                            tolerance_earth,
                            tolerance_light,
                            tolerance_dark,
                            current_hp,
                            current_sp,
                            sp,
                            position);

        foreach (Skill skill in skills)
        {
            description += "\n" + skill.Description();
        }

        description += string.Format("\n======================================");
        return description;
    }

    /// <summary>
    /// Leaves current_speed and the status_effect entries untouched; the attribute flags get a
    /// fresh zeroed array.
    /// </summary>
    public void ResetStatusEffect()
    {
        se_attack = 1;
        se_magic_attack = 1;
        se_defense = 1;
        se_magic_defense = 1;
        speed_eff = 1;
        se_skill = 1;
        for (int j = 0; j < 7; j++)
        {
            se_tolerance[j] = 1;
        }

        StatusEffectFlag = 0;
        StatusEffectAttributeFlag = new int[CharacterAttack.STATUS_EFFECT_COUNT];
    }


    /// <summary>
    /// Mirrors AddStatusEffect. For attribute-bound effects, the main bit clears only when no
    /// attribute still applies the effect: poison from attributes 1 and 2 holds bits 6, and
    /// removing attribute 1 leaves 4, so the flag stays set.
    /// </summary>
    public void RemoveStatusEffect(StatusEffect status_effect, int attribute)
    {
        if (CharacterAttack.IsStatusEffectAttribute(status_effect.status_effect_id))
        {
            if ((StatusEffectAttributeFlag[status_effect.status_effect_id] & (1 << attribute)) != 0)
                StatusEffectAttributeFlag[status_effect.status_effect_id] &= ~(1 << (attribute & 31));

            if (StatusEffectAttributeFlag[status_effect.status_effect_id] == 0)
                StatusEffectFlag &= ~(1 << (status_effect.status_effect_id & 31));

        }
        else
            StatusEffectFlag &= ~(1 << (status_effect.status_effect_id & 31));

        // The additive fields are subtracted, so repeated applications unwind one at a time.
        se_skill -= status_effect.se_skill;
        se_attack -= status_effect.se_attack;
        se_defense -= status_effect.se_defense;
        se_tolerance[attribute - 1] -= status_effect.se_tolerance;
        // An se_speed of 0 is skipped here and in AddStatusEffect, which avoids division by zero
        // and keeps the multiply and divide paired.
        if (status_effect.se_speed != 0)
            speed_eff /= status_effect.se_speed;
    }

    public void AddStatusEffect(StatusEffect status_effect, int attribute)
    {
        // The main bit is set every time; attribute-bound effects also record which attribute
        // applied them.
        this.StatusEffectFlag |= 1 << (status_effect.status_effect_id & 31);

        if (CharacterAttack.IsStatusEffectAttribute(status_effect.status_effect_id))
            this.StatusEffectAttributeFlag[status_effect.status_effect_id] |= (1 << (attribute & 31));

        se_skill += status_effect.se_skill;
        se_attack += status_effect.se_attack;
        se_defense += status_effect.se_defense;
        // attribute must be 1-7 to index the seven tolerance entries.
        se_tolerance[attribute - 1] += status_effect.se_tolerance;
        if (status_effect.se_speed != 0)
            speed_eff *= status_effect.se_speed;
    }
}
