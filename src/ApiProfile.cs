/// <summary>
/// Static holder for the profile, profile comment, wall and wall removal routes.
/// </summary>
public class ApiProfile {
	
	public static string Profile {
		get {
			return "/profile";
		}
	}

	public static string Commment {
		get {
			return "/profile/comment";
		}
	}
	public static string Wall {		
		get {
			return "/profile/wall";
		}
	}	
	public static string RemoveWall {		
		get {
			return "/profile/wall_remove";
		}
	}	
}
