/*
 * Fills one leaderboard row from a PvPLeaderBoardRowModel: name, rank and VP, a cup icon, and up
 * to six monster head shots. The player's own row gets a white background, other rows a fixed
 * tint.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPLeaderBoardCell : MonoBehaviour {		
	
	public UISprite spriteCup;
	public UILabel lblRank;
	public UILabel lblName;	
	public UILabel lblVP;

	public UISprite spriteBG;
	
	public List<UITexture> monsters;	

	public void ShowOpponentInfo(PvPLeaderBoardRowModel model)
	{
		lblName.text = model.name;
		lblRank.text = "" + model.rank;
		lblVP.text = "" + model.vp;
		spriteBG.color =  (model.is_me? Color.white : new Color(0xD1/255.0f, 0xAE/255.0f, 0x85/255.0f, 1f));

		// Rank 1 and 2 get their own cups; every other rank shares the third sprite.
		string cupSprite = "3th_cup_icon";
		if(model.rank == 1)
		{
			cupSprite = "1fr_cup_icon";
		}
		else if(model.rank == 2)
		{
			cupSprite = "2sd_cup_icon";
		}
		spriteCup.spriteName = cupSprite;
		
		// Slots past the model's monster count hide their parent object, so fewer than six
		// monsters leave gaps hidden.
		for(int i = 0; i < 6; ++i)		
		{
			if(i < model.monsters.Length)
			{
				monsters[i].transform.parent.gameObject.SetActive(true);
				if (DevelopmentSettings.USE_LOCAL_RESOURCE)
				{
					UITexture icon = monsters[i];
					ResourceManager.Load<Texture2D>(
						model.Icon(model.monsters[i]),
						DevelopmentSettings.GetDefaultResourcePath("icon"),
						(string url, object data)=>{
							if(data != null)
							{
								Texture2D texture = data as Texture2D;								
								icon.mainTexture = texture;
							}
					});
				}
				else
				{
					GUIHelper.SetTexture(monsters[i].gameObject, "Monster_HeadShot", model.ResourceId(model.monsters[i]),
					                     SetTexture.HeadShotPlaceHolder);
				}
			}
			else
			{
				monsters[i].transform.parent.gameObject.SetActive(false);
			}
		}
	}	
}
