/// <summary>
/// Dungeon clear route, mapped from ServerApiType.DungeonClear, with dungeon id and level.
/// </summary>
public class ApiDungeonFinished  : Model{
	public int dungeon_id;
	public int level;
	
	public static string Api {
		get {
			return "/adventure/dungeon/clear";
		}
	}
}
