/*
 * Garden model whose public fields hold pumpkin ids, a pumpkin list and a time value, with static
 * properties for the garden, grow, collect, diary and reset routes.
 */
using System.Collections.Generic;

public class ApiPumpkinGarden : Model {

	public int[] pumpkin_ids;
	public List<int> pumpkins;
	public int time;
	
	public static string ApiGarden {
		get {
			return "/garden";
		}
	}
	
	public static string ApiGardenGrow {
		get {
			return "/garden_grow";
		}
	}
	
	public static string ApiGardenCollect {
		get {
			return "/garden_collect";
		}
	}
	
	public static string ApiGardenDiary {
		get {
			return "/garden_diary";
		}
	}
	
	public static string ApiResetGarden {
		get {
			return "/reset_garden";
		}
	}
	
	

}
