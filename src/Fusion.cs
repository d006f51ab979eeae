/*
 * Drives the monster-mix screen: a paged view with a mix page and a monster list page, and three
 * fusion modes (enhance, inherit, limit break) that share one selection state. A mode opens
 * through GotoFusionScene, the player picks materials or skills, GotoConfirmScene asks the server
 * for the seed cost, and the confirm tap posts the fusion. A successful post plays an effect,
 * shows a result popup and reloads the fusion state. fusionType, baseMonster, materialMonster,
 * selectedMonster, selectedSkill and resultCost are read and written across these steps, so
 * fusionType must be set before any of them runs. A scripted tutorial sits on the same controls:
 * DoTutorial sets up the UI for currentTutorialStep, and NextTutorialStep, story endings and
 * result-popup callbacks move it forward.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using JsonFx.Json;

/// <summary>
/// The selection fields below are shared by the mode, confirm and post methods, and most of those
/// methods branch on fusionType, so it has to be set before GotoFusionScene, GotoConfirmScene,
/// CalculateSeed or a Post method is called.
/// </summary>
public class Fusion : GUIController
{
	/// <summary>
	/// Place id sent in both tutorial API requests built here and checked against the user's
	/// completed places; while that place is not complete, sorting, seed checks and button enabling
	/// follow tutorial rules.
	/// </summary>
	private const int PLACE_ID = 3;

    public AudioClip clickPumpkinClip;
	public GameObject fusionAnimation;
	private GameObject fusionAnimationObject;
	public FusionSelectMonsterController selectMC;
	public FusionSellMonsterController sellMC;
	public GameObject btnHelp;
	public GameObject btnBack;
	public GameObject bottomPanel;
    public UILabel numberOfMonsters;

    public UILabel numberOfSeeds;

	public GameObject btnEnhance;
	public GameObject btnInherit;
	public GameObject btnLimitBreak;
	public FusionConfirmMonster componentConfirm;
	public FusionBaseMonster componentBaseMonster;
	public FusionResultPopup resultPopup;

	/// <summary>
	/// Keyed by skill attribute; each entry holds an int[2] of {number of selected material skills
	/// with that attribute, index of the base skill slot}. For base attributes [3,5,3] it becomes
	/// {3: [[0,0],[0,2]], 5: [[0,1]]}. It is rebuilt by ResetStatusSkillAnimation and adjusted by
	/// ShowStatusSkillAnimation.
	/// </summary>
	Dictionary<int, List<int[]>> baseSkillCounter = new Dictionary<int, List<int[]>>();
    /// <summary>
    /// Materials picked in enhance or limit break; selectMonster skips a monster whose
    /// user_monster_id is already here, and the list is sent as material ids in both the cost
    /// request and the fusion request.
    /// </summary>
    public List<MonsterStats> selectedMonster = new List<MonsterStats>();
    /// <summary>
    /// Set to null by CalculateSeed before each cost request and filled by SetConfirmMessage; the
    /// confirm handler refuses to post while it is null, so a fusion cannot be sent before the cost
    /// reply arrives.
    /// </summary>
    private CostRequired resultCost;
    /// <summary>
    /// Skills picked for inherit, kept in the slot order returned by
    /// componentBaseMonster.SelectSkill; selectSkill stops adding at five.
    /// </summary>
    public List<Skill> selectedSkill = new List<Skill>();

    public FusionModel fusionData;
    /// <summary>
    /// home means the mode-choice page; every failed check in GotoFusionScene sets it back to home
    /// before returning.
    /// </summary>
    public FusionType fusionType = FusionType.home;
    public MonsterStats baseMonster;
    /// <summary>
    /// Built by filterFusionMonster as a sorted list; it stays null while fusionData.monsters is
    /// empty, which GotoFusionScene checks before opening enhance or inherit.
    /// </summary>
    List<MonsterStats> monsterFilteredList;
    /// <summary>
    /// Preset to the first eligible candidate when a mode opens, then overwritten by selectMonster,
    /// or by ChoseBaseMonster in inherit mode.
    /// </summary>
    public MonsterStats materialMonster;
    private MonsterStats resultMonster;
    public bool goToLastInheritScene = false;

	/// <summary>
	/// True when at least two owned monsters share a monster_id; GotoFusionScene refuses limit
	/// break mode while it is false.
	/// </summary>
	private bool activeLimitBreak = false;
	private bool canSetBaseMonster = false;
	private GameObject listViewObject;
	private enum Messages
	{
		NOT_ENOUGH_SEED,
		FETCH_USER_DATA,
		NOT_HAVE_MATERIAL,
		SELECT_BASE,
		SELECT_MATERIAL,
		SELECT_5_SKILL,
		CAN_NOT_INHERIT,
		CAN_NOT_LIMIT_BREAK,
		SERVER_ERROR,
	}

	private MyUtil myUtil;
	public string[] selectedMonsterIds;

	private bool inheritStep2 = false;
	/// <summary>
	/// Together with callBackTutorialStep, remembers the last MarkCompleteTutorial arguments so
	/// that OnMarkTutorialFailure can resend the same request from its Retry button.
	/// </summary>
	private HttpRequest.OnSuccess callBackTutorial = null;
	private int callBackTutorialStep;
	/// <summary>
	/// Decided by InitData; when false, OnStart locks the screen on the monster list page, except
	/// at tutorial steps 18 and 26.
	/// </summary>
	private bool canMix;
	private bool isInTutorial;
	public TutorialModel tutorial_data;
	/// <summary>
	/// Set by tutorial steps 17, 25 and 30; when it is non-null, closing the result popup runs it
	/// instead of reloading FusionState.
	/// </summary>
	private Action FusionCallback;
	/// <summary>
	/// Set in tutorial step 23 and called by SetStatusConfirmButton once the inherit selection is
	/// complete enough to enable the start button.
	/// </summary>
	private Action CallbackInheritBegin;
	private Action ChooseBaseCallback;
	/// <summary>
	/// Analytics input shared by two methods: InheritData clears it and adds the material keys, and
	/// AnalyticAddEvent adds the rest, logs it and clears it.
	/// </summary>
	private Dictionary<string, object> inputParam = new Dictionary<string, object>();

	#region Unity events.
	/// <summary>
	/// The mode buttons set fusionType before calling GotoFusionScene because that method branches
	/// on it. The start and confirm buttons use += here, while later tutorial steps replace these
	/// handlers with =.
	/// </summary>
	private void Awake()
	{
		myUtil = new MyUtil();

        fusionType = FusionType.home;

        UIEventListener.Get(btnEnhance).onClick = (go) =>
        {
            fusionType = FusionType.enhance;
            GotoFusionScene(go);
        };
        UIEventListener.Get(btnInherit).onClick = (go) =>
        {
            fusionType = FusionType.inherit;
            GotoFusionScene(go);
        };
        UIEventListener.Get(btnLimitBreak).onClick = (go) =>
        {
            fusionType = FusionType.limitBreak;
			GotoFusionScene(go);
        };
        UIEventListener.Get(btnBack).onClick = BackBtnClick;
		UIEventListener.Get(btnHelp).onClick = HelpBtnClick;
		UIEventListener.Get(componentBaseMonster.btnStart).onClick += GotoConfirmScene;
		UIEventListener.Get(componentConfirm.buttonConfirmYes).onClick += DisplayFusionAnimation;
		UIEventListener.Get(componentConfirm.buttonConfirmNo).onClick += Withdraw;
	}


	/// <summary>
	/// Picks how the screen starts: with mix still locked during the tutorial, canMix is false;
	/// with the tutorial running and this place unfinished, it resumes the scripted steps; in other
	/// cases canMix follows whether the place is complete, or is true outside the tutorial. It ends
	/// with OnStart and one analytics event.
	/// </summary>
	public void InitData()
	{
		if (UserData.Instance.IsTutorial)
		{
			// Mix counts as locked when unlockedStatus is missing or its mix value is zero or
			// below.
			if (UserData.Instance.unlockedStatus == null || UserData.Instance.unlockedStatus != null && UserData.Instance.unlockedStatus.mix <= 0)
			{
				PlayGlobalStory(fusionData.global_stories);
				canMix = false;
				OnStart();

			}
			else if (!UserData.Instance.IsCompleteTutorial(PLACE_ID))
			{
                if (tutorial_data.place != null)
                {
                    // The resume step is the server's step, raised to at least 4 and then to the
                    // locally saved step when that was saved for this same uid.
                    // OnPostFusionSuccess saves step + 1, so with server step 14 and a saved 17
                    // the tutorial restarts at 17.
                    currentTutorialStep = tutorial_data.current_step_id;
                    if (currentTutorialStep < 4)
                    {
                        currentTutorialStep = 4;
                    }
                    isInTutorial = true;

                    int userId = PlayerPrefs.GetInt("userId");
                    int tutorialStep = PlayerPrefs.GetInt("fusion_last_step");
                    if (userId == UserData.Instance.User.uid && tutorialStep > currentTutorialStep)
                    {
                        currentTutorialStep = tutorialStep;
                    }

                    // A resume at step 18 drops the one entry at index 5, and only when more than
                    // seven monsters are present; a resume at step 26 drops two entries from index
                    // 3, the same RemoveRange the step 25 callback applies.
                    if (currentTutorialStep == 18 && fusionData.monsters.Count > 7)
                    {
                        fusionData.monsters.RemoveRange(5, 1);
                    }
                    if (currentTutorialStep == 26)
                    {
                        fusionData.monsters.RemoveRange(3, 2);
                    }
                    // Order matters: OnTutorial builds the step table and starts loading the
                    // finger and frame assets, OnStart fills the lists, and OnInitTutorial locks
                    // the controls and then runs DoTutorial for the current step.
                    OnTutorial();
                    OnStart();

                    OnInitTutorial();
                }
                else
                {
                    canMix = true;
                    OnStart();
                }
			}
			else
			{
                // Reached when the place already counts as complete; canMix then follows whether
                // PLACE_ID is in the user's completed place ids.
                if (!UserData.Instance.User.tutorial_data.complete_place_ids.Contains(PLACE_ID))
                {
                    canMix = false;
                }
                else
                {
                    canMix = true;
                }
				OnStart();
			}
		}
		else
		{
			canMix = true;
			OnStart();
		}

        // Runs on each InitData call, including the reruns made by the tutorial result callbacks,
        // so one visit can log several of these events.
        TrackEvent.Intance.LogEvent("monster_mix", AnalyticPositionConstant.MONSTER_MIX
                                    , new Dictionary<string, object>()
                                    {
                                        { "if_mixable", canMix }
                                    });
    }
	/// <summary>
	/// Builds the lists and chooses the starting page. It relies on canMix and currentTutorialStep
	/// already being set by InitData.
	/// </summary>
	void OnStart()
	{
		if (canMix)
		{
			PlayGlobalStory(fusionData.global_stories);
		}

        // The seed count comes from fusionData once the place is complete or while mix is locked,
        // and from the user profile in between.
        if (UserData.Instance.User.tutorial_data.complete_place_ids.Contains(PLACE_ID) || (UserData.Instance.unlockedStatus != null && UserData.Instance.unlockedStatus.mix <= 0))
        {
            numberOfSeeds.text = fusionData.seed.ToString();
        }
        else
        {
            numberOfSeeds.text = UserData.Instance.User.seed.ToString();
        }

		// baseMonster defaults to the first entry of the sorted list, the newest by updttime or
		// addtime; with no monsters it keeps its previous value.
		if (fusionData.monsters.Count > 0)
		{
			filterFusionMonster();  
			baseMonster = monsterFilteredList.First();
		}

		canSetBaseMonster = true;
		SetMonsterList();
 

		scroller.onChangedPage = OnUpdatePageIndicator;
		EnableButton(btnEnhance, true);
		EnableButton(btnLimitBreak, true);
        // The monster list page (1) is forced, with scrolling off, when it was the remembered page
        // or when mix is unavailable outside steps 18 and 26; otherwise page 0 is set first and
        // then the remembered page.
        if (FusionState.Instance.selectedPage == 1 || (!canMix && currentTutorialStep != 18 && currentTutorialStep != 26))
        {
            sellMC.UpdateMonsterNumber();

			_pageIndicatorGroup.SetActive(false);

            scroller.SetPage(1);
            scroller.EnableScroll = false;
        }
        else {
            selectMC.UpdateMonsterNumber();

            scroller.SetPage(0);
            _pageIndicatorGroup.SetActive(true);
            scroller.SetPage(FusionState.Instance.selectedPage);
		}


		// Once the place is complete, scrolling and the indicator come back on whatever the branch
		// above did. Resetting pageIndicatorCurrentIndex to 0 makes OnUpdatePageIndicator repaint
		// the dots if the current page is 1.
		if (UserData.Instance.IsCompleteTutorial(PLACE_ID))
		{
			scroller.EnableScroll = true;
			_pageIndicatorGroup.SetActive(true);
			pageIndicatorCurrentIndex = 0;
			OnUpdatePageIndicator(scroller.CurrentPage);

		}
	}

    // Help Screen Controller
	public void CloseHelpPage()
	{
		scroller.EnableScroll = true;
	}

	#endregion

	#region Tutorial Controller
	/// <summary>
	/// Turns off navigation, mode buttons, sort, filter, sell and list-cell colliders so that only
	/// the tutorial's pointers can be used, then starts the current step.
	/// </summary>
	private void OnInitTutorial()
	{
		EnableButton(btnBack, false);
		EnableButton(btnHelp, false);
		EnableButton(btnEnhance, false);
		EnableButton(btnInherit, false);
		EnableButton(btnLimitBreak, false);

        DisableSortFilter();

		sellMC.buttonSort.GetComponent<BoxCollider>().enabled = false;
		sellMC.popupFilter.GetComponent<BoxCollider>().enabled = false;
		sellMC.buttonConfirmSellMonster.GetComponent<BoxCollider>().enabled = false;
		EnableCellCollider(sellMC, false);

		DoTutorial();
	}

    private void DisableSortFilter()
    {
        selectMC.buttonSort.GetComponent<BoxCollider>().enabled = false;
        selectMC.popupFilter.GetComponent<BoxCollider>().enabled = false;
    }

	/// <summary>
	/// Adds a handler to the cell-update event, so only cells built or reused after the call get
	/// the collider state. Each call adds another handler and none is removed, so all earlier
	/// handlers keep running.
	/// </summary>
	private void EnableCellCollider(FusionSellMonsterController selectController, bool enable)
	{
		selectController.tableView.tableViewUpdateCellAtIndex += delegate (UITableView2 tableView, int index, GameObject reusableCell) {
			reusableCell.GetComponent<BoxCollider>().enabled = enable;
			return reusableCell;
		};
	}

	/// <summary>
	/// Fills tutorialStep from step_id to Step; Dictionary.Add throws if the server sends a step id
	/// twice. The finger and frame prefabs load through callbacks and start hidden. Steps below 18
	/// start on page 1 and later ones on page 0, with scrolling locked.
	/// </summary>
	private void OnTutorial()
	{
		ViewsManager.Instance.HideLoadingSpiner();
		tutorialStep = new Dictionary<int, Step>();
		foreach (Step step in tutorial_data.place.steps)
		{
			tutorialStep.Add(step.step_id, step);
		}
		ResourceManager.Load<GameObject>("Tutorial/Finger", (url, data) =>
		{
			if (data != null)
			{
				var fingerObj = data as GameObject;
				finger = NGUITools.AddChild(this.gameObject, fingerObj);
				finger.SetActive(false);
			}
		});

		ResourceManager.Load<GameObject>("Tutorial/FusionTutorial", (url, data) =>
		{
			if (data != null)
			{
				var frameObj = data as GameObject;
				deckTutorial = NGUITools.AddChild(this.gameObject, frameObj);
				deckTutorial.transform.localPosition = new Vector3(0, 0, -500);
				deckTutorial.SetActive(false);
			}
		});

		if (currentTutorialStep < 18)
		{
			scroller.SetPage(1);
			OnUpdatePageIndicator(1);
		}
		else
		{ 
			scroller.SetPage(0);
		}
		scroller.EnableScroll = false;
	}

	/// <summary>
	/// Sets up the UI for currentTutorialStep. Steps that only call ShowGlobalStory move on when
	/// the story ends, through OnFinishStory; if the step has no story, ShowGlobalStory returns
	/// early and nothing moves the step forward. Other steps advance from tap handlers,
	/// ShowClickFinger callbacks or FusionCallback.
	/// </summary>
	private void DoTutorial()
	{
		isClickable = false;
		print("==currentTutorialStep == " + currentTutorialStep);
		Vector3 temPos = new Vector3();
		switch (currentTutorialStep)
		{
			case 4:
				{
					ShowGlobalStory();
					break;
				}
			case 5:
				{
					// Step 5 turns off both lists and their long-press handlers so that only the
					// full-screen frame reacts; the large BoxCollider added to the frame catches
					// the tap anywhere on the screen.
					GetTableviewMonster().enabled = false;
					GetTableviewMonster().tableViewSelectCellAtIndex = null;
					sellMC.tableView.enabled = false;
					sellMC.tableView.tableViewSelectCellAtIndex = null;
					EnableCellCollider(sellMC, false);

					for (var i = 0; i < sellMC.tableView.numberOfCells; i++)
					{
						if (sellMC.tableView.GetCellWithIndex(i) != null)
						{
							sellMC.tableView.GetCellWithIndex(i).GetComponent<FusionMonsterCell>().holdCellAtIndex = null;
						}
					}


					ShowFrame();

					BoxCollider boxColider = deckTutorial.AddComponent<BoxCollider>();
					boxColider.size = new Vector3(3000, 3000, 1);

					UIEventListener.Get(deckTutorial).onClick = delegate (GameObject go) {
						HideFrame();

						// Play Gesture instead
						temPos = GetTableviewMonster().GetCellWithIndex(0).transform.position;
						finger.transform.Find("GameObject/GameObject").GetComponent<NcCurveAnimation>().enabled = false;
						ShowFinger(new Vector3(-0.5f, temPos.y, temPos.z), true);

						Transform gestureImg = finger.transform.Find("GameObject/Gesture2");

						var gestureImgPos = gestureImg.position;
						gestureImgPos.z = -2;
						gestureImg.position = gestureImgPos;
						gestureImg.gameObject.SetActive(true);

						// iTween calls OnStartGesture and OnCompleteGesture on this object by
						// method name, so renaming either method silently breaks the gesture.
						iTween.MoveTo(finger, iTween.Hash("position", new Vector3(0.5f, temPos.y, temPos.z), "time", 1.8f, "islocal", false, "looptype", iTween.LoopType.loop, "onstart", "OnStartGesture", "onstarttarget", gameObject, "oncomplete", "OnCompleteGesture", "oncompletetarget", gameObject, "delay", 1f));
						iTween.Resume(finger);

						// Clears the handler so further taps on the frame do not start the gesture
						// again.
						UIEventListener.Get(deckTutorial).onClick = null;
					};

					break;
				}
			case 6:
				{
                    scroller.EnableScroll = false;
					EnableButton(btnLimitBreak, false);
					EnableButton(btnEnhance, false);
					EnableButton(btnInherit, false);
					ShowGlobalStory();

					break;
				}
			case 7:
				{
					temPos = (GetTableviewMonster().GetCellWithIndex(0).transform.position);
					// Step 7 places the HOLD HERE label just under the finger on cell 0 and
					// advances straight to step 8, so the label stays visible while step 8's story
					// plays.
					ShowFinger(new Vector3(temPos.x + 0.1f, temPos.y, temPos.z), true);

					ShowFrame();

					deckTutorial.transform.Find("Illustration").gameObject.SetActive(false);
					Transform holdText = deckTutorial.transform.Find("hold_text");
					holdText.position = new Vector3(finger.transform.position.x, finger.transform.position.y - 0.01f, -2);
                    holdText.gameObject.SetActive(true);
                    holdText.GetComponent<UILabel>().text = "HOLD     HERE";

					NextTutorialStep();
					break;
				}
			case 8:
				{
					ShowGlobalStory();
					break;
				}
			case 9:
				{
					// Step 9 leaves only cell 0 active, and only while it is being held; that
					// opens the detail popup and then clears the handler so it fires once.
					var tableview = selectMC.tableView;
					tableview.enabled = false;
					// Starts at 1 so that cell 0 keeps its hold handler while the other visible
					// cells lose theirs.
					for (var i = 1; i < tableview.numberOfCells; i++)
					{
						if (tableview.GetCellWithIndex(i) != null)
						{
                            tableview.GetCellWithIndex(i).GetComponent<FusionMonsterCell>().holdCellAtIndex = null;
						}
					}

					tableview.tableViewSelectCellAtIndex = (tbv, index, selectedCell) =>
					{
						if (index == 0 && tbv.GetCellWithIndex(index).GetComponent<FusionMonsterCell>().inHold)
						{
							this.selectMC.DisplayDetailPopup(index);
							tbv.tableViewSelectCellAtIndex = null;
						}
					};

					UIEventListener.Get(deckTutorial).onClick = null;

					var skillPopup = ViewsManager.Instance.GetController<SkillPopup>();
					// When the skill popup opens, the frame and finger are hidden and cell 0's
					// hold handler is removed; when it closes, the step advances to 10 only if it
					// is still 9.
					skillPopup.GetComponent<Popup>().OnShow = (obj) =>
					{
						HideFrame();
						HideFinger();
                        skillPopup.GetComponent<Popup>().OnShow = null;
						if (tableview.GetCellWithIndex(0) != null)
						{
							tableview.GetCellWithIndex(0).GetComponent<FusionMonsterCell>().holdCellAtIndex = null;
						}
					};
					skillPopup.GetComponent<Popup>().OnHide = (obj) =>
					{
                        skillPopup.GetComponent<Popup>().OnShow = null;
						// If player change selected, stop the tutorial step 9->10;
						if (currentTutorialStep == 9)
						{
							NextTutorialStep();
						}

						EnableButton(btnEnhance, false);
						EnableButton(btnInherit, false);
						EnableButton(btnLimitBreak, false);
					};

					break;
				}
			case 10:
				{
					selectMC.tableView.enabled = false;
					ShowGlobalStory();
					break;
				}
			case 11:
				{
					// Turns the finger's curve animation back on; step 5 turned it off for the
					// swipe gesture.
					finger.transform.Find("GameObject/GameObject").GetComponent<NcCurveAnimation>().enabled = true;
					temPos = selectMC.tableView.GetCellWithIndex(1).transform.position;
					// Advances to step 12 only after the tap on cell 1 has been forwarded and the
					// one-second wait in ShowClickFinger has passed.
					ShowClickFinger(1, () =>
					{
						NextTutorialStep();
					}, new Vector3(temPos.x, temPos.y - 0.03f, temPos.z),
					true); // Cell 1
					break;
				}
			case 12:
				{
					temPos = btnEnhance.transform.position;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

					EnableButton(btnEnhance, true);
					EnableButton(btnInherit, false);
					EnableButton(btnLimitBreak, false);
					// fusionType is preset so that GotoTutorialScene, which now replaces the
					// Enhance button's handler, takes the enhance branch.
					fusionType = FusionType.enhance;
					UIEventListener.Get(btnEnhance).onClick = GotoTutorialScene;
					break;
				}
			case 13:
				{
					ShowGlobalStory();
					break;
				}
			case 14:
				{
					selectMC.tableView.enabled = true;
					// Puts back the normal cell click handler before ShowClickFinger wraps it with
					// the guided one.
					selectMC.tableView.tableViewSelectCellAtIndex = selectMC.TableViewClickCellAtIndex;

					for (var i = 0; i < selectMC.tableView.numberOfCells; i++)
					{
						if (selectMC.tableView.GetCellWithIndex(i) != null)
						{
							selectMC.tableView.GetCellWithIndex(i).GetComponent<FusionMonsterCell>().holdCellAtIndex = null;
						}
					}

					EnableButton(componentBaseMonster.btnStart, false);

					temPos = selectMC.tableView.GetCellWithIndex(0).transform.position;

					// Clears the confirm Yes handler so it does nothing until step 16 assigns
					// DisplayTutorialAnimation.
					UIEventListener.Get(componentConfirm.buttonConfirmYes).onClick = null;
					// Chains two guided taps: cell 0, then cell 1, then step 15. Each
					// ShowClickFinger call installs a handler that runs once.
					ShowClickFinger(0,
							() =>
							{
								EnableButton(componentBaseMonster.btnStart, false);
								temPos = selectMC.tableView.GetCellWithIndex(1).transform.position;
								ShowClickFinger(1,
								() =>
								{
									NextTutorialStep();
								},
								new Vector3(temPos.x, temPos.y - 0.03f, temPos.z),
								true);
							}, new Vector3(temPos.x, temPos.y, temPos.z), true); // cell 0

					break;
				}
			case 15:
				{
					temPos = componentBaseMonster.btnStart.transform.position;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);
					EnableButton(componentBaseMonster.btnStart, true);
					// The start button now calls GotoTutorialConfirmScene, which opens the confirm
					// view in enhance mode and advances to step 16.
					UIEventListener.Get(componentBaseMonster.btnStart).onClick = GotoTutorialConfirmScene;
					break;
				}
			case 16:
				{
					// OnFinishStory ignores step 16, so this story ending does not advance; the
					// Yes tap does, through DisplayTutorialAnimation in enhance mode.
					ShowGlobalStory();
					temPos = componentConfirm.buttonConfirmYes.transform.position;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

					UIEventListener.Get(componentConfirm.buttonConfirmYes).onClick = DisplayTutorialAnimation;
					EnableButton(componentConfirm.buttonConfirmNo, false);
					break;
				}
			case 17:
				{
					// Runs when the enhance result popup closes. It marks step 17, drops the first
					// local monster, reloads tutorial data, rebuilds fusionData from place_data,
					// restores the home layout and the panels that OnPostFusionSuccess hid, and
					// reruns InitData to pick the resume step.
					FusionCallback = () =>
					{
                        MarkCompleteTutorial(17, (response) =>
                        {
                            fusionData.monsters.RemoveRange(0, 1);

                            GetTutorialData((res) =>
                            {
                                tutorial_data = res as TutorialModel;

                                if (tutorial_data.place != null)
                                {
                                    fusionData = JsonReader.Deserialize<FusionModel>(tutorial_data.place.place_data);
                                    SetupHomeScene();

                                    transform.FindChild("00_TopPanel").gameObject.SetActive(true);
                                    transform.FindChild("01_MainPanel").gameObject.SetActive(true);
                                    bottomPanel.SetActive(true);
                                    InitData();
                                }
                                else
                                {
                                    ViewsManager.Instance.HideLoadingSpiner();
                                    MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "OK", string.Empty);
                                }
                            });
                        });                        
					};

					break;
				}
			case 18:
				{
					// Case18 locks the mode buttons and the list 0.5 s later, after the page
					// change and the story have started.
					SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
					{
						Case18();
					}, 0.5f);

					scroller.SetPage(0);
					scroller.EnableScroll = false;

					ShowGlobalStory();
					break;
				}
			case 19:
				{
					EnableButton(btnInherit, true);
					temPos = btnInherit.transform.position;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

					fusionType = FusionType.inherit;
					// Inherit entry goes through GotoTutorialScene, which schedules Case18 and
					// advances to 20.
					UIEventListener.Get(btnInherit).onClick = GotoTutorialScene;
					EnableButton(componentConfirm.buttonConfirmYes, false);

					break;
				}
			case 20:
				{
					ShowGlobalStory();
					break;
				}
			case 21:
				{

					temPos = componentBaseMonster.btnStart.transform.position;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

					EnableButton(componentBaseMonster.btnStart, true);
					// In inherit mode with no skills picked, GotoConfirmScene shows the combined
					// skill list instead of the confirm view; GotoTutorialConfirmScene then
					// advances to 22.
					UIEventListener.Get(componentBaseMonster.btnStart).onClick = GotoTutorialConfirmScene;

					EnableButton(componentConfirm.buttonConfirmYes, false);
					break;
				}
			case 22:
				{
					ShowGlobalStory();
					break;
				}
			case 23:
				{
					temPos = selectMC.tableView.GetCellWithIndex(0).transform.position;
					// After the guided tap on entry 0, normal clicks are allowed so the player can
					// finish the skill choice. SetStatusConfirmButton calls CallbackInheritBegin
					// when five skills are picked during the tutorial, and 0.4 s later it locks
					// the list and points at the start button.
					ShowClickFinger(0,
							() =>
							{
								HideFinger();
								selectMC.tableView.enabled = true;
								selectMC.tableView.tableViewSelectCellAtIndex = selectMC.TableViewClickCellAtIndex;

								EnableButton(componentBaseMonster.btnStart, false);
								CallbackInheritBegin = () =>
								{
									SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
									{
										GetTableviewMonster().enabled = false;
										EnableButton(componentBaseMonster.btnStart, true);
										GetTableviewMonster().tableViewSelectCellAtIndex = null;

										temPos = componentBaseMonster.btnStart.transform.position;
										ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

										// This start tap reaches GotoTutorialConfirmScene in
										// inherit mode, which opens the confirm view and advances
										// to 24.
										UIEventListener.Get(componentBaseMonster.btnStart).onClick = GotoTutorialConfirmScene;
									}, 0.4f);
								};
							}, temPos = new Vector3(temPos.x, temPos.y - 0.03f, temPos.z), true); // cell 0
					EnableButton(componentConfirm.buttonConfirmNo, false);

					break;
				}
			case 24:
				{
					ShowGlobalStory();
					break;
				}
			case 25:
				{
					temPos = componentConfirm.buttonConfirmYes.transform.position;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

					// In inherit mode DisplayTutorialAnimation does not advance; the flow
					// continues through FusionCallback when the result popup closes.
					UIEventListener.Get(componentConfirm.buttonConfirmYes).onClick = DisplayTutorialAnimation;
					EnableButton(componentConfirm.buttonConfirmNo, false);

					FusionCallback = () =>
					{
						MarkCompleteTutorial(25, (response) =>
						{
							fusionData.monsters.RemoveRange(3, 2);

							GetTutorialData((res) =>
							{
								tutorial_data = res as TutorialModel;

								if (tutorial_data.place != null)
								{
									fusionData = JsonReader.Deserialize<FusionModel>(tutorial_data.place.place_data);

									SetupHomeScene();

									transform.FindChild("00_TopPanel").gameObject.SetActive(true);
									transform.FindChild("01_MainPanel").gameObject.SetActive(true);
									bottomPanel.SetActive(true);
									InitData();
								}
								else
								{
									ViewsManager.Instance.HideLoadingSpiner();
									MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "OK", string.Empty);
								}
							});
						});
					};
					break;
				}
			case 26:
				{
					SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
					{
						// Case26 disables every mode button except Limit Break 0.5 s after the
						// page change.
						Case26();
					}, 0.5f);
					scroller.SetPage(0);
					scroller.EnableScroll = false;

					ShowGlobalStory();
					EnableButton(componentBaseMonster.btnStart, false);
					break;
				}
			case 27:
				{
					temPos = btnLimitBreak.transform.position;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

					fusionType = FusionType.limitBreak;
					// The Limit Break button goes through GotoTutorialScene, which schedules
					// Case26 and advances to 28.
					UIEventListener.Get(btnLimitBreak).onClick = GotoTutorialScene;

					break;
				}
			case 28:
				{
					ShowGlobalStory();
					break;
				}
			case 29:
				{
					temPos = selectMC.tableView.GetCellWithIndex(0).transform.position;
					// Two guided taps on cells 0 and 1 pick the limit-break material, and then the
					// step advances to 30.
					ShowClickFinger(0,
									() =>
							{
								var tem = selectMC.tableView.GetCellWithIndex(1).transform.position;
								ShowClickFinger(1,
									() =>
									{
										EnableButton(componentConfirm.buttonConfirmNo, false);
										HideFinger();
										NextTutorialStep();
									}, temPos = new Vector3(tem.x, tem.y - 0.03f, tem.z),
									true); // cell 1
							}, temPos = new Vector3(temPos.x, temPos.y - 0.03f, temPos.z), true); // cell 0

					EnableButton(componentBaseMonster.btnStart, false);
					break;
				}
			case 30:
				{
					temPos = componentBaseMonster.btnStart.transform.position;

					// In limit break mode GotoTutorialConfirmScene shows the confirm view and the
					// step's story without advancing, and OnFinishStory ignores step 30, so the
					// fusion result is what moves the tutorial on.
					UIEventListener.Get(componentBaseMonster.btnStart).onClick = GotoTutorialConfirmScene;

					UIEventListener.Get(componentConfirm.buttonConfirmYes).onClick = DisplayTutorialAnimation;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

					EnableButton(componentBaseMonster.btnStart, true);
					EnableButton(componentConfirm.buttonConfirmYes, true);
					EnableButton(componentConfirm.buttonConfirmNo, false);
					// After the limit-break result closes, step 31 is marked, user data is fetched
					// again, and the screen is rebuilt as in steps 17 and 25. If the fetch fails,
					// the network error retry reruns this whole callback, including the mark
					// request.
					FusionCallback = () =>
					{
                        MarkCompleteTutorial(31, (response) =>
						{
							UserData.Instance.FetchUserData((success) =>
							{
								if (success)
								{
									GetTutorialData((res) =>
									{
										tutorial_data = res as TutorialModel;

										if (tutorial_data.place != null)
										{
											fusionData = JsonReader.Deserialize<FusionModel>(tutorial_data.place.place_data);
											SetupHomeScene();

											transform.FindChild("00_TopPanel").gameObject.SetActive(true);
											transform.FindChild("01_MainPanel").gameObject.SetActive(true);
											bottomPanel.SetActive(true);
											InitData();
										}
										else
										{
											ViewsManager.Instance.HideLoadingSpiner();
											MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "OK", string.Empty);
										}
									});
								}
								else
								{
									ViewsManager.Instance.ShowNetworkError(() =>
									{
										FusionCallback();
									});
								}
							});
						});
					};
					break;
				}
			case 31:
				{
					// Step 31 has no setup of its own and moves straight on to 32.
					NextTutorialStep();
					break;
				}
			case 32:
				{
					// Steps 32 and 33 lock the monster list page completely so that only the story
					// and, in step 33, the help button respond.
					sellMC.tableView.enabled = false;
					sellMC.tableView.tableViewSelectCellAtIndex = null;
					EnableCellCollider(sellMC, false);

					for (var i = 0; i < sellMC.tableView.numberOfCells; i++)
					{
						if (sellMC.tableView.GetCellWithIndex(i) != null)
						{
							sellMC.tableView.GetCellWithIndex(i).GetComponent<FusionMonsterCell>().holdCellAtIndex = null;
						}
					}

					ShowGlobalStory();
					break;
				}
			case 33:
				{
					sellMC.tableView.enabled = false;
					sellMC.tableView.tableViewSelectCellAtIndex = null;
					EnableCellCollider(sellMC, false);

					for (var i = 0; i < sellMC.tableView.numberOfCells; i++)
					{
						if (sellMC.tableView.GetCellWithIndex(i) != null)
						{
							sellMC.tableView.GetCellWithIndex(i).GetComponent<FusionMonsterCell>().holdCellAtIndex = null;
						}
					}

					EnableButton(btnHelp, true);
					// The help back button is replaced so that leaving help marks step 33 and then
					// finishes the tutorial.
					UIEventListener.Get(btnHelp).onClick = (currentBtn) =>
					{
						GUIHelper.ShowHelp(DevelopmentSettings.HELP_MONSTER_MIX, null);
						HideFinger();
						var helpController = ViewsManager.Instance.GetController<HelpController>(); 
						UIEventListener.Get(helpController.btnBack).onClick = (currentBtnHelp) =>
						{
							MarkCompleteTutorial(33, (response) =>
							{
								FinishTutorial();
							});

						};
					};
					temPos = btnHelp.transform.position;
					ShowFinger(new Vector3(temPos.x, temPos.y - 0.12f, temPos.z), true);
					break;
				}
		}
	}

	/// <summary>
	/// Calls UserData.MarkTutorialStep with the arguments shown, refetches user data and reloads
	/// FusionState. A failed mark is retried through the network error dialog; a failed fetch does
	/// nothing.
	/// </summary>
	private void FinishTutorial()
	{
		UserData.Instance.MarkTutorialStep(2, 22, (success) =>
		{
			if (success)
			{
				UserData.Instance.FetchUserData((response) =>
				{
					if (response)
					{
						State.setState(FusionState.Instance, null, true, true);
					}
				});
			}
			else
			{
				ViewsManager.Instance.ShowNetworkError(() =>
				{
					FinishTutorial();
				});
			}
		});
	}

	#region TUTORIAL SUPPORT FUNC
	/// <summary>
	/// Shared by step 18 and by the inherit branch of GotoTutorialScene: it disables the mode
	/// buttons and the start button, turns off list clicks and removes hold handlers from the cells
	/// built at that moment.
	/// </summary>
	private void Case18()
	{
		EnableButton(btnEnhance, false);
		EnableButton(btnInherit, false);
		EnableButton(btnLimitBreak, false);
		EnableButton(componentBaseMonster.btnStart, false);
		GetTableviewMonster().enabled = false;
		GetTableviewMonster().tableViewSelectCellAtIndex = null;
		for (var i = 0; i < GetTableviewMonster().numberOfCells; i++)
		{
			if (GetTableviewMonster().GetCellWithIndex(i) != null)
			{
				GetTableviewMonster().GetCellWithIndex(i).GetComponent<FusionMonsterCell>().holdCellAtIndex = null;
			}
		}
	}

	private void Case26()
	{
		EnableButton(btnEnhance, false);
		EnableButton(btnInherit, false);
		EnableButton(btnLimitBreak, true);
		GetTableviewMonster().enabled = false;
		GetTableviewMonster().tableViewSelectCellAtIndex = null;
	}

	/// <summary>
	/// The same layout reset as the mode-exit branch of GotoHomeScene, without refreshing the
	/// lists; y -306 is the list position on the home page, while GotoFusionScene moves it to -435.
	/// </summary>
	private void SetupHomeScene()
	{
		componentConfirm.gameObject.SetActive(false);
		componentBaseMonster.gameObject.SetActive(false);
		btnEnhance.SetActive(true);
		btnInherit.SetActive(true);
		btnLimitBreak.SetActive(true);
		selectMC.buttonAction = 0;
		selectMC.transform.localPosition = new Vector3(selectMC.transform.localPosition.x, -306, selectMC.transform.localPosition.z);
	}

	private UITableView2 GetTableviewMonster()
	{
		return selectMC.tableView;
	}

	/// <summary>
	/// Replaces the list's click handler with one that reacts only to indexPosition and ignores
	/// taps on other cells. On a match it turns off cell colliders to block repeat taps, forwards
	/// the click to selectMC, and after one second restores the colliders, disables the list,
	/// clears the handler and runs the callback. Each call therefore works for a single tap.
	/// </summary>
	private void ShowClickFinger(int indexPosition, Action callback, Vector3 fingerPos, bool isGlobal = false)
	{
		var tableview = selectMC.tableView;

		ShowFinger(fingerPos, isGlobal);

		tableview.enabled = false;
		tableview.tableViewSelectCellAtIndex = (tbv, index, selectedCell) =>
		{
			if (index == indexPosition)
			{
				HideFinger();
				tbv.enabled = true;
				for (var i = 0; i < tableview.numberOfCells; i++)
				{
					if (tableview.GetCellWithIndex(i) != null)
					{
						tableview.GetCellWithIndex(i).GetComponent<BoxCollider>().enabled = false;
					}
				}

				selectMC.TableViewClickCellAtIndex(tbv, index, selectedCell);
				SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
				{
					tbv.enabled = false;
					for (var i = 0; i < tableview.numberOfCells; i++)
					{
						if (tableview.GetCellWithIndex(i) != null)
						{
							tableview.GetCellWithIndex(i).GetComponent<BoxCollider>().enabled = true;
						}
					}

					tbv.tableViewSelectCellAtIndex = null;
					if (callback != null)
					{
						callback();
					}
				}, 1f);
			}
		};
	}

	/// <summary>
	/// Enhance and inherit advance the tutorial as soon as their view opens. Limit break points at
	/// confirm Yes and shows the story instead, leaving the next step to the fusion result.
	/// </summary>
	private void GotoTutorialConfirmScene(GameObject currentBtn)
	{
		if (fusionType == FusionType.enhance)
		{
			HideFinger();
			GotoConfirmScene(currentBtn);
			NextTutorialStep();
		}
		else if (fusionType == FusionType.inherit)
		{
			HideFinger();
			GotoConfirmScene(currentBtn);
			NextTutorialStep();
		}
		else if (fusionType == FusionType.limitBreak)
		{
			HideFinger();
			GotoConfirmScene(currentBtn);

			var temPos = componentConfirm.buttonConfirmYes.transform.position;
			ShowFinger(new Vector3(temPos.x, temPos.y - 0.07f, temPos.z), true);

			ShowGlobalStory();
		}
	}

	/// <summary>
	/// Opens the mode already set in fusionType, blocks sort and filter, and advances. For inherit
	/// and limit break the matching lockdown runs 0.5 s later so it applies to the newly shown
	/// list.
	/// </summary>
	public void GotoTutorialScene(GameObject currentBtn)
	{
		HideFinger();
		if (fusionType == FusionType.enhance)
		{
			GotoFusionScene(currentBtn);
			DisableSortFilter();
			NextTutorialStep();
		}
		else if (fusionType == FusionType.inherit)
		{
			GotoFusionScene(currentBtn);
			DisableSortFilter();

			{
				SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
				{
					Case18();
				}, 0.5f);
			}
			NextTutorialStep();
		}
		else if (fusionType == FusionType.limitBreak)
		{
			GotoFusionScene(currentBtn);
			DisableSortFilter();
			{
				SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
				{
					Case26();
				}, 0.5f);
			}
			NextTutorialStep();
		}
	}

	/// <summary>
	/// Only enhance advances here, from 16 to 17; inherit and limit break continue from
	/// FusionCallback when the result popup closes.
	/// </summary>
	public void DisplayTutorialAnimation(GameObject currentBtn)
	{
		HideFinger();
		DisplayFusionAnimation(currentBtn);
		if (fusionType == FusionType.enhance)
		{
			NextTutorialStep();
		}
	}

	private void GotoTutorialFusionScene(GameObject currentBtn)
	{
		HideFinger();
		GotoFusionScene(currentBtn);

		EnableButton(componentBaseMonster.btnStart, false);
		DisableSortFilter();
		selectMC.tableView.enabled = false;
		selectMC.tableView.tableViewSelectCellAtIndex = null;

		NextTutorialStep();
	}

	/// <summary>
	/// Turns the swipe into a wait for the player: scrolling is unlocked and a one-time page
	/// handler waits for page 0. It then restores the normal page handler, removes the frame
	/// collider added in step 5, stops and hides the finger, and one second later locks on page 0
	/// and advances.
	/// </summary>
	void OnCompleteGesture()
	{
		print("==== onCompletedGesture ===");
		scroller.EnableScroll = true;
		finger.transform.Find("GameObject/Gesture2").gameObject.SetActive(false);

		scroller.onChangedPage = (page) => {
			if (page == 0)
			{
				scroller.onChangedPage = OnUpdatePageIndicator;
				Destroy(deckTutorial.GetComponent<BoxCollider>());
				finger.SetActive(false);
				iTween.Pause(finger);
				HideFinger();

				SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
				{
					StartCoroutine(GUIHelper.ChangeLabelEffect(title, "MONSTER MIX"));
					scroller.SetPage(0);
					scroller.EnableScroll = false;

					NextTutorialStep();
				}, 1f);
			}
		};
	}

	void OnStartGesture()
	{
		print("==== OnStartGesture ===");
		finger.SetActive(true);
		finger.transform.Find("GameObject/Gesture2").gameObject.SetActive(true);
	}

    #region TUTORIAL.Section.HELPER FUNC.
    private void ShowFrame()
	{
		deckTutorial.SetActive(true);
	}

	private void HideFrame()
	{
		deckTutorial.SetActive(false);
	}

    /// <summary>
    /// isGlobal picks world or local positioning; every call in this class passes true with world
    /// positions taken from other transforms.
    /// </summary>
    private void ShowFinger(Vector3 position, bool isGlobal = false)
    {
        finger.GetComponent<UIPanel>().enabled = true;
        finger.layer = LayerMask.NameToLayer("Popup");
        finger.SetActive(true);
        if (isGlobal)
        {
            finger.transform.position = position;
        }
        else
        {
            finger.transform.localPosition = position;
        }
    }

	private bool isClickable = true;
	private void HideFinger()
	{
		finger.SetActive(false);
	}

	/// <summary>
	/// A step id missing from tutorialStep throws inside the try and leaves globalStory null, which
	/// is handled like an empty story: the method returns and the step does not advance on its own.
	/// </summary>
	private void ShowGlobalStory()
	{
        GlobalStoryScene[] globalStory = null;
        try
        {
            globalStory = tutorialStep[currentTutorialStep].global_story;
        }catch{
            
        }
			
		if (globalStory == null || globalStory.Length == 0)
		{
			return;
		}

		var storyDialog = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.POPUP);
		// OnFinishStory is the hook through which story-only steps advance.
		storyDialog.delegateFinishStory = OnFinishStory;
		storyDialog.ShowStory(globalStory);
	}


	private Dictionary<int, Step> tutorialStep = new Dictionary<int, Step>();
	/// <summary>
	/// Starts at 4, the first scripted step; InitData never resumes below it.
	/// </summary>
	private int currentTutorialStep = 4;
	private void NextTutorialStep()
	{
		currentTutorialStep++;
		DoTutorial();
	}

	/// <summary>
	/// Steps 16 and 30 wait for the confirm tap or the fusion result, so their story endings must
	/// not advance.
	/// </summary>
	public void OnFinishStory(GlobalStory story)
	{
		if (currentTutorialStep == 16 || currentTutorialStep == 30)
		{
			return;
		}

		NextTutorialStep();
	}

    /// <summary>
    /// On failure it shows a Retry box that repeats the same request with the same callback, with
    /// no retry limit.
    /// </summary>
    public void GetTutorialData(HttpRequest.OnSuccess callback)
    {
        ApiTutorialMark postData = new ApiTutorialMark()
        {
            place_id = PLACE_ID
        };

        Dictionary<string, string> requestParam = new Dictionary<string, string>();
        requestParam.Add("data", postData.ToString());

        ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place, (error) =>
        {
            ViewsManager.Instance.HideLoadingSpiner();
            MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "Retry", string.Empty, false, () =>
            {
                ViewsManager.Instance.ShowLoadingSpiner();
                GetTutorialData(callback);
            });
        }, callback, requestParam);
    }

    /// <summary>
    /// The arguments are stored in fields for OnMarkTutorialFailure; a second call made before the
    /// first one fails overwrites them, so Retry resends the latest step.
    /// </summary>
    private void MarkCompleteTutorial(int step, HttpRequest.OnSuccess callback)
    {
        ApiTutorialMark postData = new ApiTutorialMark()
        {
            place_id = PLACE_ID,
            step_id = step
        };

        Dictionary<string, string> requestParam = new Dictionary<string, string>();
        requestParam.Add("data", postData.ToString());
		callBackTutorial = callback;
		callBackTutorialStep = step;
		ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ApiTutorialMark.Api, OnMarkTutorialFailure, callback, requestParam);

    }
	private void OnMarkTutorialFailure(object error)
	{
		ApiError err = error as ApiError;
		ViewsManager.Instance.HideLoadingSpiner();
		MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "Retry", string.Empty, false, () =>
		{
			MarkCompleteTutorial(callBackTutorialStep, callBackTutorial);
		});
	}

    #endregion
	#endregion
	#endregion

	#region View controller func
	/// <summary>
	/// Skipped while the screen is inactive. It refreshes the count on the controller for the page
	/// shown (1 for the monster list, 0 for mix) and repaints the dots only when the page changed.
	/// The title is reset either way, for example moving from index 0 to page 1 marks child 1
	/// current and sets MONSTERS.
	/// </summary>
	private void OnUpdatePageIndicator(int page)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		if (page == 1)
		{
			sellMC.UpdateMonsterNumber();
		}
		else
		{
			selectMC.UpdateMonsterNumber();
		}

		if (pageIndicatorCurrentIndex != page)
		{
			foreach (Transform c in _pageIndicatorGroup.transform)
			{
				GUIHelper.SetUISprite(c.gameObject, "page_other");
			}

			GUIHelper.SetUISprite(_pageIndicatorGroup.transform.GetChild(page).gameObject,
				"page_current");
			
			pageIndicatorCurrentIndex = page;
			if (page == 0)
			{
				StartCoroutine(GUIHelper.ChangeLabelEffect(title, "MONSTER MIX"));

			}
			else if (page == 1)
			{
                StartCoroutine(GUIHelper.ChangeLabelEffect(title, "MONSTERS"));
			}
		}
		else
		{
			if (page == 0)
			{ 
                StartCoroutine(GUIHelper.ChangeLabelEffect(title, "MONSTER MIX"));
			}
			else if (page == 1)
			{ 
                StartCoroutine(GUIHelper.ChangeLabelEffect(title, "MONSTERS"));
			}
		}
	}
	#endregion

	#region Data controller
	void filterFusionMonster()
	{
		// The duplicate query below is built on fusionData.monsters, the list referenced here, so
		// it still groups the original list after monsterFilteredList is replaced by a sorted
		// copy.
		monsterFilteredList = fusionData.monsters;

		var duplicatedMonsterIds = monsterFilteredList.GroupBy(g => g.monster_id)
                                            .Where(w => w.Count() > 1)
                                            .Select(s => s.Key);
		// Sorted newest first by updttime while the tutorial place is unfinished, otherwise by
		// addtime.
		if (!UserData.Instance.IsCompleteTutorial(PLACE_ID))
		{
			monsterFilteredList = monsterFilteredList.OrderByDescending(x => x.updttime).ToList();
		}
		else
		{
			monsterFilteredList = monsterFilteredList.OrderByDescending(x => x.addtime).ToList();
		}

		// With monster ids [7, 7, 9], group 7 has two members, so limit break is enabled; with [7,
		// 9] it is disabled.
		if (duplicatedMonsterIds.Count() > 0)
		{
			activeLimitBreak = true;
			EnableButton(btnLimitBreak, true);
		}
		else
		{
			activeLimitBreak = false;
			EnableButton(btnLimitBreak, false);
		}
	}

	#endregion

	#region Update method
	void Update()
	{
		
	}

	void OnGUI()
	{
	}
	#endregion

	#region After Get data method.
	/// <summary>
	/// The monster list page is refreshed only in home mode; inside a mode only the mix-page list
	/// changes.
	/// </summary>
	private void SetMonsterList()
	{
		selectMC.ShowMonsters(monsterFilteredList);

		if (fusionType == FusionType.home)
		{
            sellMC.ShowMonsters(monsterFilteredList);
		}
	}
    #endregion

    #region Help popup.
	/// <summary>
	/// The help page depends on the current mode; scrolling stays locked until CloseHelpPage runs.
	/// </summary>
	public void HelpBtnClick(GameObject go)
	{
		if (fusionType == FusionType.enhance)
		{
			GUIHelper.ShowHelp(DevelopmentSettings.HELP_MONSTER_ENHANCE_SKILLS, CloseHelpPage);
		}
		else if (fusionType == FusionType.inherit)
		{
			GUIHelper.ShowHelp(DevelopmentSettings.HELP_MONSTER_INHERIT_SKILLS, CloseHelpPage);
		}
		else if (fusionType == FusionType.limitBreak)
		{
			GUIHelper.ShowHelp(DevelopmentSettings.HELP_MONSTER_LIMIT_BREAK, CloseHelpPage);
		}
		else
		{
			GUIHelper.ShowHelp(DevelopmentSettings.HELP_MONSTER_MIX, CloseHelpPage);
		}

		scroller.EnableScroll = false;
	}
    #endregion

	#region Tap controller method
	public void BackBtnClick(GameObject go)
	{
		GotoHomeScene(go);
	}

	/// <summary>
	/// From home, back refetches user data and switches to LodgeState, and a failed fetch shows a
	/// box whose Retry only re-enables scrolling. From inside a mode it restores the home layout,
	/// refreshes both lists and clears the materials and skill glow.
	/// </summary>
	private void GotoHomeScene(GameObject currentBtn)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
        canSetBaseMonster = true;
        if (fusionType == FusionType.home)
		{
            ViewsManager.Instance.ShowLoadingSpiner();
            UserData.Instance.FetchUserData((success) =>
                                            {
                if (success)
					    {
						    State.setState(LodgeState.Instance, null, false, false);
					    } else
					    {
						ShowMessage(Messages.FETCH_USER_DATA);
					    }
            });
		}
		else
		{
			fusionType = FusionType.home;
			scroller.EnableScroll = true;
			_pageIndicatorGroup.SetActive(true);

			componentConfirm.gameObject.SetActive(false);
			componentBaseMonster.gameObject.SetActive(false);
			selectMC.transform.localPosition =
				new Vector3(
					selectMC.transform.localPosition.x,
					-306,
					selectMC.transform.localPosition.z);

			btnEnhance.SetActive(true);
			btnInherit.SetActive(true);
			btnLimitBreak.SetActive(true);

			selectMC.buttonAction = 0;

			SetMonsterList();
			resetSelectMonster();
        }
	}

	/// <summary>
	/// The checks run in order: the cost reply must have arrived, the seed check applies only after
	/// the tutorial place is complete, and then inherit needs at least one skill while enhance and
	/// limit break need at least one material. The bottom panel is hidden only when a request is
	/// actually sent.
	/// </summary>
	private void DisplayFusionAnimation(GameObject currentBtn)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
        if(resultCost == null){
            ShowMessage(Messages.SERVER_ERROR);
            return;
        }
		if (UserData.Instance.IsCompleteTutorial(PLACE_ID) && resultCost.seed_required > fusionData.seed)
		{
			ShowMessage(Messages.NOT_ENOUGH_SEED);
			return;
		}
		if (fusionType == FusionType.inherit)
		{
			if (selectedSkill.Count != 0)
			{
				PostInheritData();
				bottomPanel.SetActive(false);
			}

		}
		else // fusionType = enhance , limit break
		{
			if (selectedMonster.Count != 0)
			{
				if (fusionType == FusionType.enhance)
				{
					PostEnhanceData();
				}
				else if (fusionType == FusionType.limitBreak)
				{
					PostLimitBreakData();
				}

				bottomPanel.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Used both by CalculateSeed for the cost request and by PostEnhanceData for the real post. It
	/// also overwrites the public selectedMonsterIds; for selected user ids 101 and 205 it sends
	/// ["101","205"].
	/// </summary>
	private Dictionary<string, string> EnhanceData()
	{
		ApiFusionEnhance postData = new ApiFusionEnhance();
		postData.base_user_monster_id = baseMonster.user_monster_id.ToString();
		selectedMonsterIds = new string[selectedMonster.Count];

		int i = 0;
		foreach (MonsterStats monster in selectedMonster)
		{
			selectedMonsterIds[i] = monster.user_monster_id.ToString();
			i++;
		}

		postData.material_user_monster_ids = selectedMonsterIds;
		
		Dictionary<string, string> requestParam = new Dictionary<string, string>();
		requestParam.Add("data", postData.ToString());

		return requestParam;
	}

	private void PostEnhanceData()
	{
		// Setting fusionType again keeps OnPostFusionFailure's retry on the enhance branch.
		fusionType = FusionType.enhance;
		ServerApi.Instance.ReadObject<ServerApiResponse<MonsterStats>, MonsterStats>(ApiFusionEnhance.Api, OnPostFusionFailure, OnPostFusionSuccess, EnhanceData());
		ViewsManager.Instance.ShowLoadingSpiner();
	}

	/// <summary>
	/// Enhance and limit break need at least one material, switch the list to show only the chosen
	/// materials, and request the cost. Inherit has two stages: with no skills picked it shows the
	/// base skills followed by the material's skills for picking, and with skills picked it opens
	/// the confirm view and requests the cost.
	/// </summary>
	private void GotoConfirmScene(GameObject currentBtn)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		canSetBaseMonster = false;
		if (fusionType == FusionType.enhance)
		{
			canSetBaseMonster = false;
			// if have material monster
			if (selectedMonster.Count > 0)
			{
                // Hide components & Show componentConfirm
				componentBaseMonster.gameObject.SetActive(false);
				selectMC.buttonAction = 2;
				selectMC.ShowMonsters(selectedMonster);
				componentConfirm.gameObject.SetActive(true);
                CalculateSeed();
			}
			else {
				ShowMessage(Messages.SELECT_MATERIAL);
                return;
			}
		}
		else if (fusionType == FusionType.inherit)
		{
			inheritStep2 = true;
			if (selectedSkill.Count > 0)
			{
				componentBaseMonster.gameObject.SetActive(false);
				componentConfirm.gameObject.SetActive(true);
				selectMC.buttonAction = 2; //no need to see what we selected
				int skillAmout = selectedSkill.Count;
				Skill[] skillList = new Skill[skillAmout];

				int i = 0;
				foreach (Skill skill in selectedSkill)
				{
					skillList[i] = skill;
					i++;
				}
                CalculateSeed();
				selectMC.ShowSkill(skillList);
			}
			else
			{
				componentBaseMonster.ClearBaseMonsterSkill();
				componentBaseMonster.gameObject.SetActive(true);
				componentConfirm.gameObject.SetActive(false);
				selectMC.buttonAction = 1;

				var skillList = new List<Skill>();

                // Push base skills
                for (int i = 0; i < baseMonster.skills.Length; i++)
				{
					Skill skillTemp = baseMonster.skills[i];
					// Each listed skill is tagged with the user_monster_id of the monster it came
					// from before the list is shown.
					skillTemp.user_monster_id = baseMonster.user_monster_id;
					skillList.Add(skillTemp);
				}
                // Push meterial monster skills
				for (int i = 0; i < materialMonster.skills.Length; i++)
				{
					Skill skillTemp = materialMonster.skills[i];
					skillTemp.user_monster_id = materialMonster.user_monster_id;
					skillList.Add(skillTemp);
				}
                // Showing
				selectMC.ShowSkill(skillList);
				SetStatusConfirmButton();
			}
		}
		else if (fusionType == FusionType.limitBreak)
		{
            // Limit break also needs more than one monster in fusionData.
            if (selectedMonster.Count > 0 && fusionData.monsters.Count > 1)
			{
				componentBaseMonster.gameObject.SetActive(false);
				selectMC.buttonAction = 2;
				selectMC.ShowMonsters(selectedMonster);
				componentConfirm.gameObject.SetActive(true);

                CalculateSeed();
			}
			else {
				ShowMessage(Messages.SELECT_MATERIAL);
                return;
			}
		}
	}

	private void DisplayInheritAnimation(GameObject currentBtn)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
        if(resultCost == null){
            ShowMessage(Messages.SERVER_ERROR);
            return;
        }
		if (UserData.Instance.IsCompleteTutorial(PLACE_ID) && resultCost.seed_required > fusionData.seed)
		{
			ShowMessage(Messages.NOT_ENOUGH_SEED);
			return;
		}
		if (selectedSkill.Count != 0)
		{
			PostInheritData();
			bottomPanel.SetActive(false);
		}
		else
		{
			ShowMessage(Messages.SELECT_5_SKILL);
		}
	}
	#endregion

	#region INHERIT SYSTEM
	/// <summary>
	/// Also clears inputParam and stores the material's id and level for analytics. CalculateSeed
	/// and PostInheritData both call it, so the keys reflect the last call.
	/// </summary>
	private Dictionary<string, string> InheritData()
	{
		ApiFusionInherit postData = new ApiFusionInherit();
		postData.base_user_monster_id = baseMonster.user_monster_id.ToString();
		postData.material_user_monster_id = materialMonster.user_monster_id.ToString();
		postData.skills = selectedSkill;

		inputParam.Clear();
		inputParam.Add("material_monster_id", materialMonster.monster_id);
		inputParam.Add("material_monster_level", materialMonster.level);

		Dictionary<string, string> requestParam = new Dictionary<string, string>();
		requestParam.Add("data", postData.ToString());

		return requestParam;
	}

	private void PostInheritData()
	{
        // Both monsters' skills get their owners' user_monster_id before the skill list is
        // serialized into the request.
        baseMonster.setUserMonsterIdToSkill();
        materialMonster.setUserMonsterIdToSkill();

		fusionType = FusionType.inherit;
		ServerApi.Instance.ReadObject<ServerApiResponse<MonsterStats>, MonsterStats>(ApiFusionInherit.Api, OnPostFusionFailure, OnPostFusionSuccess, InheritData());
		ViewsManager.Instance.ShowLoadingSpiner();
	}
    #endregion

    #region FUSION SYSTEM
    /// <summary>
    /// Opens the selection view for the mode in fusionType. Every failed check sets fusionType back
    /// to home and shows a message, and the last block then picks the home or mode layout.
    /// Withdraw, removeMonster and removeSkill also call it with null to reopen the current mode,
    /// which resets the selection.
    /// </summary>
    private void GotoFusionScene(GameObject currentBtn)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		canSetBaseMonster = false;
		if (fusionType == FusionType.enhance)
		{
			canSetBaseMonster = false;

			if (monsterFilteredList != null && fusionData.monsters.Count > 1)
			{
                List<int> skills_attribute = new List<int>();
                foreach (Skill s in baseMonster.skills)
                {
                    skills_attribute.Add(s.attribute);
                }
                // Enhance candidates are monsters other than the base, not in a deck, with at
                // least one skill whose attribute matches a base skill. With base attributes {2,
                // 4}, a monster with an attribute-4 skill qualifies and one with only {1, 3} does
                // not.
                List<MonsterStats> monsters = fusionData.monsters.Where(
                    m => !m.user_monster_id.Equals(baseMonster.user_monster_id) && 
                    m.in_deck.Equals(false) && 
                    m.skills.Any(x=>skills_attribute.Contains(x.attribute))).ToList();

				if(monsters.Count <= 0){
                    fusionType = FusionType.home;
					ShowMessage(Messages.NOT_HAVE_MATERIAL);
					return;
				}

				selectMC.buttonAction = 1;
				selectMC.canSelectMonster = true;
				resetSelectMonster();
				Vector3 baseSkillPosition = componentBaseMonster.transform.Find("Skill_Monster").localPosition;
				componentBaseMonster.transform.Find("Skill_Monster").localPosition = new Vector3(baseSkillPosition.x, -71, baseSkillPosition.z);
				componentBaseMonster.transform.Find("maxlv").gameObject.SetActive(false);
				EnableButton(componentBaseMonster.btnStart, false);
				componentBaseMonster.gameObject.SetActive(true);
				componentConfirm.gameObject.SetActive(false);
				UIEventListener.Get(componentBaseMonster.btnStart.gameObject).onClick = GotoConfirmScene;

				// SetBaseMonster shows the base, or a SELECT_BASE message if none is set.
				SetBaseMonster();
                componentBaseMonster.SetButtonTitle("Enhance");

				if (UserData.Instance.IsCompleteTutorial(PLACE_ID))
				{
					EnableButton(componentBaseMonster.btnStart, false);
				}

				if (monsters.Count > 0)
				{
					materialMonster = monsters.First();
				}

				selectMC.ShowMonsters(monsters);

				if (materialMonster == null)
				{
					EnableButton(componentBaseMonster.btnStart, false);
				}

				_pageIndicatorGroup.SetActive(false);
			}
			else
			{ 
				fusionType = FusionType.home;
				ShowMessage(Messages.NOT_HAVE_MATERIAL);
				return;
			}
		}
		else if (fusionType == FusionType.inherit)
		{
			canSetBaseMonster = false;
			inheritStep2 = false;
            componentBaseMonster.SetButtonTitle("Inherit");
			// Inherit is refused when the base is not inheritable; any other monster not in a deck
			// can be its material.
			if (!baseMonster.inheritable)
			{
				fusionType = FusionType.home;
				ShowMessage(Messages.CAN_NOT_INHERIT);
				return;
			}

			if (monsterFilteredList != null && fusionData.monsters.Count > 1)
			{
				List<MonsterStats> monsters = fusionData.monsters.Where(m => (m.user_monster_id != baseMonster.user_monster_id) && m.in_deck == false).ToList();

				if (monsters.Count <= 0)
				{
					fusionType = FusionType.home;
					ShowMessage(Messages.NOT_HAVE_MATERIAL);
					return;
				}

				resetSelectMonster();
				resetSelectSkill();

				Vector3 baseSkillPosition = componentBaseMonster.transform.Find("Skill_Monster").localPosition;
				componentBaseMonster.transform.Find("Skill_Monster").localPosition = new Vector3(baseSkillPosition.x, -71, baseSkillPosition.z);
				componentBaseMonster.transform.Find("maxlv").gameObject.SetActive(false);

				componentBaseMonster.gameObject.SetActive(true);
				componentConfirm.gameObject.SetActive(false);

				EnableButton(componentBaseMonster.btnStart, true);
				SetBaseMonster();

				if (monsters.Count > 0)
				{
					materialMonster = monsters.First();
				}

				if (materialMonster == null)
				{
					EnableButton(componentBaseMonster.btnStart, false);
				}

				selectMC.buttonAction = 0;
				selectMC.ShowMonsters(monsters);

				_pageIndicatorGroup.SetActive(false);
			}
			else
			{
				fusionType = FusionType.home;
				ShowMessage(Messages.NOT_HAVE_MATERIAL);
				return;
			}
		}
		else if (fusionType == FusionType.limitBreak)
		{
            componentBaseMonster.SetButtonTitle("Limit Break");
			// Entry is gated by the list-wide duplicate flag set in filterFusionMonster; the
			// candidates are then other copies of the base's monster_id that are not in a deck.
			if (!activeLimitBreak)
			{
				fusionType = FusionType.home;
				ShowMessage(Messages.CAN_NOT_LIMIT_BREAK);
				return;
			}

			resetSelectMonster();
			selectMC.buttonAction = 1;
			Vector3 baseSkillPosition = componentBaseMonster.transform.Find("Skill_Monster").localPosition;
			// Limit break moves the skill row to -56 and shows the max-level marker, which the
			// other modes hide with the row at -71.
			componentBaseMonster.transform.Find("Skill_Monster").localPosition = new Vector3(baseSkillPosition.x, -56, baseSkillPosition.z);
			componentBaseMonster.transform.Find("maxlv").gameObject.SetActive(true);
			componentBaseMonster.gameObject.SetActive(true);
			componentConfirm.gameObject.SetActive(false);

			SetBaseMonster();

			List<MonsterStats> monsters2 = fusionData.monsters.Where(m => m.monster_id.Equals(baseMonster.monster_id) && !m.user_monster_id.Equals(baseMonster.user_monster_id) && m.in_deck.Equals(false)).ToList();

			if (monsters2.Count > 0)
			{
				materialMonster = monsters2.First();
			}

			if (materialMonster == null)
			{
				EnableButton(componentBaseMonster.btnStart, false);
			}

			selectMC.ShowMonsters(monsters2);
			SetLimitBreakLevel();
			SetStatusConfirmButton();

			_pageIndicatorGroup.SetActive(false);
		}

		// In a mode, the list drops to y -435, the mode buttons are hidden and scrolling is
		// locked; GotoHomeScene and SetupHomeScene undo this.
		if (fusionType == FusionType.home)
		{
			selectMC.transform.localPosition = new Vector3(selectMC.transform.localPosition.x, -306, selectMC.transform.localPosition.z);
			btnEnhance.SetActive(true);
			btnInherit.SetActive(true);
			btnLimitBreak.SetActive(true);
		}
		else
		{
			scroller.EnableScroll = false;
			selectMC.transform.localPosition = new Vector3(selectMC.transform.localPosition.x, -435, selectMC.transform.localPosition.z);
			btnEnhance.SetActive(false);
			btnInherit.SetActive(false);
			btnLimitBreak.SetActive(false);
		}
	}

	/// <summary>
	/// Same payload shape as EnhanceData, with base and material ids, sent to the limit-break
	/// endpoint and to the cost request.
	/// </summary>
	private Dictionary<string, string> LimitBreakData()
	{
		ApiFusionLimitBreak postData = new ApiFusionLimitBreak();
		postData.base_user_monster_id = baseMonster.user_monster_id.ToString();
		selectedMonsterIds = new string[selectedMonster.Count];

		int i = 0;
		foreach (MonsterStats monster in selectedMonster)
		{
			selectedMonsterIds[i] = monster.user_monster_id.ToString();
			i++;
		}

		postData.material_user_monster_ids = selectedMonsterIds;

		Dictionary<string, string> requestParam = new Dictionary<string, string>();
		requestParam.Add("data", postData.ToString());

		return requestParam;
	}

	private void PostLimitBreakData()
	{
		fusionType = FusionType.limitBreak;
		ServerApi.Instance.ReadObject<ServerApiResponse<MonsterStats>, MonsterStats>(ApiFusionLimitBreak.Api, OnPostFusionFailure, OnPostFusionSuccess, LimitBreakData());
		ViewsManager.Instance.ShowLoadingSpiner();
	}
    #endregion

    #region MONSTER SKILLS
    /// <summary>
    /// Returns a new list on each access; index i is the base skill slot i that baseSkillCounter
    /// refers to.
    /// </summary>
    private List<UITexture> GetListStatusSkill
	{
		get
		{
			return componentBaseMonster.skills.ToList();
		}
	}

	/// <summary>
	/// For each skill of the material, every base slot with the same attribute has its count raised
	/// on select or lowered on deselect; the slot glows, tinted by the attribute colour, while its
	/// count is above zero. A material with two attribute-3 skills raises each attribute-3 slot by
	/// 2, and deselecting it brings them back to 0 and hides the glow.
	/// </summary>
	private void ShowStatusSkillAnimation(Skill[] skills, bool isNew)
	{
		foreach (Skill skill in skills)
		{
			if (baseSkillCounter.ContainsKey(skill.attribute))
			{
				foreach (int[] countIndex in baseSkillCounter[skill.attribute])
				{
					UITexture texture = GetListStatusSkill[countIndex[1]];
					countIndex[0] += isNew ? 1 : -1;
					if (countIndex[0] > 0)
					{
						Transform skillPatical = texture.transform.parent.Find("status_skill/offset");
						foreach (Transform patical in skillPatical)
						{
							patical.GetComponent<ParticleSystem>().startColor = GameResourceDictionary.getInstance().ColorFromSkillAttribute(skill.attribute);
						}
						texture.transform.parent.Find("status_skill").gameObject.SetActive(true);
					}
					else
					{
						texture.transform.parent.Find("status_skill").gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the counters at zero from the base's skills and hides every glow. The second loop
	/// also hides the empty slots up to index 4, for example slots 3 and 4 when the base has three
	/// skills.
	/// </summary>
	private void ResetStatusSkillAnimation()
	{
		Skill[] skills = baseMonster.skills;
		baseSkillCounter.Clear();
		int i = 0;
		foreach (Skill skill in skills)
		{
			if (!baseSkillCounter.ContainsKey(skill.attribute))
			{
				var tmpList = new List<int[]> { new int[] { 0, i } };
				baseSkillCounter.Add(skill.attribute, tmpList);
			}
			else
			{
				baseSkillCounter[skill.attribute].Add(new int[] { 0, i });
			}
			GetListStatusSkill[i].gameObject.transform.parent.FindChild("status_skill").gameObject.SetActive(false);
			i++;
		}

		for (var index = i; index < 5; index++)
		{
			GetListStatusSkill[index].gameObject.transform.parent.FindChild("status_skill").gameObject.SetActive(false);
		}
	}
    #endregion

    #region FUSION COMMON
    /// <summary>
    /// Spawns the fusion effect with the result monster's image on both the starting and ending
    /// figures, plus one cone per result skill tinted by that skill's attribute. The first cone is
    /// reused and the others are cloned from it. It needs resultMonster.skills to have at least one
    /// entry.
    /// </summary>
    private void DisplayFusionAnimation()
	{
        fusionAnimationObject = Instantiate(fusionAnimation) as GameObject;
        Vector3 temScale = fusionAnimationObject.transform.localScale;
		Vector3 temPosition = fusionAnimationObject.transform.localPosition;

        var monsterObj = fusionAnimationObject.transform.Find("FusionV2/end_monster/monster").gameObject;
        var baseMonsterObj = fusionAnimationObject.transform.Find("FusionV2/monster_group_01/fusion_monster_01").gameObject;
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(resultMonster.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"), (url, data) =>
            {
                if (data != null)
                {
                    var monsterTex = data as Texture2D;
                    baseMonsterObj.renderer.material.mainTexture = monsterTex;
                    monsterObj.renderer.material.mainTexture = monsterTex;
                }
            });
        }
        else
        {
            GUIHelper.SetTexture(baseMonsterObj, "Monster", resultMonster.ResourceId, SetTexture.MonsterPlaceHolder);
            GUIHelper.SetTexture(monsterObj, "Monster", resultMonster.ResourceId, SetTexture.MonsterPlaceHolder);
        }

        GameObject origin = fusionAnimationObject.transform.Find("FusionV2/cone 12").gameObject;
        origin.renderer.material.SetColor
            ("_TintColor", GameResourceDictionary.getInstance().ColorFromSkillAttribute(resultMonster.skills[0].attribute));

        int totalSkill = resultMonster.skills.Length;
        if(totalSkill >= 2){
            for (int i=1; i<totalSkill; i++){
                GameObject newCone = NGUITools.AddChild(origin.transform.parent.gameObject, origin);
                newCone.transform.localScale = origin.transform.localScale;
                newCone.transform.localPosition = origin.transform.localPosition;
                Quaternion rotation = origin.transform.localRotation;
                rotation.y = 10;
                newCone.transform.localRotation = rotation;
                newCone.renderer.material.SetColor
                    ("_TintColor", GameResourceDictionary.getInstance().ColorFromSkillAttribute(resultMonster.skills[i].attribute));
            }
        }

		// The prefab's own local position and scale are put back after reparenting under this
		// screen.
		fusionAnimationObject.transform.parent = this.transform;
		fusionAnimationObject.transform.localPosition = temPosition;
		fusionAnimationObject.transform.localScale = temScale;

     }
    #endregion

    #region POST REQUEST.
    /// <summary>
    /// An error whose text is NOT_ENOUGH_SEED only shows the seed message; any other error offers a
    /// Retry that reposts for the current fusionType. The spinner is hidden in both cases.
    /// </summary>
    private void OnPostFusionFailure(object error)
	{
		print("Failed to post fusion: " + error.ToString());
		if(error.ToString() == "NOT_ENOUGH_SEED"){
            ShowMessage(Messages.NOT_ENOUGH_SEED);
        }else{
            MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "Retry", string.Empty, false, () =>
            {
                if (fusionType == FusionType.enhance)
                {
                    PostEnhanceData();
                }
                else if (fusionType == FusionType.inherit)
                {
                    PostInheritData();
                }
                else if (fusionType == FusionType.limitBreak)
                {
                    PostLimitBreakData();
                }
            });
        }
		ViewsManager.Instance.HideLoadingSpiner();
	}

	private void OnPostFusionSuccess(object response)
	{
		print("Success to post fusion : " + response.ToString());
		// While the tutorial place is unfinished, the next step is saved for this uid so that
		// InitData can resume past it if the app restarts before the server step is marked.
		if (!UserData.Instance.IsCompleteTutorial(PLACE_ID))
		{
			PlayerPrefs.SetInt("userId", UserData.Instance.User.uid);
			PlayerPrefs.SetInt("fusion_last_step", currentTutorialStep + 1);
			PlayerPrefs.Save();
		}
        ViewsManager.Instance.ShowLoadingSpiner();
		ViewsManager.Instance.HideLoadingSpiner();

		// The top and main panels stay hidden until a FusionCallback rebuild or a state reload
		// turns them back on.
		transform.FindChild("00_TopPanel").gameObject.SetActive(false);
		transform.FindChild("01_MainPanel").gameObject.SetActive(false);

		resultMonster = response as MonsterStats;

        StartCoroutine(PlaySound());

        DisplayFusionAnimation();
		// The result popup appears after 9.5 s, when the effect is destroyed; it cannot be
		// dismissed by tapping the background. Closing it runs FusionCallback when one is set,
		// otherwise it reloads FusionState on page 0.
		SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
		{
			 Destroy(fusionAnimationObject);

			FusionResultPopup controller = PopupManager.Instance.CreatePopup<FusionResultPopup>(resultPopup);
			controller.resultMonster = resultMonster;
			controller.baseMonster = baseMonster;
			controller.fusionType = fusionType;

			controller.hideOnTapBackground = false;
			controller.CloseCallback = () =>
			{
                ViewsManager.Instance.ShowLoadingSpiner();
				if (FusionCallback != null)
				{
					FusionCallback();
					return;
				}
                FusionState.Instance.selectedPage = 0;
                State.setState(FusionState.Instance, null, true, true);
			};

			controller.Show();

		}, 9.5f);

		// Analytics are logged right away, before the popup, while the selection fields still hold
		// the submitted values.
		AnalyticAddEvent();
	}

    IEnumerator PlayFirstSound()
    {
        yield return new WaitForSeconds(1.5f);
        SoundManager.Instance.Play(clickPumpkinClip);
    }

    /// <summary>
    /// Timeline from the start: music at 30% at 0 s, the click clip at 1.5 s, born at 3 s, and
    /// music back to full at 9 s, just before the popup at 9.5 s.
    /// </summary>
    IEnumerator PlaySound()
    {
        SoundManager.Instance.ChangeVolumeBackgroundMusic(0.3f);

        StartCoroutine(PlayFirstSound());

        yield return new WaitForSeconds(3f);

        SoundManager.Instance.Play("born");
        
        yield return new WaitForSeconds(6f);

        SoundManager.Instance.ChangeVolumeBackgroundMusic(1f);
    }

	/// <summary>
	/// Stores the cost and enables Yes only if something is still selected; a seed_required of 120
	/// shows You will use 120 Seeds... in the coloured markup.
	/// </summary>
	private void SetConfirmMessage(object response)
	{
        ViewsManager.Instance.HideLoadingSpiner();
        resultCost = response as CostRequired;
        if(selectedMonster.Count > 0 || selectedSkill.Count > 0){
            componentConfirm.confirmMessage.text = "You will use [9ac429]" + resultCost.seed_required + " Seeds[-]...";
            GUIHelper.EnableWidgetButton(componentConfirm.buttonConfirmYes.gameObject, true);
		}
	}
	/// <summary>
	/// Retry calls CalculateSeed again, which rebuilds the payload from the current selection.
	/// </summary>
	private void OnPostFusionCostFailure(object error)
	{
		print("OnPostFusionCostFailure: " + error.ToString());
        ViewsManager.Instance.HideLoadingSpiner();
        if (error.ToString() == "NOT_ENOUGH_SEED")
        {
            ShowMessage(Messages.NOT_ENOUGH_SEED);
        }else{
        	MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "Retry", 
			                string.Empty, false, () => {
			                    CalculateSeed();
			                });
        }
	}

	/// <summary>
	/// resultCost is cleared and Yes disabled before sending, so an old cost cannot be confirmed
	/// while the new one is pending. In home mode the payload stays an empty dictionary.
	/// </summary>
	private void CalculateSeed()
	{
        int count = 0;
        resultCost = null;
        ViewsManager.Instance.ShowLoadingSpiner();
        GUIHelper.EnableWidgetButton(componentConfirm.buttonConfirmYes.gameObject, false);
        Dictionary<string, string> postData = new Dictionary<string, string>();
        if (fusionType == FusionType.inherit)
        {
            postData = InheritData();
        }
        else if (fusionType == FusionType.enhance)
        {
            postData = EnhanceData();
        }
        else if (fusionType == FusionType.limitBreak)
        {
            postData = LimitBreakData();
        }

        componentConfirm.confirmMessage.text = string.Empty;
        ServerApi.Instance.ReadObject<ServerApiResponse<CostRequired>, CostRequired>(ApiFusionCost.Api, OnPostFusionCostFailure, SetConfirmMessage, postData);
	}

    /// <summary>
    /// Cost reply model; only seed_required is read in this class.
    /// </summary>
    private class CostRequired : Model {
        public int seed_required;
        public int crystal_required;
    }

    /// <summary>
    /// The No button reopens the current mode through GotoFusionScene, which clears the materials
    /// or skills picked so far.
    /// </summary>
    private void Withdraw(GameObject currentBtn)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		GotoFusionScene(null);
	}

	/// <summary>
	/// In home mode it sets the base; after the tutorial, Inherit follows the base's inheritable
	/// flag and Limit Break is enabled on the first other limit_breakable copy with the same
	/// monster_id. In inherit mode the tapped monster becomes the material.
	/// </summary>
	public void ChoseBaseMonster(MonsterStats monster)
	{
		if (fusionType == FusionType.home)
		{
			baseMonster = monster;
            if (UserData.Instance.IsCompleteTutorial(PLACE_ID))
			{
				EnableButton(btnInherit, baseMonster.inheritable);
			}

            foreach (MonsterStats m in monsterFilteredList)
            {
                // The IsCompleteTutorial check keeps Limit Break disabled here for the whole
                // tutorial.
                if (!m.user_monster_id.Equals(monster.user_monster_id) && m.monster_id.Equals(monster.monster_id) && m.limit_breakable && UserData.Instance.IsCompleteTutorial(PLACE_ID))
                {
                    EnableButton(btnLimitBreak, true);
                    return;
                }
            }

			EnableButton(btnLimitBreak, false);
		}

		if (fusionType == FusionType.inherit)
		{
			materialMonster = monster;
		}
	}

	private void SetBaseMonster()
	{
		if (baseMonster != null)
		{
			componentBaseMonster.DisplayBaseMonster(baseMonster, fusionType);
		}
		else
		{
			ShowMessage(Messages.SELECT_BASE);
			return;
		}
	}

	public void ChoseBaseMonster(MonsterStats monster, GameObject sender)
	{
		ChoseBaseMonster(monster);
	}

	/// <summary>
	/// Outside home mode the tapped monster always becomes materialMonster, but a monster already
	/// selected (same user_monster_id) returns early and skips the level preview and glow update.
	/// </summary>
	public void selectMonster(MonsterStats monster)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		if (fusionType != FusionType.home)
		{
			materialMonster = monster;
			foreach (MonsterStats m in selectedMonster)
			{
				if (m.user_monster_id.Equals(monster.user_monster_id))
				{
					return;
				}
			}
			selectedMonster.Add(monster);
			SetStatusConfirmButton();
		}

		if (fusionType == FusionType.limitBreak)
		{
			SetLimitBreakLevel();
		}

		if (fusionType == FusionType.enhance || fusionType == FusionType.limitBreak)
		{
			ShowStatusSkillAnimation(monster.skills, true);
		}
	}

	/// <summary>
	/// Removes by reference, then updates the start button, the limit-break preview and the skill
	/// glow.
	/// </summary>
	public void deSelectMonster(MonsterStats monster)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		if (fusionType != FusionType.home)
		{
			selectedMonster.Remove(monster);
			SetStatusConfirmButton();
		}

		if (fusionType == FusionType.limitBreak)
		{
			SetLimitBreakLevel();
		}

		if (fusionType == FusionType.enhance || fusionType == FusionType.limitBreak)
		{
			ShowStatusSkillAnimation(monster.skills, false);
		}
	}

	public void resetSelectMonster()
	{
		selectedMonster.Clear();
		ResetStatusSkillAnimation();
	}

    /// <summary>
    /// Called from the confirm view. If materials remain, the cost is requested again; if none
    /// remain, enhance and limit break reopen their mode, and the method returns before the glow
    /// update.
    /// </summary>
    public void removeMonster(MonsterStats monster)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
        selectedMonster.Remove(monster);
		selectMC.buttonAction = 2;
		selectMC.ShowMonsters(selectedMonster);
		if(selectedMonster.Count > 0){
            CalculateSeed();
		}else{
			componentConfirm.confirmMessage.text = string.Empty;
			GUIHelper.EnableWidgetButton(componentConfirm.buttonConfirmYes, true);
			if (fusionType == FusionType.enhance)
			{
				GotoFusionScene(null);
			}
			else if (fusionType == FusionType.limitBreak)
			{
				GotoFusionScene(null);
			}
			return;
		}
        

		if (fusionType == FusionType.limitBreak)
		{
			SetLimitBreakLevel();
		}

		if (fusionType == FusionType.enhance || fusionType == FusionType.limitBreak)
		{
			ShowStatusSkillAnimation(monster.skills, false);
		}
	}

	/// <summary>
	/// The slot index comes from componentBaseMonster.SelectSkill. An index within the current
	/// count inserts there, otherwise the skill is appended: with two skills selected, index 1
	/// inserts between them and index 4 appends.
	/// </summary>
	public void selectSkill(Skill skill, Texture skillTexture)
	{
		if (selectedSkill.Count < 5)
		{
			SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
			skill.skillCheckedStatus = true;
			int index = componentBaseMonster.SelectSkill(skill, skillTexture);
			if (index >= 0)
			{
				if (selectedSkill.Count > 0 && index <= selectedSkill.Count)
				{
					selectedSkill.Insert(index, skill);
				}
				else
				{
					selectedSkill.Add(skill);
				}
			}
			SetStatusConfirmButton();
		}
	}

	public void deSelectSkill(Skill skill)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		skill.skillCheckedStatus = false;
		selectedSkill.Remove(skill);
		SetStatusConfirmButton();
		componentBaseMonster.DeselectSkill(skill);
	}

	/// <summary>
	/// Clears the checked flag on each selected skill before emptying the list, so the skill list
	/// cells show them as unselected.
	/// </summary>
	public void resetSelectSkill()
	{
		foreach (Skill skill in selectedSkill)
		{
			skill.skillCheckedStatus = false;
		}
		selectedSkill.Clear();
		SetStatusConfirmButton();
		componentBaseMonster.ClearBaseMonsterSkill();
	}

	/// <summary>
	/// When the last skill is removed, the base is redrawn in its home look and GotoFusionScene
	/// reopens inherit selection.
	/// </summary>
	public void removeSkill(Skill skill)
	{
		deSelectSkill(skill);
		selectMC.buttonAction = 2;
		selectMC.ShowSkill(selectedSkill);

		if(selectedSkill.Count > 0){
            CalculateSeed();
		}else{
			componentConfirm.confirmMessage.text = string.Empty;
			GUIHelper.EnableWidgetButton(componentConfirm.buttonConfirmYes, false);
            componentBaseMonster.DisplayBaseMonster(baseMonster, FusionType.home);
			GotoFusionScene(null);
            return;
		}
	}

	/// <summary>
	/// In enhance and limit break the tutorial owns the start button until the place is complete;
	/// after that it is enabled with at least one material. In inherit, no skills disables start
	/// and Yes; during the tutorial exactly five are needed, and after it any number above zero.
	/// With one to four skills during the tutorial, nothing changes.
	/// </summary>
	private void SetStatusConfirmButton()
	{
		if (fusionType == FusionType.enhance || fusionType == FusionType.limitBreak)
		{
			int checkCountSelectedValue = 1;
            if (!UserData.Instance.IsCompleteTutorial(PLACE_ID))
            {
                return;
            }
			if (selectedMonster.Count >= checkCountSelectedValue)
			{
				EnableButton(componentBaseMonster.btnStart, true);
			}
			else
			{
				EnableButton(componentBaseMonster.btnStart, false);
			}                    
		}
		else if (fusionType == FusionType.inherit)
		{
			if (selectedSkill.Count.Equals(0))
			{
				EnableButton(componentBaseMonster.btnStart, false);
				EnableButton(componentConfirm.buttonConfirmYes, false);
			}
			else if (!UserData.Instance.IsCompleteTutorial(PLACE_ID) && selectedSkill.Count == 5)
			{
				EnableButton(componentBaseMonster.btnStart, true);
				EnableButton(componentConfirm.buttonConfirmYes, true);
				if (CallbackInheritBegin != null)
				{
					CallbackInheritBegin();
				}
			}
			else if (UserData.Instance.IsCompleteTutorial(PLACE_ID) && selectedSkill.Count > 0)
			{
				EnableButton(componentBaseMonster.btnStart, true);
				EnableButton(componentConfirm.buttonConfirmYes, true);
				if (CallbackInheritBegin != null)
				{
					CallbackInheritBegin();
				}
			}
		}
	}

	private void SetLimitBreakLevel()
	{
        // First() throws if limit_break_master has no entry for the base's rarity.
        LimitBreakModel model = fusionData.limit_break_master.Where(lb => lb.rarity.Equals(baseMonster.rarity)).First();
		componentBaseMonster.DisplayGainLevel(baseMonster, selectedMonster, model);
	}

	private void EnableButton(GameObject button, bool enable)
	{
		GUIHelper.EnableWidgetButton(button, enable);
	}
	#endregion

	#region Popup message controller
	/// <summary>
	/// Each message locks scrolling while its box is open and unlocks it in the callback; the Retry
	/// on FETCH_USER_DATA and SERVER_ERROR only unlocks scrolling and sends nothing.
	/// </summary>
	private void ShowMessage(Messages message)
	{
		switch (message)
		{
			case Messages.FETCH_USER_DATA:
				scroller.EnableScroll = false;

				MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "Retry", null, false, () =>
				{
					scroller.EnableScroll = true;
				});
				break;
			case Messages.NOT_ENOUGH_SEED:
				scroller.EnableScroll = false;

				MessageBox.Show("Error", LocalizationText.GetText("NOT_ENOUGH_SEED"), "OK", null, true, () =>
				{
					scroller.EnableScroll = true;
				});
				break;
			case Messages.NOT_HAVE_MATERIAL:
				scroller.EnableScroll = false;

				MessageBox.Show("Error", LocalizationText.GetText("NOT_HAVE_MATERIAL"), "OK", null, false, () =>
				{
					scroller.EnableScroll = true;
				});
				break;
			case Messages.SELECT_MATERIAL:
				scroller.EnableScroll = false;

				MessageBox.Show("Error", LocalizationText.GetText("SELECT_MATERIAL_MONSTER"), "OK", null, true, () =>
				{
					scroller.EnableScroll = true;
				});
				break;
			case Messages.SELECT_BASE:
				scroller.EnableScroll = false;

				MessageBox.Show("Error", LocalizationText.GetText("SELECT_BASE_MONSTER"), "OK", null, true, () =>
				{
					scroller.EnableScroll = true;
				});
				break;
			case Messages.CAN_NOT_INHERIT:
				{
					scroller.EnableScroll = false;

					MessageBox.Show("Error", LocalizationText.GetText("MONSTER_CANNOT_INHERIT"), "OK", null, true, () =>
					{
						scroller.EnableScroll = true;
					});
					break;
				}
			case Messages.CAN_NOT_LIMIT_BREAK:
				scroller.EnableScroll = false;

				MessageBox.Show("Error", LocalizationText.GetText("CANNOT_LIMIT_BREAK"), "OK", null, true, () =>
				{
					scroller.EnableScroll = true;
				});
				break;
			case Messages.SELECT_5_SKILL:
				scroller.EnableScroll = false;

				MessageBox.Show("Error", LocalizationText.GetText("SELECT_5_SKILLS"), "OK", null, true, () =>
				{
					scroller.EnableScroll = true;
				});
				break;
            case Messages.SERVER_ERROR:
                scroller.EnableScroll = false;

                MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "Retry", null, false, () =>
                {
                    scroller.EnableScroll = true;
                });
                break;

		}
	}

	#endregion

	/// <summary>
	/// Two pages: 0 is the mix page with selectMC, 1 is the monster list with sellMC.
	/// </summary>
	public PageScroller scroller;
	private GameObject finger;
	private GameObject deckTutorial;

	/// <summary>
	/// Last page painted by OnUpdatePageIndicator; the dots are repainted only when a new page
	/// differs from it.
	/// </summary>
	private int pageIndicatorCurrentIndex = 0;
	public GameObject _pageIndicatorGroup;

	public UILabel title;

    /// <summary>
    /// Adds the cost, the base monster before fusion and the result skills to the event. Inherit
    /// depends on the material keys InheritData added, while enhance and limit break add their
    /// material list here. inputParam is cleared after each logged mode.
    /// </summary>
    private void AnalyticAddEvent()
    {
        inputParam.Add("seed", resultCost.seed_required);
        inputParam.Add("base_monster_id", baseMonster.monster_id);
        inputParam.Add("base_monster_level", baseMonster.level);
        inputParam.Add("base_monster_skills", baseMonster.skills.Select(r => new AnalyticBaseMonsterSkillInfo
            {
                skill_id = r.skill_id,
                level = r.skill_level
            }).ToList());


        Dictionary<string, object> outputParam = new Dictionary<string, object>();
        outputParam.Add("base_monster_skills", resultMonster.skills.Select(r => new AnalyticBaseMonsterSkillInfo
            {
                skill_id = r.skill_id,
                level = r.skill_level
            }).ToList());
       
		switch (fusionType)
         {
             case FusionType.enhance:

                 inputParam.Add("material_monsters", selectedMonster.Select(r => 
                                                     new AnalyticMonsterInfo()
                                                     {
                                                         monster_id = r.monster_id,
                                                         level = r.level
                                                     }).AsEnumerable().ToList());
                 
				TrackEvent.Intance.LogEvent("monster_mix_enhance", AnalyticPositionConstant.MONSTER_MIX_ENHANCE, inputParam, outputParam);
                 inputParam.Clear();
                 break;

            case FusionType.inherit:
                
				TrackEvent.Intance.LogEvent("monster_mix_inherit", AnalyticPositionConstant.MONSTER_MIX_INHERIT, inputParam, outputParam);
                 inputParam.Clear();
                 break;
             case FusionType.limitBreak:

                 outputParam.Add("base_monster_max_level", resultMonster.max_level);

                 inputParam.Add("base_monster_max_level", baseMonster.max_level);

                 inputParam.Add("material_monsters", selectedMonster.Select(r =>
                                                     new AnalyticMonsterInfo()
                                                     {
                                                         monster_id = r.monster_id,
                                                         level = r.level
                                                     }).AsEnumerable().ToList());

				 TrackEvent.Intance.LogEvent("monster_mix_limit_break", AnalyticPositionConstant.MONSTER_MIX_LIMIT_BREAK, inputParam, outputParam);
                 inputParam.Clear();

                 break;               
         }
    }
}
