/*
 * Serializable monster in an opponent's team. Icon, LargeIcon and ResourceId all build on the
 * string Utl.StringNumber returns for monster_id with argument 4.
 */
using Utl = Utility;

[System.Serializable]
public class PvPOpponentMonster : Model
{
	public int    		monster_id;
	public bool   		is_leader;
	public string 		name;  
	public int    		level; 

	public string Icon
	{
		get { 
			string icon = Utl.StringNumber(monster_id, 4);	
			return DevelopmentSettings.sMonsterIconPath + icon;	
		}
	}
	
	/// <summary>
	/// Uses the monster image path as the prefix instead of the icon path.
	/// </summary>
	public string LargeIcon { 
		get {
			string largeIcon = Utl.StringNumber(monster_id, 4);
			return DevelopmentSettings.sMonsterImagePath + largeIcon;
		} 
	}

	public string ResourceId {
		get {
			return Utility.StringNumber(monster_id, 4);
		}
	}

}
