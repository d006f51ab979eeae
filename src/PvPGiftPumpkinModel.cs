/// <summary>
/// Serializable pumpkin reward giving the pumpkin type, a count and a nested monster record.
/// </summary>
[System.Serializable]
public class PvPGiftPumpkinModel : Model
{
    public int pumpkin_type;
    public int number;
    public PvPGiftPumpkinMonsterModel monster;
}
