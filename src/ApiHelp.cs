/// <summary>
/// Help route; count starts at -1 until set, beside last_updated.
/// </summary>
public class ApiHelp : Model {
	public int count = -1;
	public int last_updated;
	
	public static string Api {
		get {
			return "/help";
		}
	}

}
