/// <summary>
/// Represent used character skills in level.
/// </summary>
public class SkillLevel : Model 
{    
    public int next_skill_level_exp_rate; // be used to show % in UI, value: 0-99.
    public int skill_level;

    /// <summary>
    /// Converts the 0-99 rate to a fraction, e.g. 45 gives 0.45.
    /// </summary>
    public float ExpPercent
    {
        get
        {
            return next_skill_level_exp_rate * 1f / 100f;
        }
    }
}
