/// <summary>
/// Dojo route plus an enemies array of MonsterStats entries.
/// </summary>
public class ApiDojo : Model {
	
	public static string EnemyMonster {
		get {
			return "/dojo";
		}
	}
	
	
	// Models
	public MonsterStats[] enemies;
}
