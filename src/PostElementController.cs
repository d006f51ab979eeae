/*
 * Fills and colors one row of the post list: PostController calls ShowData when it builds or
 * reuses a row, and SetActive when the row gains or loses focus.
 */
using System;

public class PostElementController : GUIController
{
	//รูปโฮส
	public UISprite avatarFrame;
	//พื้นหลัง
	public UISprite elementBackground;
	//รูปโพ
	public UITexture avatarImage;
	//กรอบข้อความ
	public UISlicedSprite textBox;
	//ชื่อโพส
	public UILabel labelNickname;
	//ตอนโพส
	public UILabel labelTime;
	//ข้อมูล
	public UILabel labelMessage;
	
	public void ShowData(Feeds feed)
	{
		//ชื่อ
		labelNickname.text = feed.nickname;
		//ข้อมูล
		DateTime date = DateTime.ParseExact(feed.addtime, "yyyy-MM-dd HH:mm:ss.ffffff", null);
		//ตัดเอาเฉพาะ วัน เวลา
		labelTime.text = date.ToLocalTime().ToString("MM/dd HH:mm");
		//ตัดเอาแค่ 60
		labelMessage.text = Utility.TruncateLongString(feed.comment, 60);
		
		if(DevelopmentSettings.USE_LOCAL_RESOURCE){
		}
		else{
			GUIHelper.SetUserAvatar(avatarImage, feed.avatar_type, feed.avatar);	
		}
		
		// The frame switches to the player sprite only for the current user's own comments; other
		// rows keep the frame they already had.
		if (feed.comment_uid == UserData.Instance.User.uid) {
			avatarFrame.spriteName = "Avatar_player";
		}
	}

	public void SetActive(bool isActive)
	{
		if(isActive){
			// Focused rows get a white background with dark brown labels; unfocused rows get a tan
			// background with pale yellow labels. Each channel is a byte value divided by 255; for
			// example, 64f / 255f ≈ 0.25.
			UnityEngine.Color labelColor = new UnityEngine.Color(64f / 255f, 42f / 255f, 19f / 255f);
			elementBackground.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
			textBox.color = new UnityEngine.Color(64f / 255f, 46f / 255f, 24f / 255f, 180f / 255f);
			labelNickname.color = labelColor;
			labelTime.color = labelColor;
		}
		else{
			UnityEngine.Color labelColor = new UnityEngine.Color(1f, 1f, 160f / 255f);
			elementBackground.color = new UnityEngine.Color(166f/255f, 137f/255f, 75f/255f, 1f);
			textBox.color = new UnityEngine.Color(1f, 1f, 1f, 0.73f);
			labelNickname.color = labelColor;
			labelTime.color = labelColor;
		}
	}

	public void OnSelected()
	{
	}
    
	void Update () {
	
	}

	// Use this for initialization
	void Start () {	
	}
}
