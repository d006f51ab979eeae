/*
 * Shows a reward summary for an event: Show builds the popup through PopupManager, stores the
 * close callback, fills it from the EventInfo and then displays it. Rewards from
 * event_complete_rewards take precedence over event_rewards and also switch the message text. Each
 * reward becomes one row stacked downward, and the total stacked height then pushes the lower
 * label and close button down and grows the background. Closing hides the popup first and then
 * runs the stored callback.
 */
using UnityEngine;

public class CandyRewardPopup : Popup {
	
	public UILabel lblCongratulation;
	public UILabel lblNumberToNextReward;
	public UIBaseButton btnClose;
	
	public GameObject rewardContainer;
	public GameObject background;
	public GameObject prefabRewardItem;
	
	private System.Action closeCallback;

	private static CandyRewardPopup Create ()
	{
		CandyRewardPopup instance = null;
		PopupManager popupManager = PopupManager.Instance;
		if (popupManager != null) {
		  instance = popupManager.CreatePopup<CandyRewardPopup> (popupManager.candyRewardPrefab);
		} else {
			Debug.LogError("Null PopupManager");
		}
		return instance;
	}
	
	public static void Show (EventInfo info, System.Action onClose)
	{
		CandyRewardPopup instance = Create ();
		instance.gameObject.SetActive(true);
		
		instance.closeCallback = onClose;
		instance.SetupRewardInfo(info);
		instance.hideOnTapBackground = false;
		instance.Show();
	}
	
	/// <summary>
	/// Setups the reward info.
	/// </summary>
	/// <param name='info'>
	/// Info.
	/// </param>
	private void SetupRewardInfo (EventInfo info)
	{
		// Subscribed before the null check, so the close button still works when no event info is
		// given.
		btnClose.Clicked += OnCloseClick;
		
		if (info == null) return;
		
		float height = 0;
		float rewardItemY = 0;
		float hBetweenItems = 20;
		
		DungeonResultPumpkin[] rewards ;
		
		bool isCompleteAll = false;
		// The completion rewards win only when non-empty; otherwise event_rewards is used, and a
		// null result is handled by the check further down.
		if (info.event_complete_rewards != null && info.event_complete_rewards.Length > 0) {
			rewards = info.event_complete_rewards;
			isCompleteAll = true;
		}
		else {
			rewards = info.event_rewards;
		}
		
		if (isCompleteAll) {
			lblCongratulation.text = "You completed all the areas in this event and earned an extra reward!";
			lblNumberToNextReward.text = "Check your Gift Box to accept!";
		}
		else {
			lblCongratulation.text = "Congratulations!\nYou got a reward!";
			lblNumberToNextReward.text = string.Format("Collect [F53407]{0}[-] Candies for another reward!", info.event_remain_point);
		}
		
		if (rewards != null && rewards.Length > 0) {
			string spriteName = string.Empty;
			string label = "x ";
			MonsterStats monsterStats;
			
			foreach (DungeonResultPumpkin p in rewards) {
				// The label and monsterStats are reset for each reward.
				label = "x ";
				monsterStats = null;
				
				DungeonResultPumpkinType type = (DungeonResultPumpkinType)p.pumpkin_type;
				switch (type) {
				case DungeonResultPumpkinType.Seed: spriteName = "seeds"; label += p.seed.ToString(); break;
				case DungeonResultPumpkinType.Crystal: spriteName = "crystals"; label += p.crystal.ToString(); break;
				case DungeonResultPumpkinType.Candy: spriteName = "icon_candy"; label += p.event_point.ToString(); break;
				// A monster reward clears spriteName so it takes the texture branch below instead
				// of the sprite branch.
				case DungeonResultPumpkinType.Monster: monsterStats = p.monster; label = monsterStats.name; spriteName = string.Empty;break;
				default: break;
				}
			
				if (!string.IsNullOrEmpty(spriteName)) {
					GameObject item = NGUITools.AddChild(rewardContainer, prefabRewardItem);				
					UISprite s = item.GetComponentInChildren<UISprite>();
					UILabel l = item.GetComponentInChildren<UILabel>();	
					
					s.spriteName = spriteName;
					s.MakePixelPerfect();
					l.text = label;
					
					// Rows go down from y 0 by the running height; with a 40-unit sprite the first
					// row sits at 0 and height becomes 40 + 20 = 60, so the next row sits at -60.
					item.transform.localPosition = new Vector3(0, rewardItemY - height, 0);
					height += s.gameObject.transform.localScale.y + hBetweenItems;
				}
				else if (monsterStats != null) {
					GameObject item = NGUITools.AddChild(rewardContainer, prefabRewardItem);
					UILabel l = item.GetComponentInChildren<UILabel>();	
					l.text = label;
					
					// remove old UISprite and add new UITexture
					GameObject iconObj = item.transform.FindChild("Sprite").gameObject;
					// The prefab's icon child swaps its UISprite for a UITexture so the monster
					// headshot can be loaded into it; the sprite is removed at once so the same
					// object holds only the texture from here on.
					if (iconObj != null) {
						UISprite oldSprite = iconObj.GetComponent<UISprite>();
						if (oldSprite != null)
							DestroyImmediate(oldSprite);
						UITexture sp = iconObj.GetComponent<UITexture>();
						
						if (sp == null) {
							sp = iconObj.AddComponent<UITexture>();
						}
						
						sp.enabled = true;
						GUIHelper.SetTexture(iconObj, "Monster_HeadShot", monsterStats.ResourceId, SetTexture.HeadShotPlaceHolder);
						
						iconObj.transform.localPosition += new Vector3 (0, 0, -10);
						// The icon is forced to 90 by 90, which matches the fixed 90 added to the
						// height below for monster rows.
						iconObj.transform.localScale = new Vector3 (90, 90, 1);
						
						item.transform.localPosition = new Vector3(0, rewardItemY - height, 0);
						height += 90 + hBetweenItems;
					}
				}
			}
			
			// Height stays 0 when no row was added, so the layout is only moved when at least one
			// reward was shown.
			if (height > 0) {
				Vector3 tmp = new Vector3(0, height, 0);
				lblNumberToNextReward.transform.localPosition -= tmp;
				btnClose.gameObject.transform.localPosition -= tmp;
				
				background.transform.localScale += tmp;
			}
		}
	}
	
	/// <summary>
	/// Handles the close click.
	/// </summary>
	/// <param name='btn'>
	/// Button.
	/// </param>
	private void OnCloseClick (UIBaseButton btn)
	{
		// The popup is hidden before the caller's callback runs.
		Hide (null);
		if (closeCallback != null)
			closeCallback();
	}
}
