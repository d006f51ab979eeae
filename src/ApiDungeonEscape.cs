/// <summary>
/// Dungeon escape route with the dungeon id and level fields.
/// </summary>
public class ApiDungeonEscape  : Model{
	public int dungeon_id;
	public int level;
	
	public static string Api {
		get {
			return "/adventure/dungeon/escape";
		}
	}
}
