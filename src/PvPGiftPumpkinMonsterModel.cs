/// <summary>
/// Serializable monster record nested in a pumpkin reward, with its level and full combat stats.
/// </summary>
[System.Serializable]
public class PvPGiftPumpkinMonsterModel : Model
{
    public string monster_id;
    public string name;
    public int level;
    public int hp;
    public int sp;
    public int attack;
    public int magic_attack;
    public int defense;
    public int magic_defense;
}
