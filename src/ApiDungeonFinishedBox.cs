/// <summary>
/// Dungeon explore route only, mapped from ServerApiType.DungeonExplore; it declares no fields.
/// </summary>
public class ApiDungeonFinishedBox : Model {
	
	public static string Api {
		get {
			return "/adventure/dungeon/explore";
		}
	}
}
