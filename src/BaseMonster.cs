using UnityEngine;



using System.Collections.Generic;

/// <summary>
/// Fusion base monster panel: headshot, up to five skill icons and the level cap after sacrifices.
/// </summary>
public class BaseMonster : MonoBehaviour {
	
	public GameObject baseMonsterObject;
	        
	private FusionBaseMonster monsterTexture;
	private MyUtil myUtil = new MyUtil();
	
	public Texture texSkillDefault;
	
	// Use this for initialization
	void Start () 
	{
		monsterTexture = baseMonsterObject.GetComponent<FusionBaseMonster>();
	}
	
    public void DisplayBaseMonster(MonsterStats monster)
    {		
		// Fetched again here because DisplayBaseMonster can run before Start.
		monsterTexture = baseMonsterObject.GetComponent<FusionBaseMonster>();
		
		if (DevelopmentSettings.USE_LOCAL_RESOURCE)
		{
			ResourceManager.Load<Texture2D>(monster.Icon, DevelopmentSettings.GetDefaultResourcePath("icon"), 
				delegate(string url, object data) {	
		
					if (data != null) 
					{
						monsterTexture.avatar.mainTexture = data as Texture2D;
					}
					
				});
			
		} else {
			GUIHelper.SetTexture(monsterTexture.avatar.gameObject, 
			                     "Monster_HeadShot", 
			                     monster.ResourceId, 
			                     SetTexture.HeadShotPlaceHolder);
		}
		
		int max = monster.skills.Length;	
		for (int i = 0; i < max; i++)
		{
			if (DevelopmentSettings.USE_LOCAL_RESOURCE)
			{
				int index = i;
				ResourceManager.Load<Texture2D>(monster.skills[i].Icon, DevelopmentSettings.GetDefaultResourcePath("skill"), 
					delegate(string url, object data) {	
		
						if (data != null) 
						{
							// The lambda reads a copy of the loop variable, so it fills its own slot.
							monsterTexture.skills[index].enabled = true;
							monsterTexture.skills[index].mainTexture = data as Texture2D;
						}
						
					});
			} else {
				monsterTexture.skills[i].enabled = true;
				GUIHelper.SetTexture(monsterTexture.skills[i].gameObject, 
			                     "SkillIcons", 
			                     monster.skills[i].ResourceId, 
			                     SetTexture.SkillIconPlaceHolder);
			}
							
			
		}
		
		// Hides the skill slots the monster does not have; the panel holds five slots, so more
		// than five skills would index past them.
		for (int i = max; i < 5; i++)
		{
			monsterTexture.skills[i].enabled = false;
		}		
    }
	
	public void DisplayGainLevel(MonsterStats monster, List<MonsterStats> selectedMonster, LimitBreakModel limit_break_master)
	{
		// Each sacrifice adds its max_level minus init_max_level plus up_max_level, capped at 150.
		// E.g. base 50, one sacrifice at 60 with init 50 and up 5 gives 50+10+5=65.
		int total_gain_lv = monster.max_level;
		int max_limit_result = 150;
		
		foreach(MonsterStats are_sacrifice in selectedMonster) {
			total_gain_lv += ((are_sacrifice.max_level - limit_break_master.init_max_level ) + limit_break_master.up_max_level);
			if(total_gain_lv > max_limit_result) {
				total_gain_lv = max_limit_result;
				break;	 
			}
		}
		// Labels are only written once monsterTexture has been fetched.
		if(monsterTexture)
		{
			monsterTexture.gainMaxlv.text = total_gain_lv.ToString();
			monsterTexture.maxlv.text = monster.max_level.ToString();
		}
	}
}	
