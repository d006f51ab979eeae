/// <summary>
/// Static holder for the tutorial place and skip routes.
/// </summary>
public class ApiTutorial{
	public static string Place {
		get {return "/tutorial/place"; }
	}
	
	public static string Skip {
		get {
			return "/tutorial/skip"; 
		}	
	}
}
