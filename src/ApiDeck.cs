/// <summary>
/// Deck routes held as public static fields, alongside the deck index, leader, name, slot position
/// and user monster id fields.
/// </summary>
public class ApiDeck : Model {
	
	public static string SET_CURRENT = "/deck_set";
	public static string SET_LEADER = "/deck_set_leader";
	public static string CHANGE_NAME = "/deck_change_name";
	public static string REMOVE = "/deck_remove";
	public static string CHANGE_MONSTER = "/deck_change";
	
	public int deck;
	public string leader;
	public string name;
	public int position;
	public string user_monster_id;
	
}
