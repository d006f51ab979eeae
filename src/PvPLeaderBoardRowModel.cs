/*
 * Serializable leaderboard row with name, rank, points, an own-row flag and monster ids, plus
 * string helpers built from those ids.
 */
using Utl = Utility;

[System.Serializable]
public class PvPLeaderBoardRowModel : Model {
	public string       name;
	public int          rank;
	public int          vp;
	public bool         is_me;
	public int[]        monsters;

	/// <summary>
	/// Returns the same string as ResourceId, prefixed with the monster icon path.
	/// </summary>
	public string Icon(int monster_id) {
		string icon = Utl.StringNumber(monster_id, 4);	
		return DevelopmentSettings.sMonsterIconPath + icon;		
	}
	
	public string ResourceId(int monster_id) {
		return Utility.StringNumber(monster_id, 4);
	}
}
