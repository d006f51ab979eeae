/// <summary>
/// Effect modifiers: the additive fields default to 0 and the speed multiplier to 1, so the
/// defaults are neutral.
/// </summary>
public class StatusEffect
{
    public int status_effect_id;
	public int se_duration;
	public int se_time;
	public float se_attack = 0;
	public float se_defense = 0 ;
	public float se_skill = 0 ;
	public float se_tolerance = 0;
	public float se_speed = 1;
}
