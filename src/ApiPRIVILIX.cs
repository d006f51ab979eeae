/// <summary>
/// Notice news routes: one model fetches news, and two others each carry a news_ids list, one for
/// the news status route and one for the popup route.
/// </summary>
public class ApiAnnouncement : Model{
	
	public static string Api {
		get {
			return "/notice/news";
		}
	}
}

public class ApiAnnouncementStatus : Model {
	public System.Collections.Generic.List<int> news_ids;
	
	public static string ApiUpdateAnnouncement {
		get {
			return "/notice/news_status";
		}
	}
}

public class ApiAnnouncementUpdateShow : Model {
	public System.Collections.Generic.List<int> news_ids;
	
	public static string ApiUpdateShow {
		get {
			return "/notice/news_popup";
		}
	}
}
