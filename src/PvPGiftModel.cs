/// <summary>
/// Serializable PvP reward entry with name, type and count, plus an optional monster or pumpkin.
/// </summary>
[System.Serializable]
public class PvPGiftModel : Model
{
    public string name;
    public int type;
    public int number;

    public PvPGiftMonsterModel monster;
    public PvPGiftPumpkinModel pumpkin;
}
