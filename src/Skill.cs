/*
 * Skill data with derived presentation values: a group from rank, a bit flag from attribute and
 * group, and resource paths for icons, effect textures, type sprites and gesture hints.
 * MonsterStats combines these flags with SP costs to decide which skills are usable.
 */
using UnityEngine;

/// <summary>
/// monster skill
/// </summary>
public class Skill
{
    public int skill_id;
    public string name;
    public string skill_name;
    public int sp;
    // 1:物理攻撃、2:特殊攻撃
    public int type;
    public int skill_attack;
    public int attribute;
    public int range;
    public int probability = 100;
    public int rank;
    public string user_monster_id;
    public const int SKILL_TYPE_PHYSICS = 1;
    public const int SKILL_TYPE_MAGIC = 2;
    public const int RANGE_SKILL_MELEE = 1;
    public const int RANGE_SKILL_RANGE = 2;
    public const int k_MAX_SKILL = 5;

    /// <summary>
    /// Always derived from rank in steps of three: ranks 1-3 give 1, ranks 4-6 give 2 and ranks 7-9
    /// give 3. The empty setter discards any assignment.
    /// </summary>
    public int skill_group { get{return (this.rank - 1) / 3 + 1; } 
        set{} 
    }

    /// <summary>
    /// Each attribute gets four bits, offset by group: attribute 2 at rank 5 gives group 2 and a
    /// shift of 1*4+2=6, so the flag is 64.
    /// </summary>
    public int flag
    {
        get
        {
            return 1 << ((attribute - 1) * 4 + (skill_group));
        }
    }

    public const string DEFAULT_ICON = "skill";

    public string ResourceId { get{ return skill_id.ToString();} }

    /// <summary>
    /// Only range 0 maps to all; every other value, including 1 and 2, gives one.
    /// </summary>
    public string RangeSpriteName
    {
        get
        {
            switch (range)
            {
                case 0:
                    return "all";
                default:
                    return "one";
            }
        }
    }

	/// <summary>
	/// Debug text; the name label prints skill_name.
	/// </summary>
	public string Description()
	{
		var description
			= string.Format("Skill\n==========\nskill_id : {0}" +
			                "\nname : {1}" +
			                "\nsp : {2}" +
			                "\ntype : {3}" +
			                "\nskill_attack : {4}" +
			                "\nattribute : {5}" +
			                "\nrange : {6}" +
                            "\nrank : {7}\nskill_group : {8}", 
				             skill_id,
				             skill_name,
				             sp,
				             type,
				             skill_attack,
				             attribute,
				             range,
                             rank,
                             skill_group);

	    description += "\n==========";
		return description;
	}


    public string description;
	public int skill_level;
	public SkillLevel previous_skill_level;
	public SkillLevel next_skill_level;
	public int active;
	public int exp;
	public int exp_next_level;
	public int give_exp;
	public int se_probability;
	public StatusEffect status_effect;

    /// <summary>
    /// Joins the skill icon path with the id as formatted by Utility.StringNumber.
    /// </summary>
    public string Icon
    {
        get
        {
            string skillIconName = Utility.StringNumber(skill_id, 4);
            return DevelopmentSettings.sSkillIconPath + skillIconName;
        }
    }

    private bool isChecked = false;

    public bool skillCheckedStatus
    {
        set
        {
            isChecked = value;
        }
        get { return isChecked; }
    }

    /// <summary>
    /// Indexed by status_effect_id; entry 0 is empty so that each id lines up with its position.
    /// </summary>
    private static string[] k_spriteEffects =
            {
                string.Empty,       // nothing
              "burn",             // 1
              "shock",            // 2
              "fog",              // 3
              "blind",            // 4
              "poison",           // 5
              "stun",             // 6
              "sleep",            // 7
              "charm",            // 8
              "freeze",           // 9
              "petrify",          // 10
              "slow",             // 11
              "paralyze",         // 12
              "death",            // 13
              "chaos",            // 14
              "berserk",          // 15
              "cure",             // 16
              "revive",           // 17
              "invisible",        // 18
              "emp1",                 // 19
              "emp2",                 // 20
              "emp3",                 // 21
              "emp4",                 // 22 
              "suck",                 // 23
              "reverse",              // 24  Reflect
              "sacrifice",            // 25
              "purge",                // 26
              "charge"              // 27
            };

    /// <summary>
    /// An id past the table, an empty entry or a missing status effect gives an empty string with
    /// no path prefix.
    /// </summary>
    public string TextureSkillEffect
    {
        get
        {
            string texture = string.Empty;
            if (status_effect != null)
            {
                if (status_effect.status_effect_id < k_spriteEffects.Length)
                    texture = k_spriteEffects[status_effect.status_effect_id];
            }

            if (!string.IsNullOrEmpty(texture))
                texture = DevelopmentSettings.sStatusEffectPath + texture;

            return texture;
        }
    }

    private static string[] k_spriteType =
            {
                string.Empty,
              "icon_atk",
              "icon_m_atk",
            };

    /// <summary>
    /// Clamping keeps the index in range: a type of 0 or below gives the empty entry, and type 5
    /// gives the magic attack icon.
    /// </summary>
    public string SpriteSkillType
    {
        get
        {
            string sprite = string.Empty;
            sprite = k_spriteType[Mathf.Clamp(type, 0, 2)];

            return sprite;
        }
    }

    /// <summary>
    /// Attributes 1-7 pick a folder name, and any other attribute leaves just the base path. The
    /// group is then appended, so attribute 2 at rank 7 gives Texture/Gesture/water3.
    /// </summary>
    public string SkillHint
    {
        get
        {
            string hint = "Texture/Gesture/";
            switch (attribute)
            {
                case 1:
                    hint = hint + "fire";
                    break;
                case 2:
                    hint = hint + "water";
                    break;
                case 3:
                    hint = hint + "earth";
                    break;
                case 4:
                    hint = hint + "air";
                    break;
                case 5:
                    hint = hint + "light";
                    break;
                case 6:
                    hint = hint + "dark";
                    break;
                case 7:
                    hint = hint + "extra";
                    break;
            }
            hint = hint + skill_group;
            return hint;
        }
    }
}
