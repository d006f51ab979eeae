/// <summary>
/// Serializable PvP reward tables, grouped both by ranking tier and by point range.
/// </summary>
[System.Serializable]
public class PvPRewardsModel : Model
{
    public PvPRankModel[] rank;
    public PvPPointModel[] point;
}
