/*
 * Profile data for another user: wall feed entries, and a ProfileModel that lazily resolves its
 * deck leader monster and that monster's icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class Feeds : Model
{
	public string comment;
	public int uid;
	public string addtime;
	public string user_wall_id;
	public string avatar;
	public int comment_uid;
	public string nickname;
	public int friend_uid;
	public int avatar_type;
}
	
public class ProfileModel : UserModel
{
	public string comment;
	public int friend_status;
	public List<Feeds> feeds;
	public int num_posts;
	
	Texture2D _monsterAvatar;
	public Texture2D MonsterAvatar
	{
	get
		{
     		// Each access while the field is null starts another load. The texture is stored only
     		// after the callback runs with non-null data, so early reads can return null.
     		if (_monsterAvatar == null)
			{
        		var monster = FindMonster (CurrentDeck.leader);
				if (monster != null)
					ResourceManager.Load<Texture2D>(monster.Icon, (url, data) => {
            			if (data != null)
			    			_monsterAvatar = (Texture2D)data;
		    		});
			}
	        return _monsterAvatar;
	 	}
	}
	
	MonsterStats leaderMonster;
	public MonsterStats LeaderMonster
	{
        get
        {
            // A null lookup is not cached, so it is retried on the next access.
            if (leaderMonster == null)
            {
                leaderMonster = FindMonster(CurrentDeck.leader);
            }
            return leaderMonster;
        }
	}
}
