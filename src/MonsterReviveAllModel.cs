/*
 * Revive data: a list of per-monster HP and SP values, empty rather than null by default.
 */
using System.Collections.Generic;
public class MonsterReviveAllModel : Model
{
    public List<MonsterReviveModel> monsters = new List<MonsterReviveModel>();
}

public class MonsterReviveModel : Model
{
    public float current_hp;
    public float current_sp;
    public string user_monster_id;
}
