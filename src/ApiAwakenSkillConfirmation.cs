/// <summary>
/// Gives the dungeon awaken-skill route, selected by ServerApiType.DungeonAwakenSkill and given an
/// event prefix.
/// </summary>
public class ApiAwakenSkillConfirmation  : Model{
	
	
	public static string Api {
		get {
			return "/adventure/dungeon/awaken_skill";
		}
	}
}
