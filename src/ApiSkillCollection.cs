/// <summary>
/// Skill collection route, with no fields of its own.
/// </summary>
public class ApiSkillCollection : Model {
    
    public static string Api {
    	get {
      		return "/collection/skills";
		}
    }
    
}
