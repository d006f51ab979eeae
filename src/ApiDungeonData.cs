/// <summary>
/// Dungeon route, kept in a private static field, with dungeon id and level.
/// </summary>
public class ApiDungeonData : Model {
	public int dungeon_id;
	public int level;
	
	static string api = "/adventure/dungeon";
	public static string Api {
		get {
			return api;
		}
	}
}
