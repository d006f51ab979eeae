/// <summary>
/// Stage route, the same path as ApiAdventure.ApiStage, with an area_id field.
/// </summary>
public class ApiStageData : Model
{
	public int area_id;
	
	public static string Api {
		get {
			return "/adventure/stage";
		}
	}

}
