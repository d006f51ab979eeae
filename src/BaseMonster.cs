/*
 * Shows a monster's headshot and up to five skill icons on a FusionBaseMonster component, and
 * works out a capped level total from a list of sacrificed monsters. Textures come either from
 * asynchronous local loads whose callbacks fill the slots, or from GUIHelper.SetTexture with
 * placeholders, chosen by DevelopmentSettings.USE_LOCAL_RESOURCE. DisplayGainLevel writes its
 * labels only after Start or DisplayBaseMonster has fetched the component.
 */
using UnityEngine;



using System.Collections.Generic;

public class BaseMonster : MonoBehaviour {
	
	public GameObject baseMonsterObject;
	        
	private FusionBaseMonster componentBaseMonster;
	private MyUtil myUtil = new MyUtil();
	
	public Texture texSkillDefault;
	
	// Use this for initialization
	void Start () 
	{
		componentBaseMonster = baseMonsterObject.GetComponent<FusionBaseMonster>();
	}
	
    public void DisplayBaseMonster(MonsterStats monster)
    {		
		// The component is fetched again here, so this works even when it is called before Start
		// has run.
		componentBaseMonster = baseMonsterObject.GetComponent<FusionBaseMonster>();
		
		if (DevelopmentSettings.USE_LOCAL_RESOURCE)
		{
			ResourceManager.Load<Texture2D>(monster.Icon, DevelopmentSettings.GetDefaultResourcePath("icon"), 
				delegate(string url, object data) {	
		
					if (data != null) 
					{
						componentBaseMonster.avatar.mainTexture = data as Texture2D;
					}
					
				});
			
		} else {
			GUIHelper.SetTexture(componentBaseMonster.avatar.gameObject, 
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
							componentBaseMonster.skills[index].enabled = true;
							componentBaseMonster.skills[index].mainTexture = data as Texture2D;
						}
						
					});
			} else {
				componentBaseMonster.skills[i].enabled = true;
				GUIHelper.SetTexture(componentBaseMonster.skills[i].gameObject, 
			                     "SkillIcons", 
			                     monster.skills[i].ResourceId, 
			                     SetTexture.SkillIconPlaceHolder);
			}
							
			
		}
		
		// Every slot from the skill count up to index 4 is hidden; with 3 skills, slots 3 and 4
		// are disabled.
		for (int i = max; i < 5; i++)
		{
			componentBaseMonster.skills[i].enabled = false;
		}		
    }
	
	public void DisplayGainLevel(MonsterStats monster, List<MonsterStats> selectedMonster, LimitBreakModel limit_break_master)
	{
		int total_gain_lv = monster.max_level;
		int max_limit_result = 150;
		
		foreach(MonsterStats are_sacrifice in selectedMonster) {
			// Each sacrifice adds its max_level above init_max_level, plus up_max_level. With a
			// monster max of 50, a sacrifice max of 60, init 40 and up 5, the total becomes 50 +
			// 20 + 5 = 75.
			total_gain_lv += ((are_sacrifice.max_level - limit_break_master.init_max_level ) + limit_break_master.up_max_level);
			// Once the running total passes 150, it is set to 150 and any remaining sacrifices are
			// skipped.
			if(total_gain_lv > max_limit_result) {
				total_gain_lv = max_limit_result;
				break;	 
			}
		}
		// Labels are only written once componentBaseMonster has been fetched.
		if(componentBaseMonster)
		{
			componentBaseMonster.gainMaxlv.text = total_gain_lv.ToString();
			componentBaseMonster.maxlv.text = monster.max_level.ToString();
		}
	}
}	
