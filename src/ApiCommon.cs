/// <summary>
/// Collects user, registration, avatar and monster recovery routes, including a cost query paired
/// with each recovery action and PvP variants of revive-all. It is a plain static holder, not a
/// Model, so it cannot be passed as the Model post data of ServerApi.ReadObject. Each path becomes
/// a full URL through ServerApi.GetApiUrl(string).
/// </summary>
public class ApiCommon {
	public static string MonsterStatus {
		get {
			return "/monster_status";			
		}
	}
	
	public static string User {
		get {
			return "/user";
		}
	}
	
	public static string RegisterUser {
		get {
			return "/register_user";			
		}
	}
	
	public static string MonsterRecoverRevive {
		get {
			return "/monster_recover";
		}
	}
	
	public static string RecoverCostRequired {
		get {
			return "/get_recover_cost_required";
		}
	}
	
	public static string ReviveAllMonsters {
		get {
			return "/monster_recover_all";
		}
	}
	
	public static string ReviveAllCostRequired {
		get {
			return "/get_recover_all_cost_required";
		}
	}
	
	public static string PvPReviveAllMonsters {
		get {
			return "/pvp/monster_recover_all";
		}
	}
	
	public static string PvPReviveAllCostRequired {
		get {
			return "/pvp/get_recover_all_cost_required";
		}
	}
	
	public static string ChangeAvatar {
		get {
			return "/profile/change_avatar";
		}
	}

}
