/// <summary>
/// Confirm-sell and sell routes with the array of user monster ids.
/// </summary>
public class ApiSellMonster : Model {
	public string[] user_monster_ids;
	
	public static string Confirm {
		get {
			return "/mix/confirm_sell";
		}
	}
	
	public static string Sell {
		get {			
			return "/mix/sell";
		}
	}
}
