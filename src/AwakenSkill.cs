/// <summary>
/// Data models for skill awakening: a monster's current and awakened skill pair, per-monster awaken
/// choices, and a dungeon-level confirmation batch.
/// </summary>
public class AwakenSkill : Model
{
    public Skill current_skill;
	public Skill awaken_skill;
}

public class MonsterAwakenSkill : Model
{
    public string user_monster_id;
    public int current_skill_id;
    public int awaken_skill_id;
    public int awaken_accept = 0;
}

public class AwakenSkillConfirmation : Model
{
    public int dungeon_id;
    public int level;
    public MonsterAwakenSkill[] monsters;
}
