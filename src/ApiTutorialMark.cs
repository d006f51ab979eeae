/// <summary>
/// Tutorial mark route with place and step id fields.
/// </summary>
public class ApiTutorialMark : Model {
	
	public int place_id;
	public int step_id;
	
	public static string Api {
		get {
			return "/tutorial/mark";
		}
	}
}
