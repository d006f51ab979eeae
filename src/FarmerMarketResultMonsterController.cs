/*
 * Fills a result panel with a monster's level, stats, large image and skill icons. monsterStats
 * must be assigned before SetDetail is called. Textures come from asynchronous local loads or from
 * GUIHelper.SetTexture with placeholders, depending on DevelopmentSettings.USE_LOCAL_RESOURCE.
 * Each entry of imgSkills is paired by position with a skill. Entries past the monster's skill
 * count get the default skill image or the placeholder.
 */
using UnityEngine;
using System.Collections.Generic;

public class FarmerMarketResultMonsterController : MonoBehaviour {
	
	public UILabel txtLevel;
	public UILabel txtHP;
	public UILabel txtSP;
	public UILabel txtAttack;
	public UILabel txtMagicAttack;
	public UILabel txtDefense;
	public UILabel txtMagicDefense;
	public UITexture imgMonster;
	public List<UITexture> imgSkills;
	
	[HideInInspector]
	public MonsterStats monsterStats;
	
	
	/// <summary>
	/// Used both as the fallback icon path for empty slots and as the default path passed to
	/// ResourceManager.Load.
	/// </summary>
	private string defaultSkillImagePath = 	DevelopmentSettings.GetDefaultResourcePath("skill");
	
	
	public void SetDetail()
	{
		// Shows the level over the maximum level, for example "12/30".
		txtLevel.text = string.Format("{0}/{1}", monsterStats.level, monsterStats.max_level);
		txtHP.text = monsterStats.hp.ToString();
		txtSP.text = monsterStats.sp.ToString();
		txtAttack.text = monsterStats.attack.ToString();
		txtMagicAttack.text = monsterStats.magic_attack.ToString();
		txtDefense.text = monsterStats.defense.ToString();
		txtMagicDefense.text = monsterStats.magic_defense.ToString();

		
		if (DevelopmentSettings.USE_LOCAL_RESOURCE)
		{
			ResourceManager.Load<Texture2D>(monsterStats.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"), 
				delegate(string url, object data) {	
				
					if (data != null) 
					{
						
						imgMonster.mainTexture = data as Texture2D;
						
						// Scaling happens inside the callback, after the texture has arrived, so
						// the size follows the loaded image.
						GUIHelper.ScaleMonserTexture(monsterStats, imgMonster, DevelopmentSettings.sMonsterScaleMedium);
						
					}
					
				});
		} else {
			SetTexture setText = GUIHelper.SetTexture(imgMonster.gameObject, 
		                         "Monster", 
		                         monsterStats.ResourceId, 
		                         SetTexture.MonsterPlaceHolder);
	
			// The remote path scales x and y by the monster's size times the medium scale and
			// keeps z at 1. With a size of 1.5 and a factor of 2, the size becomes (3, 3, 1).
			float f = monsterStats.size * DevelopmentSettings.sMonsterScaleMedium;
			setText.SetSize(new Vector3(f, f, 1f));
		}
			
		
			
		int index = 0;
		int countSkill = monsterStats.skills.Length;
		foreach (UITexture imgSkill in imgSkills)
		{
			// For slots past the last skill, the default skill path itself is loaded as the icon.
			string iconPath = index >= countSkill ? defaultSkillImagePath : monsterStats.skills[index].Icon;
			Debug.Log(iconPath);
			
			if (DevelopmentSettings.USE_LOCAL_RESOURCE)
			{
				
				ResourceManager.Load<Texture2D>(iconPath, defaultSkillImagePath, 
					delegate(string url, object data) {	
					
						if (data != null) 
						{
							
							imgSkill.mainTexture = data as Texture2D;
							
						}
						
					});
			} else {
				// Empty slots get the placeholder directly, with no request made for them.
				if (index >= countSkill)
				{
					imgSkill.mainTexture = SetTexture.SkillIconPlaceHolder;
				} else {
					string imgResourceId = index >= countSkill ? null : monsterStats.skills[index].ResourceId;
					GUIHelper.SetTexture(imgSkill.gameObject, 
			                             "SkillIcons", 
			                             imgResourceId, 
			                             SetTexture.SkillIconPlaceHolder);
				}
			}
							
			// The index advances for every slot, which keeps each image paired with the skill at
			// the same position.
			index++;
		}
		
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
