/*
 * Drives the deck screen: it fills the deck popup from the user's decks, shows the current deck in
 * either the ellipse or the grid view, and answers those views' callbacks for monster lookup,
 * leader choice, removal, adding and long press. Each deck edit changes the local UserModel first
 * and then posts to the server; the request's first callback puts the old value back and redraws.
 * mSelectMonsterState decides which buttons and controls respond. Until tutorial place 10 is
 * complete, Start hands control to a step machine in DoTutorial that advances on story-dialog and
 * skill-popup callbacks and on choosing the first deck.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MyDeckController : GUIController {
	/// <summary>
	/// Tutorial place id for this screen; OnSelectDeckChange also writes it into
	/// currentTutorialStep, where its value 10 selects case 10 of DoTutorial.
	/// </summary>
	private const int PLACE_ID = 10;

	/// <summary>
	/// Outgoing notifications to whichever deck view is active; LoadData binds them to the ellipse
	/// view, and OnChangeDeckMode rebinds all three on each toggle.
	/// </summary>
	public delegate void OnSelectUpdateMonster(SelectingMonsterState selectingState);
	public OnSelectUpdateMonster onSelectUpdateMonster;
	public delegate void DidAddNewMonster(int index);
	public DidAddNewMonster didAddNewMonster;
	public delegate void RefreshMonsterAtIndex(int index);
	public RefreshMonsterAtIndex refreshMonsterAtIndex;

	/// <summary>
	/// The state reaches the active view through onSelectUpdateMonster; OnBack ignores Remove and
	/// Leader and closes the picker for AddNew.
	/// </summary>
	public enum SelectingMonsterState {
		SelectingNone, SelectingRemove, SelectingLeader, SelectingAddNew, SelectingDetail
	}

	public GameObject comboBox;
	public UIPopupList popupDecks;
	public UIButton buttonEditDeckName;
	/// <summary>
	/// Original z of the combo box, restored by StartSelectMonster when a selection mode ends;
	/// while a mode is active the box sits at z 0.
	/// </summary>
	private float mComboBoxDepth;

	public GameObject bottomHUD;
	public UIButton buttonRemove;
	public UIButton buttonLeader;
	public UILabel labelRemove;
	public UILabel labelLeader;
	public UIButton buttonDeckMode;
	public UIButton buttonBack;
	public UIButton buttonHelp;
	public UILabel titleMyDeck;
	public UILabel titleSelectMonster1;
	public UILabel titleSelectMonster2;

	public MyDeckEllipseMode deckEllipseMode;
	public MyDeckGridMode deckGridMode;

	public SetDeckNamePopup prefabSetDeckNamePopup;
	public SelectMonsterController prefabSelectMonster;
	SelectingMonsterState mSelectMonsterState = SelectingMonsterState.SelectingNone;

	UserModel playerData = null;
	bool mIsEllipseMode = true;
	int mCurrentDeckIndex = 0;
	/// <summary>
	/// Deck slot the picker will fill; StartAddNewMonster sets it and AddNewMonster reads it. It is
	/// -1 before any pick starts.
	/// </summary>
	int mNewMonsterIndex = -1;
	/// <summary>
	/// Set by LoadData; ShowDeck and OnSelectDeckChange do nothing with deck data until it is true.
	/// </summary>
	bool mIsDataLoaded = false;
	// dictionary collect step and its obj
	Dictionary<int, Step> tutorialStep = new Dictionary<int, Step>();
	/// <summary>
	/// Starting tutorial step; OnTutorial replaces it with the server's step, raised to at least 5,
	/// and DoTutorial increments it after every case except 14.
	/// </summary>
	int currentTutorialStep = 5;
	/// <summary>
	/// Counter that Update counts down to throttle the auto-recover check.
	/// </summary>
	float coolDownTime = 0f;
	GameObject finger;
	/// <summary>
	/// Tutorial frame instance, parented under the UI root rather than under this object, so
	/// CleanUp has to destroy it.
	/// </summary>
	GameObject deckTutorial;
	/// <summary>
	/// Open monster picker, or null; a destroyed Unity object compares equal to null, so
	/// OnHoldMonsterAtIndex's check also treats a destroyed picker as closed.
	/// </summary>
	SelectMonsterController selectMonster;

	void Start() {
		UIEventListener.Get(buttonBack.gameObject).onClick += OnBack;
		UIEventListener.Get(buttonDeckMode.gameObject).onClick += OnChangeDeckMode;
		UIEventListener.Get(buttonEditDeckName.gameObject).onClick += OnEditDeckName;
		popupDecks.onSelectionChange = OnSelectDeckChange;

		// Saved before any selection mode can move the box, because StartSelectMonster restores
		// this value.
		mComboBoxDepth = comboBox.transform.localPosition.z;
		comboBox.SetActive(false);
		buttonLeader.gameObject.SetActive(false);
		buttonRemove.gameObject.SetActive(false);

		// LoadData turns the combo box and both action buttons hidden just above back on, and
		// draws the current deck.
		LoadData();

		// While the tutorial is incomplete Start returns early, so the help button gets no click
		// handler and the screen-open analytics event is not logged.
		if (!UserData.Instance.IsCompleteTutorial(PLACE_ID)) {
			// When the server's tutorial is on another place, step 4 is marked first and the
			// tutorial data is then fetched again, so OnTutorial reads the refreshed
			// tutorial_data; OnLoadDataFailure handles errors from either request.
			if (UserData.Instance.User.tutorial_data.current_place_id != PLACE_ID) {
				ViewsManager.Instance.ShowLoadingSpiner(true, true);
				MarkCompleteTutorial(4, (object r) => {
					GetTutorialData((object response) => {
						UserData.Instance.User.tutorial_data = response as TutorialModel;
						ViewsManager.Instance.HideLoadingSpiner(false);
						OnTutorial();
					});
				});
			} else {
				OnTutorial();
			}
			return;
		}
		UIEventListener.Get (buttonHelp.gameObject).onClick = (go) => {
		GUIHelper.ShowHelp (DevelopmentSettings.HELP_LODGE_MY_TEAM);
		};
				
		TrackEvent.Intance.LogEvent("my_team", AnalyticPositionConstant.MY_TEAM);
	}

	/// <summary>
	/// Locks the screen's buttons, indexes this place's steps by id into tutorialStep, starts
	/// loading the frame prefab, then runs the current step.
	/// </summary>
	void OnTutorial() {
		// disable all interact
		EnableButton(buttonBack.gameObject, false);
		EnableButton(buttonHelp.gameObject, false);
		EnableButton(buttonDeckMode.gameObject, false);
		EnableButton(buttonLeader.gameObject, false);
		EnableButton(buttonRemove.gameObject, false);

		// finish loading spiner
		ViewsManager.Instance.HideLoadingSpiner(false);

		// collect tutorial step 
		foreach (var s in UserData.Instance.User.tutorial_data.place.steps) {
			// A repeated step_id makes Dictionary.Add throw.
			tutorialStep.Add(s.step_id, s);
		}

		// load frame tutorial
		ResourceManager.Load<GameObject>("Tutorial/DeckTutorial", (string url, object data) => {
			// ShowFrame and HideFrame tolerate deckTutorial still being null; cases 6, 9 and 14
			// expect this callback to have set it.
			if (data != null) {
				var obj = data as GameObject;
				deckTutorial = NGUITools.AddChild(ViewsManager.Instance._UIRoot, obj);
				var pos = deckEllipseMode.monsterInfoContainer.transform.localPosition;
				// The frame takes the info container's x and y at z -330 and stays inactive until
				// ShowFrame turns it on.
				pos.z = -330f;
				deckTutorial.transform.localPosition = pos;
				deckTutorial.SetActive(false);
			}
		});

		// set current tutorial step
		currentTutorialStep = UserData.Instance.User.tutorial_data.current_step_id;
		// A saved step of 3, for example, starts this screen at 5.
		if (currentTutorialStep < 5) {
			currentTutorialStep = 5;
		}
		DoTutorial();
	}

	/// <summary>
	/// Runs the action for currentTutorialStep, then increments it so the next call runs the
	/// following step; steps with no case, such as 7 and 13, only increment. Calls come back
	/// through OnFinishStory after a story dialog, through the skill popup's OnHide and through
	/// OnSelectDeckChange. Traced: 5 marks a checkpoint and tells a story, leaving 6; when the
	/// story ends, 6 points at the skill holder and leaves 7; closing the skill popup jumps to 8,
	/// which tells a story and leaves 9; 9 points at the deck popup and leaves 10.
	/// </summary>
	void DoTutorial() {
		// The deck popup stays locked until case 9, or the successful checkpoint in case 14,
		// enables it.
		popupDecks.enabled = false;
		Debug.Log(currentTutorialStep);
		ShowFrame();
		switch (currentTutorialStep) {
			// Both checkpoint callbacks are empty, so the story is shown whether or not marking
			// succeeds.
			case 5:
				// finish tutorial step 5
				UserData.Instance.User.tutorial_data.MarkCheckPoint(currentTutorialStep, (object response) => {

				}, (object error) => {
				});

				ShowGlobalStory();

				break;
			// Puts the skill holder in front of the frame, shows the red frame and hold hint, and
			// waits for the player to open the skill popup.
			case 6:
				// move skill holder to z : -333 
				var skillPos = deckEllipseMode.skill_holder.transform.localPosition;
				skillPos.z = -333f;
				deckEllipseMode.skill_holder.transform.localPosition = skillPos;

				// show red frame, hold hint text and finger 
				deckTutorial.transform.Find("red_sprite").gameObject.SetActive(true);
				deckTutorial.transform.Find("hold_text").gameObject.SetActive(true);
				// The finger is placed one frame later from the holder's world position, then
				// moved 35 down and to x 20 in local space.
				SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() => {
					var pos = deckEllipseMode.skill_holder.transform.position;
					ViewsManager.Instance.ShowFingerAtGlobal(pos, Vector3.up);
					var finger = ViewsManager.Instance.hintFinger;
					var localPos = finger.transform.localPosition;
					localPos.y -= 35f;
					localPos.x = 20f;
					finger.transform.localPosition = localPos;
				});

				// listen on skill popup show/hide
				var controller = ViewsManager.Instance.GetController<SkillPopup>(GUIType.NONE);
				// Opening the popup returns the holder to z -14 and hides the frame and finger;
				// skillPos is captured by the lambda, so the same x and y are reused.
				controller.GetComponent<Popup>().OnShow = (Popup obj) => {
					skillPos.z = -14f;
					deckEllipseMode.skill_holder.transform.localPosition = skillPos;

					HideFrame();
					ViewsManager.Instance.HideFinger();
				};

				// After case 6 the step is 7, so the first hide passes the check and jumps to 8;
				// once the step is above 8, later hides do nothing.
				controller.GetComponent<Popup>().OnHide = (Popup obj) => {
					if (currentTutorialStep <= 8) {
						ShowFrame();
						currentTutorialStep = 8;
						DoTutorial();	
					}
				};

				break;

			case 8:
				// finish tutorial step 8
				UserData.Instance.User.tutorial_data.MarkCheckPoint(currentTutorialStep, (object response) => {

				}, (object error) => {
				});

				ShowGlobalStory();
				break;

			// Points the finger at the deck popup, shows the recommend title, pushes the popup
			// background back to z 140 and brings the popup forward, enabled; the step becomes 10,
			// but nothing more runs until a deck is chosen.
			case 9:
				SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() => {
					var pos = popupDecks.gameObject.transform.position;
					ViewsManager.Instance.ShowFingerAtGlobal(pos, Vector3.up);
					var finger = ViewsManager.Instance.hintFinger;
					var localPos = finger.transform.localPosition;
					localPos.y -= 35f;
					localPos.x += 150f;
					finger.transform.localPosition = localPos;
				});

				var title = deckTutorial.transform.Find("AnchorTop/select_recommend");
				title.gameObject.SetActive(true);
				title.GetComponent<UILabel>().text = "SELECT RECOMMENDED";
				var popupBackground = deckTutorial.transform.Find("PopupBackground");
				var pos2 = popupBackground.localPosition;
				pos2.z = 140;
				popupBackground.localPosition = pos2;

				// bring popupDecks to front and enable it
				var fpos = popupDecks.gameObject.transform.localPosition;
				fpos.z = -333f;
				popupDecks.transform.localPosition = fpos;
				popupDecks.enabled = true;
				// Replaces any click handler on the popup; a click only hides the finger, and
				// choosing deck 0 continues the tutorial in OnSelectDeckChange.
				UIEventListener.Get (popupDecks.gameObject).onClick = (go) => {
					ViewsManager.Instance.HideFinger ();
				};
				break;

			// Reached from OnSelectDeckChange, which sets the step to 10 when deck 0 is picked;
			// the popup goes back to z 0 before the story.
			case 10:
				// move depth
				var fpos2 = popupDecks.gameObject.transform.localPosition;
				fpos2.z = 0f;
				popupDecks.transform.localPosition = fpos2;

				ShowGlobalStory();
				break;

			// Runs case 12 by recursion: the inner call leaves the step at 13, and the increment
			// below makes it 14, which the next story end runs.
			case 11:
				currentTutorialStep = 12;
				DoTutorial();
				break;

			case 12:
				ShowGlobalStory();
				break;

			// Final step: hides the dim background, re-enables only the back button and marks
			// checkpoint 12. The early return skips the increment, so when marking fails the error
			// callback runs case 14 again.
			case 14:
				var popupBackground2 = deckTutorial.transform.Find("PopupBackground");
				popupBackground2.gameObject.SetActive(false);

				EnableButton(buttonBack.gameObject, true);

				// finish tutorial step 12
				UserData.Instance.User.tutorial_data.MarkCheckPoint(12, (object response) => {
					// complete tutorial place
					UserData.Instance.User.tutorial_data.complete_place_ids.Add(PLACE_ID);
					popupDecks.enabled = true;
				}, (object error) => {
					// resume tutorial
					DoTutorial();
				});


				return;
		}

		// After case 6 this gives 7; after case 9 it gives 10.
		currentTutorialStep++;
	}

	/// <summary>
	/// Posts PLACE_ID and the given step in the form field data; Start is its only caller, marking
	/// step 4.
	/// </summary>
	private void MarkCompleteTutorial(int step, HttpRequest.OnSuccess callback) {
		var data = new ApiTutorialMark();
		data.place_id = PLACE_ID;
		data.step_id = step;
		var form = new Dictionary<string, string>();
		form.Add("data", data.ToString ());
		ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ApiTutorialMark.Api, OnLoadDataFailure, callback, form, RequestType.POST);
	}

	/// <summary>
	/// Requests this place's TutorialModel; the success callback receives it as object, and Start
	/// casts it back.
	/// </summary>
	private void GetTutorialData(HttpRequest.OnSuccess callback) {
		var data = new ApiTutorialMark();
		data.place_id = PLACE_ID;
		var form = new Dictionary<string, string>();
		form.Add("data", data.ToString ());
		ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place, OnLoadDataFailure, callback, form, RequestType.POST);
	}

	/// <summary>
	/// Turns the frame on with all three hint objects hidden, so each step starts from a bare frame
	/// and enables only its own hints.
	/// </summary>
	void ShowFrame() {
		// show frame, hide hint texts
		if (deckTutorial != null) {
			deckTutorial.SetActive(true);
			deckTutorial.transform.Find("red_sprite").gameObject.SetActive(false);
			deckTutorial.transform.Find("hold_text").gameObject.SetActive(false);
			deckTutorial.transform.Find("AnchorTop/select_recommend").gameObject.SetActive(false);
		}
	}

	void HideFrame() {
		if (deckTutorial != null) {
			deckTutorial.SetActive(false);
		}
	}

	void ShowFinger(Vector3 position) {
		ViewsManager.Instance.ShowFingerAt(position, Vector3.up);
	}

	void HideFinger() {
		ViewsManager.Instance.HideFinger();
	}

	/// <summary>
	/// Looks up the story for the current step; a missing step id throws KeyNotFoundException,
	/// which the catch turns into no story. With no scenes no dialog opens, so DoTutorial is not
	/// re-entered from here.
	/// </summary>
	void ShowGlobalStory() {
		GlobalStoryScene[] scenes = null;
		try {
			scenes = tutorialStep[currentTutorialStep].global_story;
		} catch {
			// whatever it is. do nothing
		}
		if (scenes == null || scenes.Length == 0) {
			return;
		}

		StoryDialogController dialog = ViewsManager.Instance.GetController<StoryDialogController>(GUIType.POPUP);
		// Assigning rather than adding leaves one finish handler on the dialog, so each story end
		// calls DoTutorial once.
		dialog.delegateFinishStory = new StoryDialogController.DelegateFinishStory(OnFinishStory);
		dialog.ShowStory(scenes, 0.5f, 0.5f);
	}

	public void OnFinishStory(GlobalStory story) {
		DoTutorial();
	}

	/// <summary>
	/// Failure handler for both tutorial requests; it reads code and message from error as an
	/// ApiError and hides the spinner first.
	/// </summary>
	private void OnLoadDataFailure(object error) {
		ApiError e = error as ApiError;
		ViewsManager.Instance.HideLoadingSpiner(false);
		MessageBox.Show("Error " + e.code.ToString(), e.message, "OK", null, true, null, null, () => {
		});
	}

	/// <summary>
	/// Greys the button through GUIHelper and also disables its BoxCollider, so it gets no clicks
	/// at all; SetButtonActive instead removes the click handler.
	/// </summary>
	private void EnableButton(GameObject btn, bool enable) {
		GUIHelper.EnableWidgetButton(btn, enable, false);
		btn.GetComponent<BoxCollider>().enabled = enable;
	}

	/// <summary>
	/// Marks data as loaded, shows the deck controls, wires both views' callbacks back to this
	/// class, fills the deck popup with deck names and draws the user's current deck in ellipse
	/// mode. The ellipse view's callbacks are assigned while the grid's are added to, and the
	/// outgoing delegates start bound to the ellipse view, matching the initial mode.
	/// </summary>
	private void LoadData() {
		mIsDataLoaded = true;

		comboBox.SetActive(true);
		buttonLeader.gameObject.SetActive(true);
		buttonRemove.gameObject.SetActive(true);

		deckEllipseMode.monsterModelByIndex += _MonsterModelByIndex;
		deckGridMode.monsterModelByIndex += _MonsterModelByIndex;

		deckEllipseMode.didSelectLeaderMonsterAtIndex = _DidSelectLeaderMonsterAtIndex;
		deckEllipseMode.didSelectRemoveMonsterAtIndex = _DidSelectRemoveMonsterAtIndex;
		deckEllipseMode.startAddNewMonster = StartAddNewMonster;

		deckGridMode.didSelectLeaderMonsterAtIndex += _DidSelectLeaderMonsterAtIndex;
		deckGridMode.didSelectRemoveMonsterAtIndex += _DidSelectRemoveMonsterAtIndex;
		deckGridMode.startAddNewMonster += StartAddNewMonster;

		onSelectUpdateMonster += deckEllipseMode.EllipseOnSelectUpdateMonster;
		didAddNewMonster += deckEllipseMode.DidAddNewMonster;
		refreshMonsterAtIndex += deckEllipseMode.RefreshMonsterAtIndex;

		deckEllipseMode.didHoldMonsterAtIndex = OnHoldMonsterAtIndex;
		deckGridMode.didHoldMonsterAtIndex = OnHoldMonsterAtIndex;
		
		playerData = UserData.Instance.User;
		popupDecks.items.Clear();
		foreach(Deck deck in playerData.decks) {
			popupDecks.items.Add(deck.name);
		}
		// Names are listed in decks order, but OnSelectDeckChange still maps a selection back by
		// name through FindDeckIndex.
		mCurrentDeckIndex = playerData.getCurrentDeckIndex();
		ShowDeck(true);
	}

	void DidFailLoadData(object response) {
	}

	void ShowDeck(bool isEllipseMode) {
		int leader_index = -1;
		if (mIsDataLoaded) {
			Deck deck = playerData.decks[mCurrentDeckIndex];
			leader_index = deck.leaderIndex;
			// Recommended decks cannot be edited: leader, remove and rename lose their click
			// handlers.
			SetButtonActive(buttonLeader, !deck.is_recommended, OnLeader);
			SetButtonActive(buttonRemove, !deck.is_recommended, OnRemove);
			SetButtonActive(buttonEditDeckName, !deck.is_recommended, OnEditDeckName);
			popupDecks.selection = deck.name;
		}

		mIsEllipseMode = isEllipseMode;

		// The mode button shows the other mode's icon, the list icon while in ellipse mode.
		buttonDeckMode.GetComponent<UISprite>().spriteName = mIsEllipseMode ? "icon_mode_list" : "icon_mode_disk";
		deckEllipseMode.gameObject.SetActive(mIsEllipseMode);
		deckGridMode.gameObject.SetActive(!mIsEllipseMode);

		// Only the ellipse view receives the leader index and the deck index.
		if (mIsEllipseMode) {
			deckEllipseMode.reloadEllipse (leader_index);
			deckEllipseMode.currentDeck = mCurrentDeckIndex;
		} else {
			deckGridMode.reloadGrid ();
		}
	}

	/// <summary>
	/// Once per countdown it runs the user's auto-recover and, when that reports a positive count,
	/// refreshes the ellipse view's monster info; the grid is not refreshed here. The counter drops
	/// by Time.fixedDeltaTime every frame, so with a fixed step of 0.02 the check runs every 50
	/// frames, whatever the frame rate.
	/// </summary>
	void Update() {
		coolDownTime -= Time.fixedDeltaTime;
		if (coolDownTime < 0) {
			coolDownTime = 1f;
			if (UserData.Instance.User.UpdateAutoRecover () > 0) {
				if(mIsEllipseMode)
					deckEllipseMode.RefreshMonsterInfo();
			}
		}
	}

	/// <summary>
	/// With no selection mode, back saves mCurrentDeckIndex as the active deck and leaves for the
	/// lodge only if that succeeds, logging analytics either way. Remove and leader modes ignore
	/// it, add mode closes the picker and detail mode matches no case.
	/// </summary>
	void OnBack(GameObject go) {
		switch (mSelectMonsterState) {
		case SelectingMonsterState.SelectingNone:
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			UserData.Instance.SetDeck(mCurrentDeckIndex, (bool success) => {
				ViewsManager.Instance.HideLoadingSpiner(false);
				if (success) {
					State.setState (LodgeState.Instance, null);
				}

				// Analytic
				AnalyticDeckChangeEvent("deck_change");
			});
				
				
			break;
		case SelectingMonsterState.SelectingRemove:
		case SelectingMonsterState.SelectingLeader:
			break;
		case SelectingMonsterState.SelectingAddNew:
			RemoveSelectMonsterView(selectMonster.gameObject);
			break;
		}
	}

	private void OnHelp(GameObject go) {
	}

	/// <summary>
	/// Setting null and then the target view's handlers detaches the hidden view, so only the
	/// visible view hears selection, add and refresh notifications.
	/// </summary>
	private void OnChangeDeckMode(GameObject go) {
		mIsEllipseMode = !mIsEllipseMode;

		onSelectUpdateMonster = null;
		didAddNewMonster = null;
		refreshMonsterAtIndex = null;
		if (mIsEllipseMode) {
			onSelectUpdateMonster = deckEllipseMode.EllipseOnSelectUpdateMonster;
			didAddNewMonster = deckEllipseMode.DidAddNewMonster;
			refreshMonsterAtIndex = deckEllipseMode.RefreshMonsterAtIndex;
		} else {
			onSelectUpdateMonster = deckGridMode.GridOnSelectUpdateMonster;
			didAddNewMonster = deckGridMode.DidAddNewMonster;
			refreshMonsterAtIndex = deckGridMode.RefreshMonsterAtIndex;
		}

		ShowDeck(mIsEllipseMode);
	}
	/// <summary>
	/// Maps the chosen name back to a deck index. During the tutorial, choosing deck 0 clears the
	/// hints and jumps to step 10; the deck is redrawn in either case.
	/// </summary>
	private void OnSelectDeckChange (string item) {
		if (!mIsDataLoaded) {
			return;
		}

		mCurrentDeckIndex = playerData.FindDeckIndex(item);
		
		if (!UserData.Instance.IsCompleteTutorial(PLACE_ID) && mCurrentDeckIndex == 0) {
			HideFinger();
			HideFrame();
			currentTutorialStep = PLACE_ID;
			DoTutorial();
		}

		ShowDeck(mIsEllipseMode);
	}

	/// <summary>
	/// The button click (go not null) toggles remove mode. After a removal it is called with null,
	/// the new state stays SelectingRemove and the mode stays on for more removals; the leader
	/// button is disabled while it is on.
	/// </summary>
	void OnRemove(GameObject go) {
		SelectingMonsterState newState = SelectingMonsterState.SelectingRemove;
		if (go != null && mSelectMonsterState == SelectingMonsterState.SelectingRemove) {
			newState = SelectingMonsterState.SelectingNone;
		}
		StartSelectMonster(newState);

		labelRemove.text = mSelectMonsterState == SelectingMonsterState.SelectingRemove ? "OK" : "Remove";

		bool disableButtonLeader = mSelectMonsterState == SelectingMonsterState.SelectingRemove;
		SetButtonActive(buttonLeader, !disableButtonLeader, OnLeader);
	}

	/// <summary>
	/// Toggles leader mode on every call, including the null call after a leader is chosen, which
	/// ends the mode; the remove button is disabled while leader mode is on.
	/// </summary>
	void OnLeader(GameObject go) {
		SelectingMonsterState newState = SelectingMonsterState.SelectingLeader;
		if (mSelectMonsterState == SelectingMonsterState.SelectingLeader) {
			newState = SelectingMonsterState.SelectingNone;
		}
		StartSelectMonster(newState);

		labelLeader.text = mSelectMonsterState == SelectingMonsterState.SelectingLeader ? "OK" : "Leader";

		bool disableButtonRemove = mSelectMonsterState == SelectingMonsterState.SelectingLeader;
		SetButtonActive(buttonRemove, !disableButtonRemove, OnRemove);
	}

	/// <summary>
	/// Opens the rename popup filled with the shown deck name; its buttons report to
	/// EditDeckNameDidClickButtonAtIndex.
	/// </summary>
	void OnEditDeckName(GameObject go) {
		SetDeckNamePopup popup = PopupManager.Instance.CreatePopup<SetDeckNamePopup>(prefabSetDeckNamePopup);
		popup.deckName.text = popupDecks.textLabel.text;
		popup.animationType = Popup.AnimationType.ScaleAlpha;
		popup.Show();
		var messageBox = popup.GetComponent<UIMessageBox>();
		messageBox.messageBoxDidClickButtonAtIndex += EditDeckNameDidClickButtonAtIndex;
	}

	/// <summary>
	/// A long press opens the monster's detail popup unless the picker is open;
	/// Input.ResetInputAxes clears current input state before the popup opens.
	/// </summary>
	void OnHoldMonsterAtIndex(int index) {

		if (selectMonster != null && selectMonster.gameObject != null) {
			return;
		}

		bool isLeader;
		var monsterModel = _MonsterModelByIndex(index, out isLeader);
		if (monsterModel != null) {
			Input.ResetInputAxes();
			ShowMonsterDetailPopup(monsterModel, index);
		}
	}

	/// <summary>
	/// Index 0 applies the name. The ordinal check skips an unchanged name, but the duplicate
	/// search is case-insensitive over all decks, including the current one, so renaming Team to
	/// TEAM finds the current deck and is refused.
	/// </summary>
	private void EditDeckNameDidClickButtonAtIndex(UIMessageBox messageBox, int index) {
		SetDeckNamePopup popup = messageBox.GetComponent<SetDeckNamePopup>();
		popup.Hide(null);

		if(index == 0) {
			string editDeckName = popup.deckName.text;
			if(editDeckName != popupDecks.textLabel.text) {
				Deck checkDeck = playerData.decks.Find(obj=>string.Compare(obj.name, editDeckName, StringComparison.OrdinalIgnoreCase) == 0);
				if(checkDeck != null) {
                  	MessageBox.Show("Error", LocalizationText.GetText("DECK_NAME_EXIST"), "OK", null);
					return;
				}
				
				// Old name and deck index are captured so the request's first callback can put the
				// old name back and reselect it only if the same deck is still shown.
				var current_name = popupDecks.textLabel.text;
				var current_index = mCurrentDeckIndex;

				ApiDeck api = new ApiDeck();
				api.deck = mCurrentDeckIndex;
				api.name = editDeckName;
				ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ApiDeck.CHANGE_NAME, api.ToString(), 
				                                                                 (object response)=>{
					var failedDeck = playerData.decks[current_index];
					failedDeck.name = current_name;

					popupDecks.items.Clear();
					foreach(Deck deckItem in playerData.decks) {
						popupDecks.items.Add(deckItem.name);
					}
					if(current_index == mCurrentDeckIndex) {
						popupDecks.selection = current_name;
					}
				}, 
				                                                                 (object response) => {
					Debug.Log ("ChangeDeckNameFinished!");
				}, RequestType.POST);


				// The local rename and popup refresh happen right after the request is sent,
				// without waiting for a response.
				Deck deck = playerData.decks[mCurrentDeckIndex];
				deck.name = editDeckName;
				popupDecks.items.Clear();
				foreach(Deck deckItem in playerData.decks) {
					popupDecks.items.Add(deckItem.name);
				}
				popupDecks.selection = editDeckName;
			}
		}


	}

	/// <summary>
	/// Clears the click handler before setting it, so repeated calls never stack handlers and an
	/// inactive button ignores clicks.
	/// </summary>
	private void SetButtonActive(UIButton button, bool active, UIEventListener.VoidDelegate onClick)
	{
		GUIHelper.EnableWidgetButton(button.gameObject, active, false);
		UIEventListener uiListener = UIEventListener.Get(button.gameObject);
		uiListener.onClick = null;
		if (active) {
			uiListener.onClick = onClick;
		}
	}

	/// <summary>
	/// Any mode other than none locks the deck popup and the help, mode and rename buttons, drops
	/// the combo box to z 0 and detaches OnChangeDeckMode; returning to none restores the saved
	/// depth and reattaches it. The new state then goes to the active view.
	/// </summary>
	private void StartSelectMonster(SelectingMonsterState selectState)
	{
		mSelectMonsterState = selectState;

		bool disable = mSelectMonsterState != SelectingMonsterState.SelectingNone;
		popupDecks.enabled = !disable;
		Vector3 pos = comboBox.transform.localPosition;
		comboBox.transform.localPosition = disable ? new Vector3(pos.x, pos.y, 0) : new Vector3(pos.x, pos.y, mComboBoxDepth);
		buttonHelp.enabled = !disable;
		buttonHelp.GetComponent<UIButtonScale>().enabled = !disable;
		buttonDeckMode.enabled = !disable;
		buttonDeckMode.GetComponent<UIButtonScale>().enabled = !disable;
		buttonEditDeckName.enabled = !disable;
		buttonEditDeckName.GetComponent<UIButtonScale>().enabled = !disable;
		if (disable) {
			buttonDeckMode.GetComponent<UIEventListener>().onClick -= OnChangeDeckMode;
		} else {
			buttonDeckMode.GetComponent<UIEventListener>().onClick += OnChangeDeckMode;
		}

		if (onSelectUpdateMonster != null) {
			onSelectUpdateMonster(mSelectMonsterState);
		}
	}

	/// <summary>
	/// Returns null with isLeader false when no user data is loaded or the index is outside the
	/// current deck. A slot holds a user_monster_id, and the leader flag compares it with
	/// deck.leader; when getMonsterByID returns null the result is null and false.
	/// </summary>
	public MonsterStats _MonsterModelByIndex(int index, out bool isLeader)
	{
		if(playerData == null) {
			isLeader = false;
			return null;
		}

		Deck deck = playerData.decks[mCurrentDeckIndex];
		if(index < 0 || index >= deck.monsters.Count) {
			isLeader = false;
			return null;
		}

		var monster = playerData.getMonsterByID(deck.monsters[index]);
		isLeader = monster != null ? monster.user_monster_id == deck.leader : false;

		return monster;
	}

	/// <summary>
	/// Makes the monster in slot index the leader locally, then sends SET_LEADER. The first
	/// callback restores the previous leader and redraws only if the same deck is still shown;
	/// OnLeader(null) ends leader mode straight away.
	/// </summary>
	private void _DidSelectLeaderMonsterAtIndex(int index)
	{
		if(playerData == null) {
			return;
		}

		Deck currentDeck = playerData.decks[mCurrentDeckIndex];

		var monster = playerData.getMonsterByID(currentDeck.monsters[index]);

		if(monster == null) {
			return;
		}

		var old_leader = currentDeck.leader;
		var current_deck = mCurrentDeckIndex;

		ApiDeck api = new ApiDeck();
		api.deck = mCurrentDeckIndex;
		api.leader = monster.user_monster_id;
		ViewsManager.Instance.ShowOverlayBackground (false, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ApiDeck.SET_LEADER, api.ToString(), 
		                                                                 (object response)=>{
			ViewsManager.Instance.HideOverlayBackground (true);
			currentDeck.leader = old_leader;
			if (current_deck == mCurrentDeckIndex) {
				ShowDeck(mIsEllipseMode);
			}
		}, 
		                                                                 (object response) => {
			ViewsManager.Instance.HideOverlayBackground (true);
			// Analytic
			AnalyticDeckChangeEvent("leader_change");

			
		}, RequestType.POST);

		currentDeck.leader = currentDeck.monsters[index];
		OnLeader(null);
	}

	/// <summary>
	/// The leader cannot be removed. Otherwise the slot is emptied to string.Empty locally and
	/// REMOVE is sent; the first callback writes the id back and calls didAddNewMonster to redraw
	/// that slot.
	/// </summary>
	private void _DidSelectRemoveMonsterAtIndex(int index)
	{
		if(playerData == null) {
			return;
		}

		Deck currentDeck = playerData.decks[mCurrentDeckIndex];

		var monsterModel = playerData.getMonsterByID(currentDeck.monsters[index]);
		if(monsterModel == null) {
			return;
		}

		if (monsterModel.user_monster_id == currentDeck.leader) {
			MessageBox.Show("Oops", LocalizationText.GetText("CANNOT_REMOVE_LEADER"), null, "OK");
			return;
		}

		var current_deck = mCurrentDeckIndex;

		ApiDeck api = new ApiDeck();
		api.deck = mCurrentDeckIndex;
		api.position = index;
		ViewsManager.Instance.ShowOverlayBackground (false, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ApiDeck.REMOVE, api.ToString(), 
		                                                                 (object response)=>{
			ViewsManager.Instance.HideOverlayBackground (true);
			currentDeck.monsters[index] = monsterModel.user_monster_id;
			if (current_deck == mCurrentDeckIndex && didAddNewMonster != null) {
				didAddNewMonster(index);
			}
		}, 
		                                                                 
		                                                                 (object response) => {
			ViewsManager.Instance.HideOverlayBackground (true);
			// Analytic
			AnalyticDeckChangeEvent("remove");
		}, RequestType.POST);

		currentDeck.monsters[index] = string.Empty;
		OnRemove(null);
	}

	/// <summary>
	/// Picker callback: closes the picker, writes the chosen id into slot mNewMonsterIndex of the
	/// current deck and sends CHANGE_MONSTER. deck_index and index are copied because the fields
	/// can change before the response; the first callback empties that slot and refreshes it if
	/// that deck is still shown.
	/// </summary>
	public void AddNewMonster(MonsterStats monster, GameObject sender = null)
	{
		RemoveSelectMonsterView(sender);

		playerData.decks[mCurrentDeckIndex].monsters[mNewMonsterIndex] = monster.user_monster_id;

		var deck_index = mCurrentDeckIndex;
		var index = mNewMonsterIndex;
		ApiDeck api = new ApiDeck();
		api.deck = mCurrentDeckIndex;
		api.position = mNewMonsterIndex;
		api.user_monster_id = monster.user_monster_id;
		ViewsManager.Instance.ShowOverlayBackground (false, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ApiDeck.CHANGE_MONSTER, api.ToString(), 
		                                                                 (object response)=>{
			ViewsManager.Instance.HideOverlayBackground (true);
			playerData.decks[deck_index].monsters[index] = string.Empty;
			if (deck_index == mCurrentDeckIndex && refreshMonsterAtIndex != null) {
				refreshMonsterAtIndex(index);
			}
		}, 
		                                                                 (object response) => {
			ViewsManager.Instance.HideOverlayBackground (true);
			// Analytic
			AnalyticDeckChangeEvent("change_monster");
		}, RequestType.POST);

		if (didAddNewMonster != null) {
			didAddNewMonster(mNewMonsterIndex);
		}

	}

	/// <summary>
	/// Reverses StartAddNewMonster's layout: destroys the picker if given, shows the current view
	/// and deck controls, and sets the state to none directly, so onSelectUpdateMonster is not
	/// called.
	/// </summary>
	void RemoveSelectMonsterView(GameObject sender = null)
	{
		if (sender != null) {
			Destroy(sender);
		}
		if (mIsEllipseMode) {
			deckEllipseMode.gameObject.SetActive(true);
		} else {
			deckGridMode.gameObject.SetActive(true);
		}

		comboBox.SetActive(true);
		bottomHUD.SetActive(true);
		buttonDeckMode.gameObject.SetActive(true);
		titleMyDeck.gameObject.SetActive(true);
		titleSelectMonster1.gameObject.SetActive(false);
		titleSelectMonster2.gameObject.SetActive(false);

		mSelectMonsterState  = SelectingMonsterState.SelectingNone;
	}

	/// <summary>
	/// Does nothing while the skill popup is visible or the deck is recommended. Otherwise it
	/// records the slot, opens the picker listing owned monsters not already in this deck and hides
	/// the deck view and controls until RemoveSelectMonsterView.
	/// </summary>
	public void StartAddNewMonster(int index)
	{
		Debug.Log("selectMonsterState " + mSelectMonsterState);
		SkillPopup popup = ViewsManager.Instance.GetController<SkillPopup>(GUIType.NONE);
		if(popup.gameObject.activeSelf || playerData.decks[mCurrentDeckIndex].is_recommended) {
			return;
		}

		mSelectMonsterState = SelectingMonsterState.SelectingAddNew;
		mNewMonsterIndex = index;
		selectMonster = Instantiate(prefabSelectMonster) as SelectMonsterController;
		selectMonster.transform.parent = transform;
		selectMonster.transform.localPosition = Vector3.zero;
		selectMonster.transform.localScale = Vector3.one;
		selectMonster.didSelectMonster += AddNewMonster;
		List<string> deckMonsters = playerData.decks[mCurrentDeckIndex].monsters;
		List<MonsterStats> monstersCanAdd = new List<MonsterStats>();
		foreach(MonsterStats monster in playerData.monsters) {
			// List<string>.Find returns null when no slot holds this id, which marks the monster
			// as addable.
			string monsterID = deckMonsters.Find(obj=>obj == monster.user_monster_id);
			if(monsterID == null) {
				monstersCanAdd.Add(monster);
			}
		}
		selectMonster.ShowMonsters (monstersCanAdd);

		if (mIsEllipseMode) {
			deckEllipseMode.gameObject.SetActive(false);
		} else {
			deckGridMode.gameObject.SetActive(false);
		}
		comboBox.SetActive(false);
		bottomHUD.SetActive(false);
		buttonDeckMode.gameObject.SetActive(false);
		titleMyDeck.gameObject.SetActive(false);
		titleSelectMonster1.gameObject.SetActive(true);
		titleSelectMonster2.gameObject.SetActive(true);
	}

	/// <summary>
	/// Texture and skills are loaded even when the popup is already visible; only the show sequence
	/// is skipped then. Grid mode uses the row at index, ellipse mode the ellipse view's
	/// uiTexSkills.
	/// </summary>
	private void ShowMonsterDetailPopup(MonsterStats monsterModel, int index)
	{
		mSelectMonsterState = SelectingMonsterState.SelectingDetail;

		SkillPopup popup = ViewsManager.Instance.GetController<SkillPopup>(GUIType.NONE);
		popup.LoadTexture(monsterModel);

		if(mIsEllipseMode) {
			popup.SetSkillTexture(deckEllipseMode.uiTexSkills);
		} else {
			popup.SetSkillTexture(deckGridMode.Rows[index].uiTexSkills);
		}

		if (popup.gameObject.activeSelf == true) {
			return;
		}

		// Touch stays locked until the popup's ready callback, OnShowedPopup, unlocks it;
		// OnHideDetailPopup returns the state to none.
		popup.LockTouch(true);
		Popup popupObj = popup.gameObject.GetComponent<Popup>();
		popupObj.OnHide += OnHideDetailPopup;
		popupObj.readyCallback = OnShowedPopup;

		popup.gameObject.SetActive(true);
		ViewsManager.Instance.ShowOverlayBackground(true, false);
		popup.ShowPopup(monsterModel, false);
	}

	private void OnShowedPopup()
	{
		SkillPopup popup = ViewsManager.Instance.GetController<SkillPopup>(GUIType.NONE);
		popup.LockTouch(false);
	}

	private void OnHideDetailPopup(Popup p)
	{
		mSelectMonsterState = SelectingMonsterState.SelectingNone;
		ViewsManager.Instance.HideOverlayBackground (false);
	}
	/// <summary>
	/// Localized texts are built on the first call and cached in a static array shared by all
	/// instances.
	/// </summary>
	private static string[] _reviveMessages = null;
	public string GetRandomMessage() {
		if (_reviveMessages == null) {
			_reviveMessages = new string[] {
				LocalizationText.GetText("DECK_RANDOM_MSG_1"),
				LocalizationText.GetText("DECK_RANDOM_MSG_2"),
				LocalizationText.GetText("DECK_RANDOM_MSG_3"),
				LocalizationText.GetText("DECK_RANDOM_MSG_4")
			};
		}

		// A new System.Random is made per call; Next(0, 4) returns 0 to 3, matching the four
		// entries.
		System.Random rand = new System.Random();
		int min = 0;
		int maxExclusive = 4;
		int idxStr = rand.Next(min, maxExclusive);
		return _reviveMessages[idxStr];
	}

	/// <summary>
	/// When every monster in the current deck is dead, shows one story scene in which a single
	/// character speaks a message from GetRandomMessage.
	/// </summary>
	public void CheckAndShowRandomMessage() {
		if (UserData.Instance.User.IsAllMonstersCurrentDeckDead) {
			string noti = GetRandomMessage();
			var dialog = ViewsManager.Instance.GetController<StoryDialogController>(GUIType.POPUP);
			var character = new GlobalStoryCharacter();
			character.monster_id = 129;
			character.main = 1;
			character.size = 400;
			character.name = "Elder Wolfe";
			var scene = new GlobalStoryScene();
			scene.narrations = new string[1]{noti};
			scene.characters = new GlobalStoryCharacter[1]{character};
			dialog.ShowStory(new GlobalStoryScene[]{scene}, 0.5f, 0.5f);
		}
	}

	/// <summary>
	/// Called after back navigation and from the second callback of the leader, remove and
	/// monster-change requests.
	/// </summary>
	private void AnalyticDeckChangeEvent(string event_name)
	{
		TrackEvent.Intance.LogEvent("my_team_change", AnalyticPositionConstant.MY_TEAM_CHANGE);
	}

	/// <summary>
	/// Destroys the tutorial frame, which lives under the UI root rather than under this
	/// controller.
	/// </summary>
	public void CleanUp()
	{
		if (deckTutorial != null) {
			DestroyObject(deckTutorial);
		}
	}
}
