/*
 * Runs the home menu screen. It routes each building widget to a game state, shows badges for
 * announcements, mail and friend requests, cycles the leader avatar through the current deck, and
 * runs a repeating weekly PvP countdown. While the menu tutorial runs, it limits which buttons are
 * active. BindEventListener, DisplayPlayerStatus, CheckTutorial and StartPvPCountDown are public
 * entry points that Start does not call; after setup, Update ticks the pumpkin slider and the
 * avatar swap every frame. Announcement popups are shown one at a time, each through a server
 * round trip, and the login bonus is checked only after no popup is left or when there are no
 * announcements. Tutorial progress lives in tutorialMode, which CheckTutorial or
 * SetupMenuTutorialMode sets and OnFinishGlobalStory reads when a story dialog closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using Mobage;

/**
 * The main menu of the game.
 * This script handles the user interactions in the "Home Menu".
 */
public class HomeMenu : GUIController
{
	/// <summary>
	/// SetEnableAllButton, SetActiveAllButton and the tutorial setup toggle this together with
	/// wgtLodge.
	/// </summary>
	public GameObject lodgeObject;
	// Main/Left menu
	public GameObject wgtBreakingNews;
	public GameObject wgtAnnouncement;
	public GameObject wgtAdventure;
	public GameObject wgtFrightClub;
	public GameObject wgtPumpkin;
	public GameObject wgtCafe;
	public GameObject wgtDojo;
	public GameObject wgtFarmerMarket;
	public GameObject wgtLodge;
	public GameObject wgtBank;
	/// <summary>
	/// Has one child per scroller page; UpdatePageIndicators selects the child by page index, so
	/// the child count must cover every page.
	/// </summary>
	public GameObject _pageIndicatorGroup;

	// two sides menu,
	public GameObject wgtDock;

	/// <summary>
	/// Badge label for the post box count (gifts plus news); DisplayPlayerStatus shows or hides its
	/// parent as a whole.
	/// </summary>
	public UILabel  wgtNews;
	public UILabel  wgtRequestText;

	public UITexture page1Background;
	public UITexture page2Background;
	public UITexture texLeader;

	/// <summary>
	/// Hint on the first page; clicking it or noficationArrow moves the scroller to page 1.
	/// </summary>
	public UILabel lblFriendNotification;
	public GameObject noficationArrow;

	public GameObject wgtPumpkinProgress;
	public UISlider uiPumpkinSlider;
	public PageScroller scroller;

	public MarketPosterPopup breakingNewsPopup;
	public GameObject fireworkPrefab;

	/// <summary>
	/// Status captions for PvP phases 3, 2 and 1 respectively, picked in ShowNewStatus.
	/// </summary>
	private const string TEXT_PVP_BATTLE_STATUS_TEAM_PAGE = "Next Battle";
	private const string TEXT_PVP_BATTLE_STATUS_PRE_BATTLE = "Coming up";
	private const string TEXT_PVP_BATTLE_STATUS_BATTLE = "Battle Ends";

	public GameObject pvp;
	public UILabel labelPvPStatus;
	public UILabel arenaName;
	public GameObject spriteStartSoon;
	public GameObject spriteEndSoon;
	public GameObject spriteRedLabel;
	
	public GameObject pvpInfo;
	public UILabel countdownDays;
	public UILabel countdownHours;
	public UILabel countdownMins;
	/// <summary>
	/// PvP phase, 1, 2 or 3, advanced in a fixed cycle; mTimeCountDown holds the seconds left in
	/// that phase.
	/// </summary>
	int mPvPStatus = 0;
	float mTimeCountDown = 0f;

	// check if show doing pageindicator
	private int pageIndicatorCurrentIndex = 0;
	
	public bool testIAPurchase;//test only
	
	/// <summary>
	/// Forwards straight to the scroller, so it reads and writes the same flag the click handlers
	/// and tutorial code set.
	/// </summary>
	public bool EnableScroller 
	{
		get
		{
			return scroller.EnableScroll;
		}
		set
		{
			scroller.EnableScroll = value;
		}
	}

	/// <summary>
	/// Cleared by StartPvPCountDown when there is no arena, which stops OnApplicationPause from
	/// restarting the countdown on resume.
	/// </summary>
	public bool enablePvP = true;
	/// <summary>
	/// When true, DisplayPlayerStatus leaves the friend notification hint untouched.
	/// </summary>
	public bool haveEvents = false;
	private bool pvpCountDownStarted = false;

	public bool isForceToAdventure = false;

	// monster swap at main menu
	public bool enableSwap = false;  // enable by outer
	/// <summary>
	/// Seconds until the next avatar swap. It starts a fade-out when it drops below zero, and a tap
	/// on the leader sets it to 0 to start a swap early.
	/// </summary>
	private float cooldownSwapTime = 10f;  // 10 seconds
	/// <summary>
	/// Fade-out uses 0.5 and fade-in 1.0. Alpha moves by deltaTime / fadeDuration each frame, so a
	/// full fade takes that many seconds.
	/// </summary>
	private float fadeDuration = 0.5f;     // 0.5 second
	/// <summary>
	/// curDeck and curMonsterIndex must be set before enableSwap is turned on, because
	/// UpdateMonsterSwap indexes curDeck.monsters directly.
	/// </summary>
	public Deck curDeck;	               // curDeck assigned by outer
	public int curMonsterIndex;            // assigned by outer
	/// <summary>
	/// False while the leader is fading out and true while it fades back in.
	/// </summary>
	private bool isFadeIn = false;

	private const float SWAP_AVATAR_TIME = 10.0f;
	#region MonoBehaviour functions
	void Start()
	{
		// Overwrites whatever was assigned in the inspector with the slider found on the progress
		// widget.
		uiPumpkinSlider = wgtPumpkinProgress.GetComponent<UISlider>();

		// The Adventure and PagePanel anchors take their screen layout from the shared main
		// camera.
		var wgt = gameObject.transform.FindChild("Adventure");
		var anchor = wgt.GetComponent<UIAnchor>();
		anchor.uiCamera = ViewsManager.Instance.mainCamera;


		wgt = gameObject.transform.FindChild("PagePanel");
		anchor = wgt.GetComponent<UIAnchor>();
		anchor.uiCamera = ViewsManager.Instance.mainCamera;
		
		// bind event
		base.GetComponent<PageScroller>().onChangedPage = new PageScroller.OnChangedPage(UpdatePageIndicators);
		
		// init Mobage Community Button
		InitMobageCommunityButton();
		
		// Sets the indicator sprites for the starting page, because the page-change callback only
		// fires on later changes.
		UpdatePageIndicators(this.scroller.CurrentPage);
	}

	public Announcement anouncementModel;
	public UIBaseButton communityButton;

	/// <summary>
	/// Sizes the community button to 11.875% of screen width, adjusted by the UIRoot pixel factor.
	/// It picks the matching texture set and resizes the collider to match.
	/// </summary>
	void InitMobageCommunityButton() {
		communityButton.Clicked += OnCommunityClicked;

		// For example, a 640-pixel screen with an adjustment of 1 gives 76, which selects "btn84".
		float dim = Screen.width * 0.11875f * ViewsManager.Instance._UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment;
		var texture = communityButton.gameObject.transform.FindChild("Texture");
		if (texture)
		{
			texture.localScale = new Vector3(dim, dim, 0.0f);
		}
		string buttonName = string.Empty;
		// Picks the smallest texture whose nominal size is at least dim, falling back to the 192
		// set above 128.
		if (dim <= 64f)
		{
			buttonName = "btn64";
		}
		else if (dim <= 84f)
		{
			buttonName = "btn84";
		}
		else if (dim <= 128f)
		{
			buttonName = "btn128";
		}
		else
		{
			buttonName = "btn192";
		}
		communityButton.textureNormal = Resources.Load("Texture/CommunityBtn/" + buttonName) as Texture2D;
		communityButton.texturePressed = Resources.Load("Texture/CommunityBtn/" + buttonName + "-down") as Texture2D;
		BoxCollider collider = communityButton.gameObject.GetComponent<BoxCollider>();
		collider.size = new Vector3(dim, dim, 0.0f);
		// The offset places the box so it spans from the object's origin to dim units left and
		// down, matching the texture area.
		collider.center = new Vector3(-dim/2, -dim/2, 0.0f);

		Debug.Log ("*** Community button size: " + dim + ", btnName:" + buttonName);
	}

	public void ShowCommunityButton(bool show)
	{
		communityButton.gameObject.SetActive(show);
	}
	
	private void OnCommunityClicked(UIBaseButton button)
	{
		SocialService._showCommunityUI();
	}
	
	/// <summary>
	/// The handlers are assigned rather than added, so calling this again replaces them instead of
	/// stacking.
	/// </summary>
	public void BindEventListener()
	{
		UIEventListener.Get(wgtBreakingNews).onClick = OnClickBreakingNews;
		UIEventListener.Get(wgtAdventure).onClick = OnClickAdventure;
		UIEventListener.Get(wgtFrightClub).onClick = OnClickFrightClub;
		UIEventListener.Get(wgtPumpkin).onClick = OnClickPumpkin;
		UIEventListener.Get(wgtLodge).onClick = OnClickLodge;
		UIEventListener.Get(wgtCafe).onClick = OnClickCafe;
		UIEventListener.Get(wgtDojo).onClick = OnClickDojo;
		UIEventListener.Get(wgtFarmerMarket).onClick = OnClickFarmerMarket;
		UIEventListener.Get(wgtBank).onClick = OnClickBank;
		UIEventListener.Get(texLeader.gameObject).onClick = delegate(GameObject go) {
			// The next UpdateMonsterSwap then counts the timer below zero (unless the mouse button
			// is still held) and starts a swap.
			if(cooldownSwapTime > 0) {
				cooldownSwapTime = 0;
			}
		};
		
		UIEventListener.Get(lblFriendNotification.gameObject).onClick = OnFriendNotificationClick;
		UIEventListener.Get(noficationArrow).onClick = OnFriendNotificationClick;
	}
	
	/// <summary>
	/// Shows the announcement widget only when the user model has at least one news item, badges
	/// the unread count, and then starts the popup chain. With no news it hides the widget and goes
	/// straight to the login bonus check.
	/// </summary>
	public void CheckAnnouncement() {
		anouncementModel = UserData.Instance.announcement;
		
		if (anouncementModel != null && anouncementModel.news != null && anouncementModel.news.Count > 0)
		{
			wgtAnnouncement.SetActive(true);
			
			// Unread items are those with if_read equal to 0; with none, the badge is reset to "0"
			// and hidden.
			List<AnnouncementItem> unreadNews =  anouncementModel.news.FindAll(x => x.if_read == 0);
			if (unreadNews != null && unreadNews.Count > 0)
			{
				wgtAnnouncement.transform.FindChild("Idicator").gameObject.SetActive(true);
				GUIHelper.SetNotification(wgtAnnouncement.transform.FindChild("Idicator/Background").gameObject,
				                          wgtAnnouncement.transform.FindChild("Idicator/Label").GetComponent<UILabel>(), unreadNews.Count.ToString());
			}
			else
			{
				wgtAnnouncement.transform.FindChild("Idicator/Label").gameObject.GetComponent<UILabel>().text = "0";
				wgtAnnouncement.transform.FindChild("Idicator").gameObject.SetActive(false);
			}
			
			// Switches to the announcement state and hands it the same model this menu read.
			UIEventListener.Get(wgtAnnouncement).onClick = delegate(GameObject go) {
				ViewsManager.Instance.ShowLoadingSpiner(true, true);
				State.setState(AnnouncementState.Instance);
				AnnouncementState.Instance.SetData(anouncementModel);
			};
			
			ShowAnnouncementPopup();
		}
		else
		{
			CheckShowLoginBonus();

			wgtAnnouncement.SetActive(false);
		}
	}

	// logic move from GameFlowBehavior to here
	// since animation is not quit good in transiton between state
	public void CheckShowLoginBonus()
	{
		if (UserData.Instance.User.login_bonus != null) {
			if (UserData.Instance.User.login_bonus.show || UserModel.loginBonusShowNext)
			{
				// Both are cleared before the delayed call runs so the bonus is not queued twice, nor
				// again on the next return home. IsShowing guards against a controller that is already open.
				UserModel.loginBonusShowNext = false;
				UserData.Instance.User.login_bonus.show = false;

				SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(delegate {
					if(!LoginBonusController.IsShowing) {
						LoginBonusController controller = ViewsManager.Instance.GetController<LoginBonusController>(GUIController.GUIType.POPUP);
						controller.ShowRewards();
					}
				}, 0.2f);
			}
		}
	}
	
	/// <summary>
	/// Shows only the first news item that still has show_popup set to 1. Acknowledging it posts
	/// that id, clears the flag locally on success, and calls this method again to show the next
	/// item. When none remain, it falls through to the login bonus.
	/// </summary>
	public void ShowAnnouncementPopup() {
		List<AnnouncementItem> popupNews =  anouncementModel.news.FindAll(x => x.show_popup == 1);
		if (popupNews != null && popupNews.Count > 0)
		{
			for (int i = 0; i < popupNews.Count; i++)
			{
				// The callback runs after the loop has exited, but because of the break, i is
				// still 0 at that point, so popupNews[i] refers to the item shown.
				MessageBox.Show("Announcement",GUIHelper.FitWord( popupNews[i].content,70) ,"OK", null,false,delegate() {
					ViewsManager.Instance.ShowLoadingSpiner(true, true);
					
					Dictionary<string, string> postData = new Dictionary<string, string>();
					ApiAnnouncementUpdateShow param = new ApiAnnouncementUpdateShow();
					
					param.news_ids = new List<int>();
					// Only the displayed item's id is sent, so each confirmed popup is one
					// request.
					param.news_ids.Add(popupNews[i].news_id);
					string str = param.ToString();
					Debug.Log("post data: " + str);
					postData.Add("data", str);
					
					ServerApi.Instance.ReadObject<ServerApiResponse<Announcement>, Announcement> (
						ApiAnnouncementUpdateShow.ApiUpdateShow, delegate(object error) 
						{
						// On failure, once the error is dismissed, the same item is offered again,
						// because its flag has not been cleared.
						ViewsManager.Instance.ShowApiError(error as ApiError,delegate() {
							ViewsManager.Instance.HideLoadingSpiner(false);
							ShowAnnouncementPopup();
						}, null);
					}, delegate(object response) 
						{
						// The cached announcement data is marked dirty so it is fetched again
						// later, and clearing show_popup locally is what moves the chain on to the
						// next item.
						SimpleApiCache.Instance.DirtyFlag(SimpleApiCache.ANNOUNCEMENT);
						ViewsManager.Instance.HideLoadingSpiner(false);
						anouncementModel.news.Find(x => x.news_id == popupNews[i].news_id).show_popup = 0;
						ShowAnnouncementPopup();
					}, postData, RequestType.POST);
				});
				
				break;
			}
		}
		else
		{
			CheckShowLoginBonus();
		}
	}
	
	public void DisplayPlayerStatus()
	{
		uint postCount = 0u;
		// Mail counts are read only outside the tutorial; in tutorial modes postCount stays 0,
		// which hides the news badge below.
		if (tutorialMode <= 0) {
			if(UserData.Instance.User.post_box != null) {
				NewsController.CheckUnreadNews();
				postCount = UserData.Instance.User.post_box.gifts + UserData.Instance.User.post_box.news;
			}
		}		
		// The announcement indicator starts hidden; CheckAnnouncement turns it back on when there
		// is unread news.
		wgtAnnouncement.transform.FindChild("Idicator").gameObject.SetActive(false);
		// Outside the tutorial, breaking news is shown and usable. In mode 1, or when forced to
		// adventure, it is hidden. In any other tutorial mode it is shown but disabled.
		if(tutorialMode <= 0)
		{
			CheckAnnouncement();
			wgtBreakingNews.SetActive(true);
		}
		else if (tutorialMode == 1 || isForceToAdventure)
		{
			wgtBreakingNews.SetActive(false);
		}
		else
		{
			wgtBreakingNews.SetActive(true);
			GUIHelper.EnableWidgetButton(wgtBreakingNews.gameObject, false, true);
		}

		// The firework is parented to this menu, so it is also removed if the menu is destroyed
		// before the 1.8 second timer fires; the null check covers that case.
		if(wgtBreakingNews.activeSelf && tutorialMode <= 0 && Utility.IsCanAnimateLastestWinnwers()){
			GameObject firework = Instantiate(fireworkPrefab) as GameObject;
			firework.transform.parent = this.transform;
			firework.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			firework.transform.position = new Vector3(wgtBreakingNews.transform.position.x, wgtBreakingNews.transform.position.y - 0.1f, wgtBreakingNews.transform.position.z - 0.1f);

			SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(
				delegate() {
					if(firework != null) {
						Destroy(firework);
					}
				}, 1.8f);
		}
		
		// The friend hint appears only on page 0, outside the tutorial and without events. With
		// pending requests it shows the count. With no requests, only the first visit shows the
		// bare title, after which the saved flag hides it.
		if (tutorialMode <= 0 && scroller.CurrentPage == 0 && !haveEvents){
			lblFriendNotification.transform.parent.gameObject.SetActive(UserData.Instance.numberFriendRequest > 0 || !Setting.Instance.HasShowedFriendNotificationHint);
			if (UserData.Instance.numberFriendRequest > 0) {
				GUIHelper.SetNotification(lblFriendNotification.transform.parent.FindChild("Background").gameObject, lblFriendNotification, UserData.Instance.numberFriendRequest.ToString());
				Setting.Instance.HasShowedFriendNotificationHint = true;
				Setting.Instance.save();
			} else if (Setting.Instance.HasShowedFriendNotificationHint) {
				lblFriendNotification.transform.parent.gameObject.SetActive(false);
			} else {
				lblFriendNotification.transform.parent.FindChild("Background").gameObject.SetActive(false);
				lblFriendNotification.gameObject.SetActive(false);
				
				Setting.Instance.HasShowedFriendNotificationHint = true; //the title is back but the number is gone.
				Setting.Instance.save();
			}
		}
		
		// This request badge is updated regardless of tutorial mode or page.
		if (UserData.Instance.numberFriendRequest > 0)
		{
			wgtRequestText.transform.parent.gameObject.SetActive(true);
			GUIHelper.SetNotification(wgtRequestText.transform.parent.FindChild("Background").gameObject, wgtRequestText,UserData.Instance.numberFriendRequest.ToString());
		}
		else
		{
			wgtRequestText.transform.parent.gameObject.SetActive(false);
		}

		if (postCount > 0)
		{
			wgtNews.transform.parent.gameObject.SetActive(true);
			GUIHelper.SetNotification(wgtNews.transform.parent.FindChild("Background").gameObject, wgtNews, postCount.ToString());
		}
		else
		{
			wgtNews.transform.parent.gameObject.SetActive(false);
		}
		
		// The avatar starts from the current deck's leader; the swap cycle then steps through the
		// deck from curMonsterIndex.
		MonsterStats leader = UserData.Instance.User.FindMonster(UserData.Instance.User.CurrentDeck.leader);
		
		LoadMonsterTexture(leader);
		
	
		
		// The swap effect stays hidden until a fade-out begins.
		Transform effect = texLeader.transform.FindChild("Effect");
		
		if(effect != null) {
			effect.GetComponent<MeshRenderer>().enabled = false;
		}
	}

	/// <summary>
	/// Loads the monster's image asynchronously and applies it through SetAvartar when it arrives.
	/// A null monster does nothing.
	/// </summary>
	void LoadMonsterTexture(MonsterStats monster) {
		if (monster != null)
		{
			
			// With local resources, a missing image leaves the current texture in place. The
			// remote path substitutes the monster placeholder, and a load failure is only logged.
			if(DevelopmentSettings.USE_LOCAL_RESOURCE) {
				ResourceManager.Load<Texture2D>(monster.LargeIcon, delegate(string url, object data) 
				                                {
					if (data != null)
					{
						SetAvartar(monster, data as Texture2D);
					}
				});
			} else {
				ResourceManager.Load<Texture2D>("Monster", monster.ResourceId, delegate (string url, object data) 
				                                {
					if (data == null) data = SetTexture.MonsterPlaceHolder;
					if (data != null)
					{
						Texture2D tex = data as Texture2D;
						SetAvartar(monster,tex);
					}
				}, delegate(string url, object error) 
				                                {
					Debug.Log("*** Fail to load resource: " + url);
				});
			}
		}
	}

	/// <summary>
	/// Dead monsters are drawn with the greyscale shader and living ones with the transparent color
	/// shader. The texture is then scaled, and its vertical position is set from the monster's
	/// offset.
	/// </summary>
	void SetAvartar(MonsterStats monster, Texture2D tex) {
		if(monster.IsDead) {
			texLeader.shader = GUIHelper.GetGreyScaleShader();
		} else {
			texLeader.shader = GUIHelper.GetTransparentColorShader();
		}

		texLeader.mainTexture = tex;
		GUIHelper.ScaleMonserTexture(monster, texLeader, DevelopmentSettings.sMonsterScaleMedium);
		Vector3 position = texLeader.gameObject.transform.localPosition;
		position.y = monster.offset;
		texLeader.gameObject.transform.localPosition = position;
	}
	
	/// <summary>
	/// User can be null here, so every per-frame update is skipped until it is set.
	/// </summary>
	void Update()
	{
		if (UserData.Instance.User != null) { // why  would UserData.Instance.User = null ,for some case user is login ok, but not in map
			// update pumpkin progress
			if (UserData.Instance.User.IsPumpkinInProgress)
			{
				// Refreshes the pumpkin slider every 30th frame, which is twice a second at 60
				// fps, rather than every frame.
				if (Time.frameCount % 30 == 0)
				{
					UserData.Instance.User.pumpkin.UpdatePumpkinProgress();
					uiPumpkinSlider.sliderValue = UserData.Instance.User.pumpkin.Progress;
				}
			}
			
			// monster swap
			if (enableSwap) {
				UpdateMonsterSwap();
			}
		} 
	}
	

	/// <summary>
	/// Runs the avatar cycle. While the timer counts down, any held mouse button resets it to
	/// SWAP_AVATAR_TIME. Below zero, the leader fades out over 0.5 s, the next deck monster is
	/// loaded, and it fades in over 1 s; full alpha restarts the 10 second timer.
	/// </summary>
	void UpdateMonsterSwap() {
		// update time
		if(cooldownSwapTime < 0) {
			if(!isFadeIn) {
				// Full alpha means this is the first fade-out frame, so the sprite effect is shown
				// and restarted once per swap.
				if(texLeader.alpha == 1.0f) {
					Transform effect = texLeader.transform.FindChild("Effect");
					if(effect != null) {
						NcSpriteAnimation spriteAnimation = effect.GetComponent<NcSpriteAnimation>();
						if(spriteAnimation != null) {
							effect.GetComponent<MeshRenderer>().enabled = true;
							spriteAnimation.ResetAnimation();
						}
					}
				}

				texLeader.alpha -= Time.deltaTime / fadeDuration;
				if(texLeader.alpha <= 0) {
					texLeader.alpha = 0f;
					// Alpha is clamped to exactly 0 here, which the equality test in the fade-in
					// branch relies on to load the next monster only once.
					isFadeIn = true;
					fadeDuration = 1.0f;
				}
			}
			else {
				if(texLeader.alpha == 0) {
					// find mosnter index
					string szMonstser = null;
					MonsterStats monstermodel = null;
					// Advances with wrap-around and skips deck entries that FindMonster cannot
					// resolve. With 3 monsters and index 2, the next index is 0.
					while(monstermodel == null) {
						curMonsterIndex++;
						if(curMonsterIndex >= curDeck.monsters.Count) {
							curMonsterIndex = 0;
						}
						szMonstser = curDeck.monsters[curMonsterIndex];
						monstermodel = UserData.Instance.User.FindMonster(szMonstser);
					}
					
					// load new texture
					LoadMonsterTexture(monstermodel);
				}
				
				// The texture arrives asynchronously, so the new image may appear partway through
				// this fade-in.
				texLeader.alpha += Time.deltaTime / fadeDuration;
				if(texLeader.alpha >= 1f) {
					texLeader.alpha = 1.0f;
					cooldownSwapTime = SWAP_AVATAR_TIME;
					// cancel animation
					Transform effect = texLeader.transform.FindChild("Effect");
					if(effect != null) {
						effect.GetComponent<MeshRenderer>().enabled = false;
					}
				}
			}
		}
		else {
			// clear time if dectect touch 
			if(Input.GetMouseButton(0)) {
				// Holding a touch keeps postponing the swap.
				cooldownSwapTime = SWAP_AVATAR_TIME;
			}
			else {
				// Crossing zero resets the phase to a fade-out using the 0.5 second duration.
				cooldownSwapTime -= Time.deltaTime;
				if(cooldownSwapTime < 0) {
					isFadeIn = false;
					fadeDuration = 0.5f;
				}
			}
		}
	}

	/// <summary>
	/// Resets every indicator to "page_other" and then marks the child at the page index as
	/// current. Leaving page 0 for page 1 also hides the friend hint.
	/// </summary>
	void UpdatePageIndicators(int page)
	{
		foreach (Transform childTransform in _pageIndicatorGroup.transform) {
			GUIHelper.SetUISprite(childTransform.gameObject, "page_other", true);
		}
		GUIHelper.SetUISprite(_pageIndicatorGroup.transform.GetChild(page).gameObject, "page_current", true);

		if (page == 1) {//breaking news page.
			lblFriendNotification.transform.parent.gameObject.SetActive(false);
		}
	}
	
	#endregion
	#region EventHandle
	
	/// <summary>
	/// Like the other building handlers, this ignores taps while the pages are scrolling and locks
	/// scrolling before leaving the menu.
	/// </summary>
	void OnClickAdventure(GameObject go)
	{
		if (scroller.IsScrolling) return;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		
		scroller.EnableScroll = false;

		//move to adventure page.
		if (IsTutorial)
		{
			// In the menu tutorial, the step is recorded on the server first; the finger and the
			// next step change only on success, so a failed mark leaves the tutorial where it was.
			UserData.Instance.MarkTutorialStep(UserData.Instance.User.tutorial_data.current_place_id, UserData.Instance.User.tutorial_data.current_step_id, delegate(bool success) {
				if (success) {
					ViewsManager.Instance.HideFinger();
					UserData.Instance.User.tutorial_data.NextStep();
					GameFlowBehaviour.RouteTutorialFlow();
				}
			});
		}
		else
		{
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			// An open dungeon takes priority over the adventure map.
			if(UserData.Instance.User.current_dungeon != null)
			{
				State.setState(DungeonState.instance);
			}
			else
			{
				State.setState(AdventureState.instance);
			}
		}
	}
	
	void OnClickFrightClub(GameObject go)
	{
		if (scroller.IsScrolling) return;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		scroller.EnableScroll = false;

		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		// The arena id must be copied into the PvP state before switching to it.
		PvPState.Instance.arena_id = UserData.Instance.User.pvp.arena_id;
		State.setState(PvPState.Instance);
	}
	
	void OnClickPumpkin(GameObject go)
	{
		if (scroller.IsScrolling) return;
		scroller.EnableScroll = false;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(PumpkinState.Instance);
	}
	
	void OnClickLodge(GameObject go)
	{
		if (scroller.IsScrolling) return;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		scroller.EnableScroll = false;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(LodgeState.Instance);
	}
	
	void OnClickFarmerMarket(GameObject go)
	{
		if (scroller.IsScrolling) return;
		scroller.EnableScroll = false;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(FarmerMarketState.Instance);
	}
	
	void OnClickCafe(GameObject go)
	{
		if (scroller.IsScrolling) return;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);

		scroller.EnableScroll = false;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(CafeState.Instance);
	}
	
	void OnClickDojo(GameObject go)
	{
		if (scroller.IsScrolling) return;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		scroller.EnableScroll = false;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(DojoState.Instance);
	}
	
	void OnClickBank(GameObject go)
	{
		if (scroller.IsScrolling) return;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(BankState.Instance);
	}

	/// <summary>
	/// Fetches the latest gacha winners and shows them in a poster popup. Scrolling is restored on
	/// an API error or when the popup is hidden, and the popup object is destroyed on hide.
	/// </summary>
	void OnClickBreakingNews(GameObject go)
	{
		if (scroller.IsScrolling) return;
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		scroller.EnableScroll = false;

		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		string post_data = ServerApi.EMPTY_JSON;
		ServerApi.Instance.ReadObject<ServerApiResponse<BreakingNewsModel>, BreakingNewsModel> (ApiFarmerMarket.newest_gacha,
			post_data, delegate(object error) {
				scroller.EnableScroll = true;
				ViewsManager.Instance.HideLoadingSpiner(false);
				ViewsManager.Instance.ShowApiError(error as ApiError, null, delegate { });
			}, delegate(object response) {
				ViewsManager.Instance.HideLoadingSpiner(false);

		        BreakingNewsModel model = response as BreakingNewsModel;
		        MarketPosterPopup objPopupPoster = PopupManager.Instance.CreatePopup(breakingNewsPopup);
			    objPopupPoster.hideOnTapBackground = false;
		        objPopupPoster.gameObject.GetComponent<BreakingNewsController>().InitData(model);
		        objPopupPoster.OnHide += delegate(Popup obj) {
		            scroller.EnableScroll = true;
		            Destroy(objPopupPoster.gameObject);
		    	};
		        objPopupPoster.Show();
				TrackEvent.Intance.LogEvent("last_three_gacha_users", AnalyticPositionConstant.FARMERS_BREAKING_NEWS, null, null);
			}, RequestType.POST);
	}

	/// <summary>
	/// Deferred by one frame. It only acts when the scroller is heading to page 0, moving it to
	/// page 1 and hiding the hint.
	/// </summary>
	void OnFriendNotificationClick(GameObject go) {
		SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(delegate {
			if(scroller.PageTarget == 0)
			{
				scroller.PageTarget = 1;
				lblFriendNotification.transform.parent.gameObject.SetActive(false);
			}
		});
	}
	
	/// <summary>
	/// Changes the button enabled state only, except for the Adventure child, whose GameObject is
	/// toggled. SetActiveAllButton below toggles whole objects and also includes pvp.
	/// </summary>
	void SetEnableAllButton(bool enable)
	{
		
		
		GUIHelper.EnableWidgetButton(wgtBank, enable, false);
		this.transform.FindChild("Adventure").gameObject.SetActive(enable);
		GUIHelper.EnableWidgetButton(wgtPumpkin, enable, false);
		GUIHelper.EnableWidgetButton(wgtLodge, enable, false);
		GUIHelper.EnableWidgetButton(lodgeObject, enable, false);
		GUIHelper.EnableWidgetButton(wgtCafe, enable, false);
		GUIHelper.EnableWidgetButton(wgtFarmerMarket, enable, false);
		GUIHelper.EnableWidgetButton(wgtDojo, enable, false);
	}
	void SetActiveAllButton(bool enable)
	{
		wgtBank.SetActive(enable);
		this.transform.FindChild("Adventure").gameObject.SetActive(enable);
		wgtPumpkin.SetActive(enable);
		wgtLodge.SetActive(enable);
		lodgeObject.SetActive(enable);
		wgtCafe.SetActive(enable);
		wgtFarmerMarket.SetActive(enable);
		wgtDojo.SetActive(enable);
		pvp.SetActive(enable);
	}
	/// <summary>
	/// On resume, the countdown is rebuilt from the clock and the server values, since the
	/// one-second coroutine does not tick while the app is paused.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause && State.currentState == MainMenuState.Instance && enablePvP)
		{
			StartPvPCountDown();
		}
	}
	/// <summary>
	/// The PvP panel is shown only for a positive arena id; otherwise enablePvP is cleared and the
	/// panel is left as it is.
	/// </summary>
	public void StartPvPCountDown(){

		if(UserData.Instance.User.pvp.arena_id > 0)
		{
			pvpInfo.SetActive(true);
			pvp.SetActive(true);
			enablePvP = true;
			StartCountDown();
		}
		else
		{
			enablePvP = false;
		}
	}
	/// <summary>
	/// Subtracts the seconds elapsed since pvp.time from remaining_time, then rolls phases forward
	/// until time is left. For example, in phase 2 with 3600 s remaining and 7200 s elapsed, the
	/// result is -3600; this becomes phase 3 with 169200 s, shown as 1 day 23 h 0 min.
	/// </summary>
	public void StartCountDown()
	{
		arenaName.text = UserData.Instance.User.pvp.arena_name;
		
		float timePass = (float)(Utility.ConvertToUnixTimestamp(DateTime.Now)  - UserData.Instance.User.pvp.time);
		mTimeCountDown = UserData.Instance.User.pvp.remaining_time - timePass;
		mPvPStatus = UserData.Instance.User.pvp.status;
		while(mTimeCountDown <= 0){
			_PvPNextStatus();
		}
		ShowNewStatus();
		ShowCountDown();
		// The flag is set by the coroutine itself, so repeated calls reuse one running ticker.
		if (pvpCountDownStarted == false)
			StartCoroutine(UpdateCountDown());
	}
	/// <summary>
	/// Phase 3 counts as "ending soon" below 9 hours, because seconds / 3600 / 3 &lt; 3 means fewer
	/// than 9 hours. The red label shows in phase 2 or while ending soon.
	/// </summary>
	private void ShowNewStatus()
	{
		//sub status
		bool endSoon  = mPvPStatus == 3 && ((mTimeCountDown/3600/3)) < 3;
		spriteEndSoon.SetActive(endSoon);
		spriteStartSoon.SetActive(mPvPStatus == 2);
		spriteRedLabel.SetActive(mPvPStatus == 2 || endSoon);
		switch(mPvPStatus)
		{
		case 3:
		{
			labelPvPStatus.text = TEXT_PVP_BATTLE_STATUS_BATTLE;
			break;
		}
		case 2:
		{
			labelPvPStatus.text = TEXT_PVP_BATTLE_STATUS_PRE_BATTLE;
			break;
		}
		case 1:
		{
			labelPvPStatus.text = TEXT_PVP_BATTLE_STATUS_TEAM_PAGE;
			break;
		}
		default:
		{
			break;
		}
		}
	}

	/// <summary>
	/// Adds the next phase's length to the remaining time, carrying over any overshoot. Phase 1
	/// lasts 4 days 21 hours (421200 s), phase 2 lasts 3 hours (10800 s), and phase 3 lasts 2 days
	/// (172800 s), for 604800 s, exactly one week.
	/// </summary>
	private void _PvPNextStatus(){
		switch(mPvPStatus)
		{
		case 1:
		{
			mPvPStatus = 2;
			mTimeCountDown += 3600*3;
			break;
		}
		case 2:
		{
			mPvPStatus = 3;
			mTimeCountDown += 3600*24*2;
			break;
		}
		case 3:
		{
			mPvPStatus = 1;
			mTimeCountDown += 3600*24*4 + 3600* 21;
			break;
		}
		default:
		{
		break;
		}
		}
	}

	/// <summary>
	/// Decrements the countdown once a second forever and advances the phase the same way as
	/// _PvPNextStatus when it reaches zero. It stops only when the MonoBehaviour is disabled or
	/// destroyed.
	/// </summary>
	IEnumerator UpdateCountDown()
	{
		pvpCountDownStarted = true;
		while (true)
		{

			yield return new WaitForSeconds(1f);
			
			mTimeCountDown--;
			ShowCountDown();
			if (mTimeCountDown <=0 )
			{
				switch(mPvPStatus)
				{
				case 1:
				{
					mPvPStatus = 2;
					mTimeCountDown += 3600*3;
					break;
				}
				case 2:
				{
					mPvPStatus = 3;
					mTimeCountDown += 3600*24*2;
					break;
				}
				case 3:
				{
					mPvPStatus = 1;
					mTimeCountDown += 3600*24*4 + 3600* 21;
					break;
				}
				default:
				{
				}
					break;
				}
				ShowNewStatus();
			}
		}
	}
	/// <summary>
	/// Splits the seconds into whole days, hours and minutes. For example, 90061 s gives 1 day, 1
	/// hour and 1 minute.
	/// </summary>
	private void ShowCountDown()
	{
		int day = ((int)(mTimeCountDown/24f/60f/60f));
		int hour = ((int)((mTimeCountDown%86400f)/3600f));
		int min = ((int)((mTimeCountDown%86400f)%3600f/60f));
		countdownDays.text = "" +  day;
		countdownHours.text = "" + hour;
		countdownMins.text = "" + min;
	}

	
	#endregion
#region Tutorial
	/// <summary>
	/// 0 means no tutorial, 1 the early story steps before 19, and 2 to 5 the pumpkin, farmer
	/// market, team and PvP tutorials set in SetupMenuTutorialMode.
	/// </summary>
	public int TutorialMode
	{
		get {
			return tutorialMode;
		}
	}
	private int tutorialMode = 0;
	
	/// <summary>
	/// True only when the tutorial's current place is this menu.
	/// </summary>
	private bool IsTutorial {
		get {
			return UserData.Instance.IsTutorial && UserData.Instance.TutorialPlace == Place.MENU;
		}
	}
	/**
		 * Setup status for Tutorial
		 */
	public void SetupTutorial()
	{
		// Mode 1 sets up the current step only before step 19. Other modes lock scrolling, keep
		// Adventure visible but disabled, and then re-enable only the buttons that mode needs.
		if (tutorialMode == 1)
		{
			Step step = UserData.Instance.User.tutorial_data.CurrentStep;
			if (step != null && step.step_id < 19)
			{
				SetupTutorialStep(step);
			}
		}
		else
		{
			scroller.EnableScroll = false;
			if(this.transform != null)
				this.transform.FindChild("Adventure").gameObject.SetActive(true);
			GUIHelper.EnableWidgetButton(wgtAdventure, false);
			// Mode 5 keeps the existing button states and only disables the colliders below.
			if(tutorialMode != 5)
			{
				SetEnableAllButton(false);
			}
			if (tutorialMode == 2)
			{
				GUIHelper.EnableWidgetButton(wgtPumpkin, true);
			}
			else if (tutorialMode == 3)
			{
				GUIHelper.EnableWidgetButton(wgtPumpkin, true);
				GUIHelper.EnableWidgetButton(wgtFarmerMarket, true);
				wgtPumpkin.GetComponent<BoxCollider>().enabled = false; //to show the text IN THE MIDDLE of the screen. otherwise the narrator box would be right next to pumpkin button.
			}
			else if (tutorialMode == 4)
			{
				GUIHelper.EnableWidgetButton(wgtPumpkin, true);
				GUIHelper.EnableWidgetButton(wgtFarmerMarket, true);
				GUIHelper.EnableWidgetButton(wgtLodge, true);
				GUIHelper.EnableWidgetButton(lodgeObject, true);
				wgtPumpkin.GetComponent<BoxCollider>().enabled = false; //to show the text IN THE MIDDLE of the screen. otherwise the narrator box would be right next to pumpkin button.
				wgtFarmerMarket.GetComponent<BoxCollider>().enabled = false;

			}
			else if (tutorialMode == 5)
			{
				wgtPumpkin.GetComponent<BoxCollider>().enabled = false; //to show the text IN THE MIDDLE of the screen. otherwise the narrator box would be right next to pumpkin button.
				wgtFarmerMarket.GetComponent<BoxCollider>().enabled = false;
				wgtLodge.GetComponent<BoxCollider>().enabled = false;
			}
		}
	}
	/// <summary>
	/// Called when a story dialog closes; tutorialMode decides the next action.
	/// </summary>
	void OnFinishGlobalStory(GlobalStory story)
	{
		if (tutorialMode == 1)
		{
			Step step = UserData.Instance.User.tutorial_data.NextStep();
			SetupTutorialStep(step);
		}
		else if (tutorialMode == 2)
		{
			if(!UserData.Instance.IsCompleteTutorial((int)Place.PUMPKIN_PATCH))
			{
				wgtPumpkin.transform.FindChild("Finger").gameObject.SetActive(true);
			}
			// Records pumpkin step 21 on the server, then enables the pumpkin button whatever the
			// outcome.
			UserData.Instance.MarkTutorialStep(2, 21, delegate(bool success) {
				GUIHelper.EnableWidgetButton(wgtPumpkin, true);
				scroller.EnableScroll = false;
			});
		}
		else if (tutorialMode == 3)
		{
			wgtFarmerMarket.transform.FindChild("Finger").gameObject.SetActive(true);
			GUIHelper.EnableWidgetButton(wgtFarmerMarket, true);
			scroller.EnableScroll = false;
		}
		else if (tutorialMode == 4)
		{
			wgtLodge.transform.FindChild("Finger").gameObject.SetActive(true);
			GUIHelper.EnableWidgetButton(wgtLodge, true);
			GUIHelper.EnableWidgetButton(lodgeObject, true);
			scroller.EnableScroll = false;
		}
		else if(tutorialMode == 5)
		{
			FinishPvpTurorial();
		}
		else
		{
			scroller.EnableScroll = true;
		}
	}
	
	/**
		 * Setup for a step
		 */
	void SetupTutorialStep(Step step)
	{
		// Before step 19, the village is shown destroyed and every button is hidden; steps 19 and
		// 20 keep the buttons visible but disabled.
		if (step.step_id < 19)
		{
			
			this.page1Background.material.mainTexture = Resources.Load("Tutorial/destroyed_village") as Texture2D;
			
			this.SetActiveAllButton(false);
			
			PageScroller pageScroller = base.GetComponent<PageScroller>();
			pageScroller.EnableScroll = false;
		}
		else if (step.step_id < 21)
		{
			this.SetEnableAllButton(false);
			scroller.EnableScroll = false;
			//show big narrator for step 19 & 20.
		}
		
		
		
		// for step 1
		if (step.step_id == 1 || step.step_id == 21)
		{
			// Steps 1 and 21 play their global story, and closing it runs OnFinishGlobalStory.
			globalStoryController = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.POPUP);
			globalStoryController.delegateFinishStory = new StoryDialogController.DelegateFinishStory(OnFinishGlobalStory);
			globalStoryController.ShowStory(step.global_story, 0.5f, 0.5f,true, false);
			
		}
			
			// for step2
		else if (step.step_id == 2)
		{
			// Step 2 shows Adventure, tints the dock, and points the finger at the fixed screen
			// position also used by ForceGotoAdventure.
			this.transform.FindChild("Adventure").gameObject.SetActive(true);
			wgtDock.GetComponent<UISprite>().color = new Color(199 / 255f, 153 / 255f, 230 / 255f);
			ViewsManager.Instance.ShowFingerAt(new Vector3(200, -396, -100), Vector3.up);
		}
	}
	private StoryDialogController globalStoryController;
	/// <summary>
	/// Menu tutorial steps before 19 run locally and call returnHandler right away; any other
	/// tutorial calls it after the server reply. Outside any tutorial neither branch runs, and
	/// returnHandler is not invoked.
	/// </summary>
	public void CheckTutorial(HttpRequest.OnSuccess returnHandler)
	{
		if(IsTutorial && UserData.Instance.User.tutorial_data.current_step_id < 19)
		{
			this.tutorialMode = 1;
			
			this.SetupTutorial();
			returnHandler(null);
		}
		else if(UserData.Instance.IsTutorial)
		{
			SetEnableAllButton(false);
			SetupMenuTutorialMode(returnHandler);
		}
	}
	
	private void SetupMenuTutorialMode(HttpRequest.OnSuccess returnHandler)
	{
		ApiTutorialMark markParam = new ApiTutorialMark();
		// The home menu's place is requested here; the reply's place_data fills unlockedStatus.
		markParam.place_id = (int)Place.HOME_MENU;
		ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel> (ApiTutorial.Place, markParam,
		           delegate(object response) {
			// Request errors retry the whole call after the error is dismissed, so returnHandler
			// waits until a successful response.
			ViewsManager.Instance.ShowApiError(response as ApiError, delegate() {
				SetupMenuTutorialMode(returnHandler);
			}, null);
		}, delegate(object response) {
			TutorialModel data = response as TutorialModel;
			if (data.place != null && data.place.place_data != null) {
				UserData.Instance.unlockedStatus = Model.CreateObject<UnlockedStatus>(data.place.place_data);
			}
			// Without unlock data, nothing below can decide which buttons to open, so a network
			// error is shown and the call retried.
			if (UserData.Instance.unlockedStatus== null)
			{
				ViewsManager.Instance.ShowNetworkError(delegate() {
					SetupMenuTutorialMode(returnHandler);
				}, null, null);
				return;
			}
		
			else
			{
				this.transform.FindChild("Adventure").gameObject.SetActive(true);
				bool coin_pumkin = false; 
					bool defence_monster = false;
					bool pvpOpen = false;


				
			// A finished pumpkin tutorial unlocks the market check, and a finished market tutorial
			// unlocks the team check.
			if(UserData.Instance.IsCompleteTutorial((int)Place.PUMPKIN_PATCH))
					coin_pumkin = true;
				if(UserData.Instance.IsCompleteTutorial((int)Place.FARMER_MARKET))
					defence_monster = true;
				if(UserData.Instance.unlockedStatus.pvp > 0)
					pvpOpen = true;
				// With bank and cafe unlocked, the town buttons are enabled before the tutorial
				// checks below.
				if(UserData.Instance.unlockedStatus.bank_cafe > 0)
				{

					GUIHelper.EnableWidgetButton(wgtPumpkin, true, false);                            
					GUIHelper.EnableWidgetButton(wgtCafe, true, false);                            
					GUIHelper.EnableWidgetButton(wgtBank, true, false);                            
					GUIHelper.EnableWidgetButton(wgtDojo, true, false);
					GUIHelper.EnableWidgetButton(wgtLodge, true, false);
					GUIHelper.EnableWidgetButton(lodgeObject, true, false);
				}
				if (UserData.Instance.unlockedStatus.pumpkin  > 0)
				{

					// Each check below can overwrite tutorialMode, so the last one that applies
					// wins: pumpkin over PvP over team over market. Every matching check still
					// starts its own LoadTutorial request.
					if (coin_pumkin == true)
					{
						if(!UserData.Instance.IsCompleteTutorial((int)Place.FARMER_MARKET))
						{
							tutorialMode = 3;
							LoadTutorial(Place.FARMER_MARKET);
						}
						else
						{
							GUIHelper.EnableWidgetButton(wgtFarmerMarket, true);
						}
					}
					if (defence_monster == true)
					{
						if(!UserData.Instance.IsCompleteTutorial((int)Place.TEAM))
						{
							tutorialMode = 4;
							LoadTutorial(Place.TEAM);
						}
						else 
						{
							GUIHelper.EnableWidgetButton(wgtLodge, true);
							GUIHelper.EnableWidgetButton(lodgeObject, true);
						}
					}
					if(pvpOpen && !UserData.Instance.IsCompleteTutorial((int)Place.PVP))
					{
						tutorialMode = 5;
						LoadTutorial(Place.PVP);
					}
					
					if (!UserData.Instance.IsCompleteTutorial((int)Place.PUMPKIN_PATCH))
					{
						tutorialMode = 2;
						SetupTutorial();
					}


					// While any tutorial is pending, the main buttons are disabled again; the
					// tutorial flow then enables the one it points at.
					if (tutorialMode > 0)
					{
						//have to run tutorial ,from story pumkin
						GUIHelper.EnableWidgetButton(wgtPumpkin, false, true);
						GUIHelper.EnableWidgetButton(wgtFarmerMarket, false, true);
						GUIHelper.EnableWidgetButton(wgtLodge, false, true);
						GUIHelper.EnableWidgetButton(wgtAdventure, false, true);
					}
					
					// At pumpkin step 21 the story runs through SetupTutorialStep; otherwise the
					// pumpkin button is enabled and its finger shown.
					if (tutorialMode == 2)
					{
						Step step = UserData.Instance.User.tutorial_data.CurrentStep;
						if(step != null && step.step_id == 21)
						{
							//have tutorial on pumpkinstory
							SetupTutorialStep(step);
						}
						else //already have local data tutorial pump
						{
							GUIHelper.EnableWidgetButton(wgtPumpkin.gameObject, true);
							
							wgtPumpkin.transform.FindChild("Finger").gameObject.SetActive(true);
						}
					}
				}

				else
				{
					ShowDestroyedVillage();
				} 
					// The PvP button stays hidden during this tutorial setup; the info panel shows
					// only when PvP is unlocked and its tutorial is done.
					pvp.SetActive(false);
				if(UserData.Instance.unlockedStatus.pvp > 0 && pvpOpen == true)
				{
					bool needTutotrial = !UserData.Instance.IsCompleteTutorial((int)Place.PVP);
					pvpInfo.SetActive(!needTutotrial);
				}
				}
			
			returnHandler(null);
		}, RequestType.POST);
	}
	/// <summary>
	/// Fetches the place's tutorial data and plays the story for its first step (step 3 for PvP).
	/// Errors retry after they are dismissed.
	/// </summary>
	void LoadTutorial(Place place)
	{
		ApiTutorialMark markParam = new ApiTutorialMark();
		markParam.place_id = (int) place;
		ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel> (ApiTutorial.Place, markParam,
		           delegate(object response) {
			ViewsManager.Instance.ShowApiError(response as ApiError, delegate() {
				LoadTutorial(place);
			}, null);
		}, delegate(object response) {
			TutorialModel data = response as TutorialModel;
			
			Step step = null;
			switch (place) {
			case Place.FARMER_MARKET: {
					step = data.place.FindStep(1);
					break;
			}
				
			case Place.TEAM: {
					step = data.place.FindStep(1);
					break;
			}
				
			case Place.PVP: {
					step = data.place.FindStep(3);
					break;
			}
			default: break;
			}
			
			if (step != null) {
					PlayStory(step.global_story);
			}
		}, RequestType.POST);
	}
	/// <summary>
	/// Closing the dialog runs OnFinishGlobalStory, which continues according to tutorialMode.
	/// </summary>
	void PlayStory(GlobalStoryScene[] scenes)
	{
	
		globalStoryController = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.POPUP);
		globalStoryController.delegateFinishStory = new StoryDialogController.DelegateFinishStory (OnFinishGlobalStory);
		globalStoryController.ShowStory(scenes, 0.5f, 0.5f, true, false);
		
	}
	/// <summary>
	/// Retries the mark until it succeeds, then leaves the menu for the adventure state.
	/// </summary>
	private void FinishPvpTurorial()
	{
		UserData.Instance.MarkTutorialStep((int)Place.PVP, 3, delegate(bool success) {
			if (! success) {
				FinishPvpTurorial();
				return;
			}
			State.setState(AdventureState.instance);
		});
	}
	/// <summary>
	/// After a successful user fetch, restores every button and scrolling, clears the local
	/// tutorial step, records PvP as completed, and starts the countdown. A failed fetch shows a
	/// network error and retries.
	/// </summary>
	void RefreshPvP() {
		UserData.Instance.FetchUserData(delegate (bool s) {
			if (s) {
				SetEnableAllButton(true);
				GUIHelper.EnableWidgetButton(wgtAdventure, true);
				scroller.EnableScroll = true;
				tutorialMode = 0;
				UserData.Instance.User.tutorial_data.current_step_id = 0;
				UserData.Instance.User.tutorial_data.complete_place_ids.Add((int)Place.PVP);
				StartPvPCountDown();
			} else {
				ViewsManager.Instance.ShowNetworkError(delegate () {
					RefreshPvP();
				}, null, null);
			}
		});
	}
	
	/// <summary>
	/// Swaps both page backgrounds and the building sprites to their fire versions, hiding pumpkin
	/// and market. MakePixelPerfect resizes each sprite to its new image.
	/// </summary>
	public void ShowDestroyedVillage()
	{
		this.page1Background.material.mainTexture = Resources.Load("Tutorial/menu_bg_1_fire") as Texture2D;
		this.page2Background.material.mainTexture = Resources.Load("Tutorial/menu_bg_2_fire") as Texture2D;
		
		this.wgtPumpkin.gameObject.SetActive(false);
		this.wgtFarmerMarket.gameObject.SetActive(false);
		
		GUIHelper.SetUISprite(wgtBank.transform.FindChild("bank_bg").gameObject, "bank_fire", false);
		wgtBank.transform.FindChild("bank_bg").GetComponent<UISprite>().MakePixelPerfect();
		
		GUIHelper.SetUISprite(wgtDojo.transform.FindChild("dojo_bg").gameObject, "dojo_fire", false);
		wgtDojo.transform.FindChild("dojo_bg").GetComponent<UISprite>().MakePixelPerfect();
		
		GUIHelper.SetUISprite(wgtCafe.transform.FindChild("mingle_bg").gameObject, "cafe_fire", false);
		wgtCafe.transform.FindChild("mingle_bg").GetComponent<UISprite>().MakePixelPerfect();
		
		GUIHelper.SetUISprite(wgtLodge.transform.FindChild("lodge_bg").gameObject, "lodge_fire", false);
		wgtLodge.transform.FindChild("lodge_bg").GetComponent<UISprite>().MakePixelPerfect();
		
		wgtDock.GetComponent<UISprite>().color = new Color(199 / 255f, 153 / 255f, 230 / 255f);
	}
	/// <summary>
	/// Scrolling stays locked until the story closes; with tutorialMode at 0, OnFinishGlobalStory
	/// turns it back on.
	/// </summary>
	public void PlayGlobalStory()
	{
		GlobalStory gStory = UserData.Instance.User.GetGlobalStory((int)Place.HOME_MENU,(int)ScreenId.MAIN_MENU);
		if (gStory != null)
		{
			scroller.EnableScroll = false;
			globalStoryController = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.POPUP);
			globalStoryController.delegateFinishStory = new StoryDialogController.DelegateFinishStory (OnFinishGlobalStory);
			globalStoryController.ShowStory(gStory, false);
		}
	}
	/// <summary>
	/// Disables every building except Adventure and points the finger at it, using the same
	/// position as tutorial step 2.
	/// </summary>
	public void ForceGotoAdventure() {
		scroller.EnableScroll = false;
		GUIHelper.EnableWidgetButton(wgtBank, false, true);
		GUIHelper.EnableWidgetButton(wgtPumpkin, false, true);
		GUIHelper.EnableWidgetButton(wgtLodge, false, true);
		GUIHelper.EnableWidgetButton(wgtCafe, false, true);
		GUIHelper.EnableWidgetButton(wgtFarmerMarket, false, true);
		GUIHelper.EnableWidgetButton(wgtDojo, false, true);
	
		wgtAdventure.SetActive(true);
		ViewsManager.Instance.ShowFingerAt(new Vector3(200, -396, -100), Vector3.up);
	}
#endregion
}
