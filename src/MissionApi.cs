/*
 * Mission route plus a global_stories array field.
 */
using UnityEngine;


public class MissionApi : Model {
	
	public static string Api {
		get {
			return "/mission";
		}
	}
	/**
	 * Models
	 */
	public GlobalStory[] global_stories;
	
}
