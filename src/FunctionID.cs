/*
 * String keys grouped by feature (monsters, skill icons, stage and maze maps, news, markets, cafe,
 * PVP, battle, candy). Being const, each value is compiled into every caller, so changing a value
 * needs callers rebuilt.
 */
using UnityEngine;

public static class FunctionID
{
	public const string MONSTER = "Monster";
	public const string MONSTER_CUTIN = "Monster_Cutin";
	public const string MONSTER_HEADSHOT = "Monster_HeadShot";

	public const string SKILL_ICON = "SkillIcons";

	public const string STAGEMAP_BACKGROUND = "StageMapBkg";
	public const string STAGEMAP_BACKGROUND_IMAGE = "StageMapBkgImage";
	/// <summary>
	/// The key's value is "StageMap", which differs from the constant's name.
	/// </summary>
	public const string STAGEMAP_BINARYDATA = "StageMap";

	public const string MAZEMAP_BACKGROUND = "MazeMapBkg";
	
	public const string NEWS = "News";

	public const string FARMERMARKET_POSTER 	= "FarmerMarket_Poster";
	public const string FARMERMARKET_PUMPKINTAG = "FarmerMarket_PumpkinTag";
	public const string FARMERMARKET_PUMPKINNOTAG = "FarmerMarket_PumpkinNotag";

	public const string CAFE_POSTER = "Cafe_Poster";
	
	public const string PVP_REWARD = "PVP_Reward";
	public const string BATTLE_BKG = "BattleBkg";

	/// <summary>
	/// The key's value is "CandyHuntingNews", which is longer than the constant's name.
	/// </summary>
	public const string CANDY_NEWS = "CandyHuntingNews";
}
