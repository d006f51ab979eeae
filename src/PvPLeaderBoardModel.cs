/// <summary>
/// Serializable leaderboard page with the user's own ranking and points, paging values and rows.
/// </summary>
[System.Serializable]
public class PvPLeaderBoardModel : Model
{
    public int ranking;
    public int vp;
    public int page;
    public int total_page;
    public PvPLeaderBoardRowModel[] rows;
}
