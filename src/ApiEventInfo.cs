// Hacky way to stuff Event API stuff here
public class ApiEventInfo : Model {
	
	/// <summary>
	/// This short path gets an event prefix through GetApiUrl.
	/// </summary>
	public static string Info {
    	get {
      		return "/info";
		}
    }
	
	public static string Reward {
    	get {
      		return "/reward";
		}
    }
	
}
