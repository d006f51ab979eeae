/*
 * Shows one player's profile: name, status, avatar, post count, and the monsters of their current
 * deck in an elliptical scroller, along with the focused monster's name, skill icons and rarity
 * stars. Start fills the header from profileData and wires the buttons and scroller callbacks.
 * ShowDeck then reloads the scroller and centers it on the deck leader. The scroller asks
 * OnEllipseItemAtIndex for each monster view and reports focus and hold events: focus redraws the
 * detail panel and hold opens the shared SkillPopup. The buttons lead to the post list, to a
 * status edit saved through ServerApi, or to a friend request when the profile was opened from the
 * cafe.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ProfileController : GUIController
{
    //ระยะ ใช้กับ GameObject ไอคอน
    private const float _FRIEND_POST_POS_X = -144.2631f;
    public UIButton buttonBack;
    public UIButton buttonHelp;
    public UIButton buttonAddFriend;
    public UIButton buttonPost;
    public UILabel labelPost;
    public GameObject notificationButton;
    public UILabel labelUserName;
    public UILabel labelUserStatus;
    public UISprite spriteUserFrame;
    public UITexture textureUserAvatar;
    public UIButton buttonEditStatus;
    public UISlicedSprite lineSeparate;
    public UIEllipseScroll scrollerMonsters;
    public UITexture spriteMonsterShadowPrefab;
    public UILabel currentMonsterName;
    public Texture texSkillDefault;
    public UITexture[] uiTexSkills;
    public UISprite[] stars;

    /// <summary>
    /// Loaded monster textures, kept by scroller index for the skill popup. Only indexes 0 to 5 are
    /// stored. GetMonsterTextureAtIndex returns null for other indexes and for textures not loaded
    /// yet.
    /// </summary>
    private Texture2D[] monsterTextures = new Texture2D[6];
    public ProfileInputStatusPopup prefabProfileInputStatusPopup;
    private ProfileInputStatusPopup popup;
    
    public ProfileModel profileData;

    /// <summary>
    /// Index of the monster whose details are shown; it stays -1 until the first valid monster is
    /// shown. OnWillFocusEllipseItem skips redrawing when the index is unchanged.
    /// </summary>
    int _mCurrentMonsterIndex = -1;
    int _mCurrentDeckIndex;
    MyDeckController.SelectingMonsterState _mSelectMonsterState;

    IState lastState;
    // Use this for initialization
    void Start ()
    {
	    UIEventListener.Get(buttonBack.gameObject).onClick = OnButtonBackClick;
	    UIEventListener.Get(buttonHelp.gameObject).onClick = OnButtonHelpClick;
		UIEventListener.Get(buttonEditStatus.gameObject).onClick = OnButtonEditStatusClick;
		//ปุ่ม POST COMMENT
		UIEventListener.Get(buttonPost.gameObject).onClick = OnButtonPostClick;
		scrollerMonsters.ellipseItemAtIndex += OnEllipseItemAtIndex;
		scrollerMonsters.ellipseItemScaleAtIndex += OnEllipseItemScaleAtIndex;
														  
		scrollerMonsters.didFocusEllipseItem += OnDidFocusEllipseItem;
		scrollerMonsters.willFocusEllipseItem += OnWillFocusEllipseItem;
		scrollerMonsters.didLoseFocusEllipseItem += OnDidLoseFocusEllipseItem;
		scrollerMonsters.didSelectEllipseItem += OnDidSelectEllipseItem;
		// Hold uses assignment rather than +=, so it replaces any earlier handler.
		scrollerMonsters.didHoldEllipseItem = OnDidHoldEllipseItem;
	    
		labelUserStatus.text = profileData.comment;
		labelUserName.text = profileData.nickname;
		_mCurrentDeckIndex = profileData.getCurrentDeckIndex();
		// The post-count badge is touched only when there is at least one post; with 0 it is left
		// as it was.
		if ( profileData.num_posts > 0 ) {
			notificationButton.SetActive(true);
			labelPost.text = profileData.num_posts.ToString();
		}
		// Arriving from any state other than CafeState gets the player frame and the status edit
		// button. Arriving from the cafe shifts the post button left and shows add-friend.
		// Add-friend is clickable only when friend_status is NotFriend and greyed out otherwise.
		if (ProfileState.Instance.lastState != CafeState.Instance) 
		{	// if this from other fan, this will be player's fans to change avatar's border
			spriteUserFrame.spriteName = "Avatar_player";
			buttonEditStatus.gameObject.SetActive(true);
		} else {
			Vector3 newPos = buttonPost.transform.localPosition;
			newPos.x = _FRIEND_POST_POS_X;
			buttonPost.transform.localPosition = newPos;
			//สถานะเพิ่มเพือน
			buttonAddFriend.gameObject.SetActive (true);
			
			if(profileData.friend_status == (int)ConfigCode.FriendStatus.NotFriend){
				UIEventListener.Get(buttonAddFriend.gameObject).onClick = OnButtonAddFriendClick;
			} else {
				GUIHelper.EnableWidgetButton(buttonAddFriend.gameObject, false, false);
			}
		}
		if(DevelopmentSettings.USE_LOCAL_RESOURCE){
			// In local-resource mode the model's MonsterAvatar texture is used directly; otherwise
			// the avatar is set from avatar_type and avatar.
			textureUserAvatar.mainTexture = profileData.MonsterAvatar;
		}
		else {
			GUIHelper.SetUserAvatar(textureUserAvatar, profileData.avatar_type, profileData.avatar);	
		}
		TrackEvent.Intance.LogEvent ("profile", AnalyticPositionConstant.PROFILE, new Dictionary<string, object>() {{"target_uid", profileData.uid}});
		ShowDeck ();
    }
    
	private void ShowDeck()
	{
		int centerIndex = -1;			
		// The deck index comes from getCurrentDeckIndex in Start. centerIndex is the leader's
		// position within the deck.
		Deck deck = profileData.decks [_mCurrentDeckIndex];
		centerIndex = deck.leaderIndex;
		// The scroller is reloaded first so its items exist before the leader is selected.
		scrollerMonsters.reloadEllipse(false);
		scrollerMonsters.SelectEllipseItem(centerIndex, false);
	}

    // Update is called once per frame
    void Update ()
    {
	    
    }

    private void OnButtonBackClick(GameObject go)
    {
    	ViewsManager.Instance.ShowLoadingSpiner(true, true);
		// Returns to whichever state opened the profile, as stored in ProfileState.lastState.
		State.setState(ProfileState.Instance.lastState);
    }

	private void OnButtonHelpClick(GameObject go)
	{
		GUIHelper.ShowHelp("the_lodge_profile", null);
	}

	private void OnButtonEditStatusClick(GameObject go)
	{
		popup = PopupManager.Instance.CreatePopup<ProfileInputStatusPopup>(prefabProfileInputStatusPopup);
		popup.statusText.text = labelUserStatus.text;
		// Enter hides the popup and calls _EditStatus, which reads popup.statusText, so this popup
		// must still be the one held in the field.
		popup.btnEnterListener = delegate(UIButton button) {UIEventListener.Get(button.gameObject).onClick =  enter =>{popup.Hide();_EditStatus();};};
		popup.btnCancelListener = delegate(UIButton buttonCancel) {UIEventListener.Get(buttonCancel.gameObject).onClick =  cancel =>{popup.Hide();};};
		popup.Show();
	}

	private void OnButtonPostClick(GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ViewsManager.Instance.ShowOverlayBackground(false, true);
		//go postlist
		State.setState(PostState.Instance);
		//listpost
		PostState.Instance.profileData = profileData;
	}

	private void OnButtonAddFriendClick(GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		// The request body is built by string concatenation; for uid 42 it is
		// {"friend_uids":[42]}.
		string jsonData = "{\"friend_uids\":[" + profileData.uid + "]}";
		ServerApi.Instance.ReadObject<ServerApiResponse<object>, object> (ApiCafe.RequestFriends, jsonData, 
		(error) => { // OnFailure
			ViewsManager.Instance.HideLoadingSpiner(false);
			MessageBox.Show("OOPS", LocalizationText.GetText("CANNOT_ADD_FRIEND"), "OK", string.Empty, false, 
			null,  // MessageBox.OnButtonClick buttonListener1
			null,  // MessageBox.OnButtonClick buttonListener2
			null  // MessageBox.OnButtonClick buttonListener3
			);
		},
		(response) => { // OnSuccess
			// Update Cache FriendListModel;
			FriendListModel friendListModel = Model.restore<FriendListModel>(null);
			if ( friendListModel != null ) {
				FriendModel friendModel = new FriendModel( profileData );
				friendListModel.AddFriendOutgoingRequest( friendModel );
				friendListModel.save(string.Empty);
				SimpleApiCache.Instance.DirtyFlag( SimpleApiCache.CAFE );
			}
			
			// The button is disabled only on success; a failure leaves it enabled.
			GUIHelper.EnableWidgetButton(buttonAddFriend.gameObject, false, false);
			ViewsManager.Instance.HideLoadingSpiner(false);
			MessageBox.Show(
				"Friend Request", LocalizationText.GetText("ADD_FRIEND_SUCCESS"), "OK", null, false, 
				null,  // MessageBox.OnButtonClick buttonListener1
				null,  // MessageBox.OnButtonClick buttonListener2
				null  // MessageBox.OnButtonClick buttonListener3
			).hideOnTapBackground = false;
		}, RequestType.POST );
	}

    public GameObject OnEllipseItemAtIndex(UIEllipseScroll e, int index, Transform reuseObj )
    {
		bool isLeader;
		MonsterStats monsterModel = _MonsterModelByIndex(index, out isLeader);
		// No profile data or an index outside the deck gives a null model, and no view is made.
		if ( monsterModel == null )
	    {
		    return null;
	    }
		// reuseObj is a recycled view from the scroller; when one is given, its "Monster" child is
		// looked up by name.
		GameObject view = reuseObj != null ? reuseObj.gameObject : null;
		
		UITexture uiTex = null;		
		if ( view == null ) 
		{
			// A new view holds a UITexture child named "Monster" with a bottom pivot at z -5, plus
			// a shadow instance. The child name must match the FindChild lookup used for reused
			// views.
			view = new GameObject();
			view.transform.localPosition = Vector3.zero;
			view.transform.localScale = Vector3.one;
			uiTex = NGUITools.AddWidget<UITexture>(view);
			uiTex.pivot = UIWidget.Pivot.Bottom;
			uiTex.transform.name = "Monster";
			uiTex.transform.localPosition = new Vector3(0, 0, -5);

			UITexture shadow = Instantiate(spriteMonsterShadowPrefab) as UITexture;
			shadow.transform.parent = view.transform;
			shadow.transform.position = new Vector3(0, 28f, 0);
		} else {
			uiTex = view.transform.FindChild ("Monster").GetComponent<UITexture> ();
		}
		// Texture loads are asynchronous. The view is returned right away, and the callback later
		// sets shader, texture and scale on the captured uiTex.
		uiTex.enabled = true;
		if(DevelopmentSettings.USE_LOCAL_RESOURCE){
			ResourceManager.Load<Texture2D>(monsterModel.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"), 
				delegate(string url, System.Object data){
					if(data != null){
						Texture2D texture = data as Texture2D;
						// Dead monsters use the grey-scale shader and living ones the transparent
						// colored shader. The size is first made pixel-perfect, then scaled by
						// ScaleMonserTexture, then multiplied by sMonsterScaleNormal on top of
						// that result.
						uiTex.shader = monsterModel.IsDead ? GUIHelper.GetGreyScaleShader() : GUIHelper.GetTransparentColorShader(); 
						uiTex.mainTexture = texture;
						uiTex.MakePixelPerfect();
						GUIHelper.ScaleMonserTexture(monsterModel, uiTex.gameObject);
						uiTex.gameObject.transform.localScale = uiTex.gameObject.transform.localScale * DevelopmentSettings.sMonsterScaleNormal;
						if(index < monsterTextures.Length){
							monsterTextures[index] = texture;
						}
					}
				});
		}
		else{
			//ทรัพยากรโหลด
			ResourceManager.Load<Texture2D> ("Monster", monsterModel.ResourceId,
			(string url, System.Object data) => { // OnSuccess
				if(data == null){
					// A missing remote texture falls back to the monster placeholder, so the next
					// check fails only if the placeholder is null as well.
					data = SetTexture.MonsterPlaceHolder;
				}
				if(data != null){
					Texture2D texture = data as Texture2D;
					uiTex.shader = monsterModel.IsDead ? GUIHelper.GetGreyScaleShader() : GUIHelper.GetTransparentColorShader(); 
					uiTex.mainTexture = texture;
					uiTex.MakePixelPerfect();
					GUIHelper.ScaleMonserTexture(monsterModel, uiTex.gameObject);
					uiTex.gameObject.transform.localScale = uiTex.gameObject.transform.localScale * DevelopmentSettings.sMonsterScaleNormal;
					if(index < monsterTextures.Length){
						monsterTextures[index] = texture;
					}
				}
			},
			delegate(string url, System.Object fault) { // OnFailure
				// On failure the view keeps its current texture and only a log line is written.
				Debug.Log("*** Load texture false: " + url);
			});
		}
		return view;
	}
    
    public Vector3 OnEllipseItemScaleAtIndex(UIEllipseScroll e, int index)
	{
		// Every item keeps unit scale regardless of its index.
		return new Vector3 (1.0f, 1.0f, 1.0f);
	}

	public void OnDidFocusEllipseItem(UIEllipseScroll e, int index)
	{
		_ShowMonsterDetail(index);
	}
    
	public void OnWillFocusEllipseItem(UIEllipseScroll e, int index)
	{
		// Will-focus skips the redraw when that monster's details are already shown, whereas
		// did-focus always redraws.
		if(_mCurrentMonsterIndex == index){
			return;
		}
		_ShowMonsterDetail(index);
	}

	public void OnDidLoseFocusEllipseItem(UIEllipseScroll e, int index)
	{
		// Accessories at the index are removed only when the selecting state is something other
		// than SelectingNone.
		if ( _mSelectMonsterState != MyDeckController.SelectingMonsterState.SelectingNone ) {
			scrollerMonsters.RemoveAccessoriesAtIndex(index);
		}
	}

	public void OnDidSelectEllipseItem(UIEllipseScroll e, int index)
	{
	}
    
	public void OnDidHoldEllipseItem(UIEllipseScroll ellipseScroll, int index)
	{
		// A hold acts only on the focused item; holds on other items are ignored.
		if (index == scrollerMonsters.getCurrentFocusItemIndex()) {
			_OnHoldMonsterAtIndex(index);
		}
	}

	public Texture2D GetMonsterTextureAtIndex(int index)
	{
		Texture2D texture = null;
		if(index < monsterTextures.Length){
			texture = monsterTextures[index];
		}
		return texture;
	}

	private void _OnHoldMonsterAtIndex(int index)
	{
		bool isLeader;
		MonsterStats monsterModel = _MonsterModelByIndex(index, out isLeader);
		if ( monsterModel != null  ) {
			// Unity's Input.ResetInputAxes clears the current input before the popup opens.
			Input.ResetInputAxes();
			_ShowMonsterDetailPopup(monsterModel);
		}
		SkillPopup skillPopupCtl = ViewsManager.Instance.GetController<SkillPopup>(GUIType.NONE);
		// _ShowMonsterDetailPopup already locks touch when it activates the popup, so this lock
		// applies only when the popup is still inactive here, such as when no monster was found.
		// The texture and skill icons are set in either case.
		if(!skillPopupCtl.gameObject.activeSelf){
			skillPopupCtl.LockTouch(true);
		}
		// The texture is null for index 6 and above, or before loading finishes.
		skillPopupCtl.SetMonsterTexture(GetMonsterTextureAtIndex(index));
		skillPopupCtl.SetSkillTexture(uiTexSkills);
	}

	private void _ShowMonsterDetailPopup(MonsterStats monsterModel)
	{
		SkillPopup skillPopupCtl = ViewsManager.Instance.GetController<SkillPopup>(GUIType.NONE);
		// Returning when the popup is already shown also keeps the OnHide handler from being added
		// twice.
		if(skillPopupCtl.gameObject.activeSelf){
			return;
		}	
		skillPopupCtl.LockTouch(true);
		
		Popup popupScript = skillPopupCtl.gameObject.GetComponent<Popup>();
		popupScript.OnHide += _OnHideDetailPopup;
		// Once the popup is ready, _OnShowedPopup unlocks touch.
		popupScript.readyCallback = _OnShowedPopup;

		skillPopupCtl.gameObject.SetActive(true);
		ViewsManager.Instance.ShowOverlayBackground(true, false);
		skillPopupCtl.ShowPopup(monsterModel);
	}
	
	private void _OnShowedPopup ()
	{
		SkillPopup skillPopupCtl = ViewsManager.Instance.GetController<SkillPopup>(GUIType.NONE);
		skillPopupCtl.LockTouch(false);
	}
	private void _OnHideDetailPopup(Popup p)
	{	
		// Unsubscribing here lets the next _ShowMonsterDetailPopup subscribe again without
		// creating duplicates.
		p.OnHide -= _OnHideDetailPopup;
		p.readyCallback = null;
		ViewsManager.Instance.HideOverlayBackground (false);
	}

    private MonsterStats _MonsterModelByIndex(int index, out bool isLeader)
    {
	    if (profileData == null)
	    {
		    isLeader = false;
		    return null;
	    }

	    Deck deck = profileData.decks [_mCurrentDeckIndex];
	    // Example: with three monsters in the deck, indexes 0 to 2 return a monster, while -1 or 3
	    // return null.
	    if (index < 0 || index >= deck.monsters.Count) {
		    isLeader = false;
		    return null;
	    }
	    MonsterStats monsterModel = profileData.getMonsterByID(deck.monsters[index]);
		// A monster is the leader when its user_monster_id equals deck.leader. An id that
		// getMonsterByID can't resolve gives null and false.
		isLeader = (monsterModel != null) ? monsterModel.user_monster_id == deck.leader : false;
		return monsterModel;
    }

    private void _ShowMonsterDetail(int index)
    {
		bool isLeader;
		MonsterStats monsterModel = _MonsterModelByIndex(index, out isLeader);
		int rarity = 0;
		// With no monster, the name shows "---", all five slots get the default skill texture, and
		// the stars get rarity 0. _mCurrentMonsterIndex is left unchanged.
		if ( monsterModel == null  ) {
			currentMonsterName.text = "---";
			for(int i = 0; i < 5; i++){
				uiTexSkills[i].material.mainTexture = texSkillDefault;
			}
		} else {
			_mCurrentMonsterIndex = index;
			rarity = monsterModel.rarity;
			int skillCount = monsterModel.skills.Length;
			// There are always five skill slots, so uiTexSkills needs at least five entries. With
			// skillCount 2, slots 0 and 1 load icons and slots 2 to 4 get the default texture.
			for(int i = 0; i < 5; i++){
				Texture tex = texSkillDefault;
				if(i < skillCount){
					uiTexSkills[i].gameObject.SetActive(true);
					if(DevelopmentSettings.USE_LOCAL_RESOURCE){	
						// i is copied to slot because the load callback may run after the loop has
						// moved on.
						int slot = i;
						ResourceManager.Load<Texture2D>( monsterModel.skills[i].Icon, DevelopmentSettings.GetDefaultResourcePath("skill"), 
							delegate(String url, System.Object data){
								if(data != null){
									tex = (Texture2D)data;
									// The loaded icon is placed on a new Unlit/Transparent Colored
									// material assigned to that slot.
									uiTexSkills[slot].material = new Material(Shader.Find("Unlit/Transparent Colored"));
									uiTexSkills[slot].material.mainTexture = tex;
								}
							});
					}
					else{
						GUIHelper.SetTexture(uiTexSkills[i].gameObject, "SkillIcons", monsterModel.skills[i].ResourceId, SetTexture.SkillIconPlaceHolder);
					}
				}
				else{
					uiTexSkills[i].material.mainTexture = tex;
				}
			}
			currentMonsterName.text = monsterModel.name;
		}
		GUIHelper.SetMonsterRarity(stars, rarity);
    }
    
	private void _EditStatus()
	{
		string editStatus = popup.statusText.text;
		// Nothing is sent when the text is unchanged. A changed but blank text shows BLANK_MESSAGE
		// and keeps the old status.
		if(editStatus != labelUserStatus.text){
			if(Utility.IsStringBlank(editStatus)){
				MessageBox.Show("OOPS", LocalizationText.GetText("BLANK_MESSAGE"), "OK", null, false);
				return;
			}
			Feeds feed = new Feeds();
			feed.comment = editStatus;
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			ServerApi.Instance.ReadObject<ServerApiResponse<object>, object> (ApiProfile.Commment, feed, 
			(response) => { // OnFailure
				ViewsManager.Instance.HideLoadingSpiner(false);
				ApiError apiError = (ApiError)response;
				MessageBox.Show("OOPS", apiError.message, string.Empty, "OK",
				false, delegate() { 
				},
				delegate() { 
				});
			},
			(response) => { // OnSuccess
				ViewsManager.Instance.HideLoadingSpiner(false);
				// The label changes only after the server accepts. A failed request leaves the old
				// status shown, and the next edit is compared against it.
				labelUserStatus.text = editStatus;
			}, RequestType.POST
			);
		}
	}
}
