/// <summary>
/// 限界突破のデータモデルクラス
/// </summary>
public class LimitBreakModel : Model
{
    /// <summary>
    /// FusionModel carries a list of these in its limit_break_master field.
    /// </summary>
    public int rarity;
    public int init_max_level;
    public int up_max_level;
}
