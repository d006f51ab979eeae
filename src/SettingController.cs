/*
 * Runs the settings screen. Show copies the stored settings and the user's avatar type into the
 * check buttons, and each handler writes one toggle back. Notification toggles first go through a
 * remote call and are reverted if it fails. Choosing an avatar posts it to the server, going
 * through a Facebook login first when no session is valid. Hide saves the settings, writes the
 * avatar choice into UserData when it differs from the value recorded at Show, and then raises
 * onHidden. isAvatarMonster is the working avatar choice shared by all these paths.
 */
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using Mobage;
using UnityEngine;

public class SettingController : GUIController
{
	public System.Action<SettingController> onHidden;

	public UIBaseButton communityButton;
	public UICheckButton notifSystemButton;
	public UICheckButton notifFriendsButton;

	public UICheckButton musicButton;
	public UICheckButton soundEffectButton;

	public UICheckButton facebookButton;
	public UICheckButton monsterButton;

	public UICheckButton skillManualButton;
	public UICheckButton skillAutoButton;

	public UIBaseButton privacyButton;
	public UIBaseButton termUseButton;
	public UIBaseButton backButton;

	public UITexture uiTexFacebook;
	public UITexture uiTexMonster;

	/// <summary>
	/// True means the monster avatar (avatar_type 0) and false means the Facebook avatar
	/// (avatar_type 1).
	/// </summary>
	private bool isAvatarMonster;
	/// <summary>
	/// Set the first time a Facebook image is requested and never cleared, so a later successful
	/// avatar post does not load the image again.
	/// </summary>
	private bool isFBTextureUpdated;
	/// <summary>
	/// The avatar choice as it stood when Show ran; Hide compares against it.
	/// </summary>
	private bool storedIsAvatarMonster;

	void Awake ()
	{
		// Each Clicked add removes the handler before adding it, so running this again would not
		// register it twice.
		communityButton.Clicked += OnCommunityClicked;
		notifSystemButton.Clicked += OnSystemNotificationClicked;
		notifFriendsButton.Clicked += OnFriendNotificationClicked;

		musicButton.Clicked += OnMusicClicked;
		soundEffectButton.Clicked += OnSoundEffectClicked;

		// Both avatar buttons share one handler, which tells them apart by reference; the two
		// skill buttons work the same way.
		facebookButton.Clicked += OnAvatarClicked;
		monsterButton.Clicked += OnAvatarClicked;

		skillAutoButton.Clicked += OnSkillButtonClicked;
		skillManualButton.Clicked += OnSkillButtonClicked;

		privacyButton.Clicked += OnPrivacyClicked;
		termUseButton.Clicked += OnTermClicked;

		backButton.Clicked += OnBackClicked;
	}

	void Start ()
	{
		TrackEvent.Intance.LogEvent ("setting", AnalyticPositionConstant.SETTING);

		// Resets the friend-notification hint flag and saves it at once, rather than waiting for
		// Hide.
		Setting.Instance.HasShowedFriendNotificationHint = false;
		Setting.Instance.save ();
	}

	private void UpdateFacebookAvatar(string url)
	{
		// The flag is set even when no URLTexture child exists and nothing gets loaded.
		isFBTextureUpdated = true;
		URLTexture facebookTex = facebookButton.gameObject.GetComponentInChildren<URLTexture>();
		if (facebookTex != null) {
			facebookTex.SetTexture(url);
		}
	}

	public void Show ()
	{
		gameObject.SetActive (true);
		isAvatarMonster = UserData.Instance.User.avatar_type == 0;
		// Keep the opening value so Hide writes avatar_type only when the choice really changed.
		storedIsAvatarMonster = isAvatarMonster;

		monsterButton.Checked = isAvatarMonster;
		facebookButton.Checked = !monsterButton.Checked;
	
		var leaderMonster = UserData.Instance.User.monsters.Find (x => x.user_monster_id == UserData.Instance.User.CurrentDeck.leader);
		GUIHelper.SetTexture (uiTexMonster.gameObject, "Monster_HeadShot", leaderMonster.ResourceId);




		notifSystemButton.Checked = Setting.Instance.SystemNotificationEnabled;
		notifFriendsButton.Checked = Setting.Instance.FriendNotificationEnabled;

		musicButton.Checked = Setting.Instance.MusicEnabled;
		soundEffectButton.Checked = Setting.Instance.SoundEffectEnabled;

		skillAutoButton.Checked = Setting.Instance.ChooseSkillAuto;
		skillManualButton.Checked = !skillAutoButton.Checked;

		monsterButton.Checked = UserData.Instance.User.avatar_type == 0;
		facebookButton.Checked = !monsterButton.Checked;
		string facebookUrl = UserData.Instance.User.avatar_profile.facebook_avatar;
		// The Facebook image is loaded only when the profile holds a non-empty URL.
		if (!string.IsNullOrEmpty(facebookUrl)) {
			UpdateFacebookAvatar(facebookUrl);
		}
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
		// Toggles change Setting only in memory, so this save is what persists them.
		Setting.Instance.save ();

		if (storedIsAvatarMonster != isAvatarMonster) {
			// isAvatarMonster ^ true is its negation, so a monster avatar gives 0 and Facebook
			// gives 1; for example, switching from monster to Facebook gives false ^ true = true,
			// so 1.
			UserData.Instance.User.avatar_type = isAvatarMonster ^ true ? 1 : 0;
		}

		if (onHidden != null) {
			// Listeners such as StartPageController restore their own view here.
			onHidden (this);
		}
	}

	#region local updates
	void OnCommunityClicked (UIBaseButton button)
	{
		SocialService._showCommunityUI ();
	}

	void OnSystemNotificationClicked (UICheckButton button)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		RemoteNotification.setRemoteNotificationsEnabled(button.Checked, delegate(SimpleAPIStatus status, Error error) {
			ViewsManager.Instance.HideLoadingSpiner();
			if (status == SimpleAPIStatus.SUCCESS) {
				Setting.Instance.SystemNotificationEnabled = button.Checked;
			} else {
				// Setting Checked from code raises no Clicked event, so this revert does not call
				// the server again.
				button.Checked = !button.Checked;
				Debug.Log("ERROR notification: " + error.description);
				MessageBox.Show("Error", LocalizationText.GetText("NOT_WORK"), "OK");
			}
		});
	}
	
	void OnFriendNotificationClicked (UICheckButton button)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		// Uses the same remote-notification call as the system toggle, kept enabled while system
		// notifications are on.
		RemoteNotification.setRemoteNotificationsEnabled(button.Checked || Setting.Instance.SystemNotificationEnabled, delegate(SimpleAPIStatus status, Error error) {
			ViewsManager.Instance.HideLoadingSpiner();
			if (status == SimpleAPIStatus.SUCCESS) {
				// Only the friend flag is stored; the system flag stays unchanged even though it
				// feeds the value sent above.
				Setting.Instance.FriendNotificationEnabled = button.Checked;
			} else {
				button.Checked = !button.Checked;
				Debug.Log("ERROR notification: " + error.description);
				MessageBox.Show("Error", LocalizationText.GetText("NOT_WORK"), "OK");
			}
		});
	}
	
	void OnMusicClicked (UICheckButton button)
	{
		// The setting is stored before AnalyticAddLog so the log carries the new value.
		Setting.Instance.MusicEnabled = button.Checked;
		
		AnalyticAddLog();
		
		// Enabling plays a tap sound as feedback, while disabling stops any music now playing.
		if (button.Checked)
			SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, loop: false);
		else
			SoundManager.Instance.StopMusic ();
		
	}
	
	void OnSoundEffectClicked (UICheckButton button)
	{
		Setting.Instance.SoundEffectEnabled = button.Checked;
		
		AnalyticAddLog();
		
		if (button.Checked)
			SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, loop: false);
	}
	#endregion

	void OnAvatarClicked(UICheckButton button)
	{
		bool newValue;

		// The facebook button being checked means "not monster", so its state is inverted. For
		// example, clicking an unchecked facebook button checks it and gives newValue false, which
		// selects the Facebook avatar.
		if (button == facebookButton)
		{
			newValue = !button.Checked;
		}
		else
		{
			newValue = button.Checked;
		}

		UpdateAvatarSelection(newValue);
	}

	/// <summary>
	/// When post is false only the local selection changes; otherwise the call posts or starts a login.
	/// </summary>
	private void UpdateAvatarSelection(bool isMonster, bool post = true)
	{
		AnalyticAddLog();
		// The buttons switch at once, before any server reply; the post's callbacks later confirm
		// or revert the choice.
		SwitchAvatar(isMonster);
		if (!post) {
			return;
		}
		if (isMonster) {
			PostSettingAvatar(0);
		} else {

			if (FacebookAndroid.isSessionValid()) {
				PostSettingAvatar(1);
			} else {
				// Without a session, the post is deferred to OnFacebookLogin. Both handlers detach
				// themselves so they do not react to later logins.
				FacebookManager.sessionOpenedEvent += OnFacebookLogin;
				FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
				FacebookAndroid.loginWithReadPermissions(new string[] { "email" });
			}
		}
	}

	private void SwitchAvatar(bool isMonster)
	{
		isAvatarMonster = isMonster;
		monsterButton.Checked = isMonster;
		facebookButton.Checked = !isMonster;
	}

	private void OnFacebookLogin()
	{
		RemoveEventListeners();
		PostSettingAvatar(1);
	}

	private void OnFacebookLoginFailed(string obj)
	{
		// The avatar falls back to monster locally without posting, since the login never
		// completed.
		ViewsManager.Instance.HideLoadingSpiner();
		RemoveEventListeners();
		SwitchAvatar(true);
	}

	private void RemoveEventListeners()
	{
		FacebookManager.sessionOpenedEvent -= OnFacebookLogin;
		FacebookManager.loginFailedEvent -= OnFacebookLoginFailed;
	}

	void OnSkillButtonClicked (UICheckButton button)
	{
		// The two skill buttons stay mutually exclusive, so ChooseSkillAuto ends up true only when
		// the auto button is checked. For example, checking manual gives ChooseSkillAuto false and
		// unchecks auto, while unchecking manual turns auto back on.
		if (button == skillAutoButton) {
			Setting.Instance.ChooseSkillAuto = button.Checked;
			skillManualButton.Checked = button.Checked ^ true;
		} else {
			Setting.Instance.ChooseSkillAuto = button.Checked ^ true;
			skillAutoButton.Checked = button.Checked ^ true;
		}
	}

	void OnPrivacyClicked (UIBaseButton button)
	{
		EtcWrapper.OpenWebView (Setting.GetPrivacyUrl (), true);
	}

	void OnTermClicked (UIBaseButton button)
	{
		EtcWrapper.OpenWebView (Setting.GetTermUseUrl (), true);
	}

	void OnBackClicked (UIBaseButton button)
	{
		Hide ();
	}

	#region server communication
	private void PostSettingAvatar(int type)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);


		Hashtable avatarParams = new Hashtable();
		// The monster type sends an empty access_token, and type 1 sends the current Facebook
		// token.
		avatarParams ["avatar_type"] = type;
		avatarParams["access_token"] = string.Empty;
		if (type == 1) {
			avatarParams["access_token"] = FacebookAndroid.getAccessToken();
		}
		
		string json = JsonWriter.Serialize(avatarParams);
		Dictionary<string, string> postData = new Dictionary<string, string>();
		// The JSON is sent as the single form field "data" in a POST.
		postData.Add("data", json);

		ServerApi.Instance.ReadObject<ServerApiResponse<AvatarSelection>, AvatarSelection>(
			ApiCommon.ChangeAvatar,
			delegate (object obj) {
				// Error callback: reverts to the other avatar without posting again.
				UpdateAvatarSelection(!isAvatarMonster, false);
				ViewsManager.Instance.HideLoadingSpiner();
				MessageBox.Show("Error", LocalizationText.GetText("NOT_WORK"), "OK");
			},
			delegate (object obj) {
				// Brings the buttons and isAvatarMonster into line with the type the server
				// accepted.
				SwitchAvatar(type == 0);
				AvatarSelection result = obj as AvatarSelection;
				// The image URL from the response is used only if Show or an earlier post has not
				// already loaded one.
				if (!isFBTextureUpdated && !string.IsNullOrEmpty(result.avatar_profile.facebook_avatar)) {
					UpdateFacebookAvatar(result.avatar_profile.facebook_avatar);
				}
				ViewsManager.Instance.HideLoadingSpiner();
			},
			postData,
			RequestType.POST);
	}
	#endregion

	#region analytic
	private void AnalyticAddLog ()
	{
		// Every call logs a snapshot of all five tracked settings, keyed by SettingType as an int,
		// and the avatar entry is true for monster. ChooseSkillAuto is not included.
		Dictionary<int, bool> dict = new Dictionary<int, bool> ();
		
		dict.Add ((int)SettingType.Music, Setting.Instance.MusicEnabled);
		dict.Add ((int)SettingType.Sound, Setting.Instance.SoundEffectEnabled);
		dict.Add ((int)SettingType.FriendNotification, Setting.Instance.FriendNotificationEnabled);
		dict.Add ((int)SettingType.SystemNotification, Setting.Instance.SystemNotificationEnabled);
		dict.Add ((int)SettingType.Avatar, isAvatarMonster);
		
		TrackEvent.Intance.LogEvent (
			"setting_change",
			AnalyticPositionConstant.SETTING_CHANGE,
			new Dictionary<string, object> () { { "setting", dict } });
	}
	#endregion
	
	/// <summary>
	/// Music is 1, and the members after it count upward, so Avatar is 5; these numbers are the
	/// keys in the analytics log.
	/// </summary>
	enum SettingType
	{
		Music = 1,
		Sound,
		SystemNotification,
		FriendNotification,
		Avatar
	}
}
