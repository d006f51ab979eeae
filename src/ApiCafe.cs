/// <summary>
/// Friend routes for listing, requesting, cancelling, responding to, removing and searching
/// friends; respond_type and friend_uids are its fields, with friend_uids starting as an empty list
/// rather than null.
/// </summary>
public class ApiCafe : Model{
	
	public static string GetFriendList {
		get {		
			return "/friends";
		}	
	}
	
	public static string RequestFriends {
		get {		
			return "/friend/request";
		}	
	}
	
	public static string CancelFriends {
		get {		
			return "/friend/request_cancel";
		}	
	}
	
	
	
	public static string RespondFriends {
		get {		
			return "/friend/respond";
		}	
	}
	
	public static string RemoveFriends {
		get {		
			return "/friend/remove";
		}	
	}
	
	public static string SearchFriends {
		get {		
			return "/friend/search";
		}	
	}
	
	public int respond_type;
	public System.Collections.Generic.List<int> friend_uids = new System.Collections.Generic.List<int>();
}
