/*
 * Fills one login-bonus slot. It starts an async load of the reward monster texture from a local
 * path or the "Monster" set, with a placeholder if the remote load fails. It sets the crystal,
 * "Day N", name and stick marker at once. The texture is applied later in the load callback and
 * sized by the monster's size.
 */
using UnityEngine;

public class LoginBonusReward : MonoBehaviour {

    public UITexture monster;
    public UILabel numCrystal;
    public UILabel dayRequired;
    public UILabel name;
    public GameObject stick;

    public void ShowReward(LoginBonusRewardModel rewardModel, int currentLogin)
    {
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(DevelopmentSettings.MonsterLargeIcon(rewardModel.monster.monster_id),
                DevelopmentSettings.GetDefaultResourcePath("monster"),
                (url, data) => { // OnResponse
                    if (data != null)
                    {
                        var texture2D = data as Texture2D;
                        monster.mainTexture = texture2D;
                        monster.MakePixelPerfect();
                        GUIHelper.ScaleMonserTexture(rewardModel.monster.size,monster.gameObject);
                    }
                });

        }
        else
        {
            ResourceManager.Load<Texture2D>("Monster",
                DevelopmentSettings.MonsterResourceId(rewardModel.monster.monster_id),
                (url, data) => { // OnLoaded
                    // A failed or empty remote load uses the placeholder, so the slot is not left
                    // blank.
                    if (data == null)
                    {
                        data = SetTexture.MonsterPlaceHolder;
                    }

                    if (data != null)
                    {
                        var texture2D = data as Texture2D;
                        monster.mainTexture = texture2D;
						monster.MakePixelPerfect();
						GUIHelper.ScaleMonserTexture(rewardModel.monster.size,monster.gameObject);
                    }
                }, // OnResponse
                (url, error) => {
                    Debug.Log("*** Fail to load resource: " + url);
                });
        }

        numCrystal.text = string.Format("{0}", rewardModel.crystal);
        dayRequired.text = string.Format("Day {0}", rewardModel.login_num);
        name.text = rewardModel.monster.name;
		// The name label's y equals the monster's size value, so larger monsters push the name
		// higher. For example, size 120 puts it at (0, 120, 0).
		name.cachedTransform.localPosition = new Vector3 (0, rewardModel.monster.size, 0);
        // The stick is shown once currentLogin reaches this reward's day; for example, day 3 marks
        // the rewards for days 1 to 3.
        stick.SetActive(currentLogin >= rewardModel.login_num);
    }

}
