/// <summary>
/// Supplies the adventure, area and stage routes, which ServerApi.GetApiUrl(ServerApiType) prefixes
/// with the current event's URL prefix.
/// </summary>
public class ApiAdventure : Model {
	public static string Api {
		get {
			return "/adventure";
		}
	}
	
	public static string ApiArea {
		get {
			return "/adventure/area";
		}
	}
	
	public static string ApiStage {
		get {
			return "/adventure/stage";
		}
	}
	
}
