/*
 * Shows one login-bonus reward. It sets the crystal count at once, then loads the reward monster's
 * texture asynchronously. DevelopmentSettings.USE_LOCAL_RESOURCE chooses between a local
 * large-icon path and the "Monster" resource set. When a texture arrives, it is applied, made
 * pixel-perfect and scaled.
 */
using UnityEngine;

public class EllipseRewardItem : MonoBehaviour {

	public UITexture monster;
	public UILabel crystal;
	
    public void ShowReward(LoginBonusRewardModel reward)
	{
		crystal.text = string.Format("{0}",reward.crystal);
		if (DevelopmentSettings.USE_LOCAL_RESOURCE)
		{
			ResourceManager.Load<Texture2D>(DevelopmentSettings.MonsterLargeIcon(reward.monster.monster_id),
				DevelopmentSettings.GetDefaultResourcePath("monster"),
				(url, data) => { // OnResponse
					// In the local branch a null result leaves the previous texture in place,
					// because no placeholder is substituted.
					if (data != null)
					{
						var texture2D = data as Texture2D;
						monster.mainTexture = texture2D;
						monster.MakePixelPerfect();
						GUIHelper.ScaleMonserTexture(reward.monster.size, this.monster.gameObject);
						// This runs after ScaleMonserTexture, so the normal factor multiplies the
						// size-based scale rather than replacing it.
						this.monster.gameObject.transform.localScale = this.monster.gameObject.transform.localScale * DevelopmentSettings.sMonsterScaleNormal;
					}
				});

		}
		else
		{
			ResourceManager.Load<Texture2D>("Monster",
				DevelopmentSettings.MonsterResourceId(reward.monster.monster_id),
				(url, data) => { // OnLoaded
					// In the remote branch a failed or empty load falls back to the placeholder,
					// so the slot still gets an image.
					if (data == null)
					{
						data = SetTexture.MonsterPlaceHolder;
					}
					
					
					if (data != null)
					{
						var texture2D = data as Texture2D;
						monster.mainTexture = texture2D;
						monster.MakePixelPerfect();
						GUIHelper.ScaleMonserTexture(reward.monster.size, this.monster.gameObject);
						this.monster.gameObject.transform.localScale = this.monster.gameObject.transform.localScale * DevelopmentSettings.sMonsterScaleNormal;
					}
				}, // OnResponse
				(url, error) => {
					Debug.Log("*** Fail to load resource: " + url);
				});
		}


	}
}
