/// <summary>
/// Serializable monster reward within PvP gifts, with its string id, name and level.
/// </summary>
[System.Serializable]
public class PvPGiftMonsterModel : Model
{
    public string monster_id;
    public string name;
    public int level;
}
