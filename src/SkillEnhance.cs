/*
 * Skill subtype that adds fields for enhancement results: gained experience and increases.
 */
using UnityEngine; 

/// <summary>
/// ResponseEnhance
/// </summary>
public class SkillEnhance : Skill
{
    public int gained_exp;
    public int up_level;
    public int up_skill_attack;
    public int up_se_probability;
}
