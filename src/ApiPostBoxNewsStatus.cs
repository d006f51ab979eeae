/*
 * Post box news-status route with the single news_id string field.
 */
using UnityEngine;

public class ApiPostBoxNewsStatus : Model {
	public string news_id;
	
	public static string ApiNewsStatus {
		get {
			return "/post_box/news_status";
		}
	}
}
