/// <summary>
/// Serializable ranking reward tier: a ranking and the gifts it grants.
/// </summary>
[System.Serializable]
public class PvPRankModel : Model
{
    public PvPGiftModel[] gifts;
    public int ranking;
}
