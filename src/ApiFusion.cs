using System.Collections.Generic;

/// <summary>
/// Mix monster api
/// </summary>
public class ApiFusion : Model {
	

	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public static string Api {
		get {
			// This is the root path for the fusion endpoints below.
			return "/mix";
		}
	}
}


public class ApiFusionEnhance : Model {

	/// <summary>
	/// This is the monster that receives the materials.
	/// </summary>
	public string base_user_monster_id;
	public string[] material_user_monster_ids;
	/// <summary>
	/// Each fusion request model sets its own mix_type: enhance is 2, limit break is 3 and inherit
	/// is 1.
	/// </summary>
	public int mix_type = 2;
	
	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public static string Api {
		get {
			return "/mix/enhance";
		}
	}

}

public class ApiFusionLimitBreak : Model{
	public string base_user_monster_id;
	public string[] material_user_monster_ids;
	public int mix_type = 3;
	
	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public static string Api {
		get {
			return "/mix/limit_break";
		}
	}

}

public class ApiFusionInherit : Model {
	
	public string base_user_monster_id;
	/// <summary>
	/// Inherit takes a single material monster together with the skills to pass on.
	/// </summary>
	public string material_user_monster_id;
	public List<Skill> skills;
	public int mix_type = 1;
	
	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public static string Api {
		get {
			return "/mix/inherit";
		}
	}

}

public class ApiFusionCost : Model {
		
	/// <summary>
	/// Gets the URL.
	/// </summary>
	/// <value>The URL.</value>
	public static string Api {
		get {
			// The cost endpoint has no request fields of its own.
			return "/mix/get_cost_required";
		}
	}
}
