using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// モンスター強化データ
/// </summary>
public class FusionModel : Model
{
    /// <summary>
    /// モンスター所持数
    /// </summary>
    public int monster_num;
    /// <summary>
    /// モンスター最大所持数
    /// </summary>
    public int max_monster_num;
    /// <summary>
    /// The user's balances as returned with fusion data.
    /// </summary>
    public int crystal;
    public int seed;
	public List<MonsterStats> monsters;
	/// <summary>
	/// Maximum-level rules for each rarity, used for limit breaks.
	/// </summary>
	public List<LimitBreakModel> limit_break_master;
    public GlobalStory[] global_stories;
}
