/*
 * Runs the PvP arena main page: it shows the arena name, a registration button, the current phase
 * and a day/hour/minute countdown, and opens the locker room, battle page, leaderboard and reward
 * popup. The phase and countdown come from the server snapshot in PvPState.Instance.pvpData, moved
 * forward to the present by StartPvPStatus and then ticked once a second by UpdateCountDown.
 * mPvPStatus and mTimeCountDown are shared by every handler, which uses them to decide which
 * sub-page may open. Each sub-page controller is fetched once and reused; hiding a sub-page calls
 * ShowPvPMainPage again, which recomputes the phase and restarts the ticker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PvpMainPageController : GUIController
{
	// Variables contains Object in Scene
	public GameObject buttonBack;
	public GameObject buttonHelp;
	public UILabel arenaName;
	public UILabel battleStatus;
	public UILabel countdownDays;
	public UILabel countdownHours;
	public UILabel countdownMins;
	public GameObject buttonLeaderBoad;
	public GameObject buttonLockerRoom;
	public GameObject buttonReward;
	public GameObject buttonRegister;
	public GameObject buttonUnRegister;

	public RewardPopup rewardPopup;

	// We don't want waste time create new object, so create it once and save it.
	private PvPLockerRoomController mLockerRoom;
	private PvPBattlePage mBattlePage;
	private PvPLeaderBoard mLeaderBoad;

	/// <summary>
	/// Current phase as a PvPData.PvPStatus value; mTimeCountDown holds the seconds left in that
	/// phase.
	/// </summary>
	private int mPvPStatus;
	private float mTimeCountDown;
	/// <summary>
	/// Set when the countdown passes from FIGHTING into LOCK, so the next locker-room tap in LOCK
	/// reloads pvpData before opening the battle page.
	/// </summary>
	private bool mNeedRefreshData;
	private bool isAlreadyShowGlobalStory;
	// ---- BEGIN ---- Interface Function ----- //


	// ---- BEGIN ---- Call everytime when Scene starting ----- //
	void Start()
	{
		// Tutorial functionality
		if (!UserData.Instance.IsCompleteTutorial((int)Place.PVP))
		{
			// The help button stays disabled until the PvP tutorial is complete; ShowPvPMainPage
			// rebinds it to OnHelp once the tutorial is done.
			GUIHelper.EnableWidgetButton( buttonHelp, false );
		}

		// Event set help button onClick
		UIEventListener.Get(buttonHelp).onClick =
			(GameObject go) =>
			{
				GUIHelper.ShowHelp(DevelopmentSettings.HELP_FIGHT_CLUB);
			};

		ShowPvPMainPage();
	}

	/// <summary>
	/// When the app resumes, the phase is recomputed from the wall clock so that time spent paused
	/// is not lost from the countdown.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		// Case back from Game
		if (!pause && State.currentState == PvPState.Instance)
		{
			StartPvPStatus();
			ShowPvPStatus();
			ShowCountDown();
		}
	}

	// ---- END ---- Call everytime when Scene starting ----- //
	#region CountDown PvPStatus
	private void _PvPNextStatus()
	{
		// Moves to the next phase of the cycle and adds that phase's length: FIGHTING lasts 10800
		// s (3 h), LOCK 172800 s (48 h) and PREPARE 421200 s (117 h), so one full cycle is 168 h,
		// a week. Any other status value is left unchanged.
		switch (mPvPStatus)
		{
			case (int)PvPData.PvPStatus.PREPARE:
				mPvPStatus = (int)PvPData.PvPStatus.FIGHTING;
				mTimeCountDown += 10800f;
				break;
			case (int)PvPData.PvPStatus.FIGHTING:
				mPvPStatus = (int)PvPData.PvPStatus.LOCK;
				mTimeCountDown += 172800f;
				mNeedRefreshData = true;
				break;
			case (int)PvPData.PvPStatus.LOCK:
				mPvPStatus = (int)PvPData.PvPStatus.PREPARE;
				mTimeCountDown += 421200f;
				break;
		}
	}

	/// <summary>
	/// Brings the server snapshot up to now. For example, with remaining_time 100, a snapshot taken
	/// 200 s ago and status PREPARE, the countdown is -100, so the loop moves to FIGHTING and
	/// leaves 10700 s.
	/// </summary>
	public void StartPvPStatus()
	{
		float diff = (float)(Utility.ConvertToUnixTimestamp(System.DateTime.Now) - (PvPState.Instance.pvpData.time));
		mTimeCountDown = PvPState.Instance.pvpData.remaining_time - diff;
		mPvPStatus = PvPState.Instance.pvpData.status;
		while (mTimeCountDown <= 0)
		{
			_PvPNextStatus();
		}
	}
	#endregion

	#region Handle UI
	public void ShowPvPMainPage()
	{
		// Stops the previous UpdateCountDown before a new one starts, so that only one ticker
		// decrements the countdown.
		StopAllCoroutines();

		// With no data loaded yet, nothing is drawn and no handlers are bound.
		if (PvPState.Instance.pvpData == null) { return; }
		// ---- BEGIN ---- encapsulation ShowPvPMainPage ----- //
		arenaName.text = PvPState.Instance.pvpData.arena.name;

		// Show Resiter or UnResiter button
		buttonUnRegister.SetActive(!PvPState.Instance.pvpData.is_registration_arena);
		buttonRegister.SetActive(PvPState.Instance.pvpData.is_registration_arena);
		
		StartPvPStatus();

		ShowPvPStatus();
		ShowCountDown();

		StartCoroutine(UpdateCountDown());

		CheckPlayPvPTutorial();

		// case play already choose deck, play global story
		if (UserData.Instance.IsCompleteTutorial((int)Place.PVP))
		{
			// Every button except help is bound only after the tutorial is complete, so during the
			// tutorial they do nothing.
			isAlreadyShowGlobalStory = true;
			PlayGlobalStory(PvPState.Instance.pvpData.global_stories);
			UIEventListener.Get(buttonBack).onClick = OnBack;
			UIEventListener.Get(buttonHelp).onClick = OnHelp;
			UIEventListener.Get(buttonLeaderBoad).onClick = OnLeaderBoard;
			UIEventListener.Get(buttonLockerRoom).onClick = OnLockerRoom;
			UIEventListener.Get(buttonReward).onClick = OnReward;
			UIEventListener.Get(buttonRegister).onClick = OnRegister;
			UIEventListener.Get(buttonUnRegister).onClick = OnRegister;
		}
		// ---- END ---- encapsulation ShowPvPMainPage ----- //
	}

	/// <summary>
	/// Clearing the stories means the PlayGlobalStory call in a later ShowPvPMainPage receives
	/// null.
	/// </summary>
	public override void OnFinishMissionStory(GlobalStory story)
	{
		// Not show story in this state again
		PvPState.Instance.pvpData.global_stories = null;
	}

	/// <summary>
	/// While the PvP tutorial is not marked complete, this asks the server for the tutorial place
	/// and plays its first step's story.
	/// </summary>
	private void CheckPlayPvPTutorial()
	{
		// during tutorial, Player Only Interact with Locker room button
		if (!UserData.Instance.IsCompleteTutorial((int)Place.PVP))
		{
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			Dictionary<string,int> data = new Dictionary<string, int>();
			data.Add("place_id", (int)DevelopmentSettings.TutorialStep.PVP_TUTORIAL_PLACE);
			string jsonRequest = JsonFx.Json.JsonWriter.Serialize(data);
			ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>,TutorialModel>(ApiTutorial.Place, jsonRequest, 
				(error)=>{
					ViewsManager.Instance.HideLoadingSpiner();
					// The error dialog's callback sends the request again, so a failure retries
					// until it succeeds or the dialog is left.
					ViewsManager.Instance.ShowApiError(error as ApiError,()=>{
						CheckPlayPvPTutorial();
					});
				}
				,
				(success)=>{
					ViewsManager.Instance.HideLoadingSpiner();
					TutorialModel tutorialModel = success as TutorialModel;
					// The story is shown only when the server also reports the place as not
					// complete.
					if (tutorialModel != null && tutorialModel.place.is_complete == false)
					{
						StoryDialogController controller =  ViewsManager.Instance.GetController<StoryDialogController>(GUIType.POPUP);
						controller.delegateFinishStory = PvPState.Instance.OnPlayGlobalStoryFinished;
						controller.ShowStory(tutorialModel.place.steps[0].global_story, 0.5f, 0.5f, true);
					}
				}, 
				RequestType.POST);
		}
	}
	private void ShowPvPStatus()
	{
		switch (mPvPStatus)
		{
			case (int)PvPData.PvPStatus.PREPARE:
				battleStatus.text = LocalizationText.GetText("PVP_STATUS_TEAM_PAGE");
				break;
			case (int)PvPData.PvPStatus.FIGHTING:
				battleStatus.text = LocalizationText.GetText("PVP_STATUS_PRE_BATTLE");
				break;
			case (int)PvPData.PvPStatus.LOCK:
				// In LOCK the "end soon" text is shown when fewer than three blocks of 10800 s are
				// left, that is under 32400 s (9 h).
				bool isEndSoon = (mTimeCountDown / 10800f) < 3f;
				battleStatus.text = isEndSoon ? LocalizationText.GetText("PVP_STATUS_BATTLE_END_SOON") : LocalizationText.GetText("PVP_STATUS_BATTLE");
				break;
			default:
				// Wating API
				break;
		}
	}

	/// <summary>
	/// Ticks once a second for as long as the coroutine runs. After each phase change it writes the
	/// label that ShowPvPStatus would show for the new phase.
	/// </summary>
	IEnumerator UpdateCountDown()
	{
		while (true)
		{
			yield return new WaitForSeconds(1.0f);

			// The wait can run longer than a second, so this count can fall behind the wall clock;
			// StartPvPStatus corrects it when the page is shown again or the app resumes.
			mTimeCountDown--;

			ShowCountDown();

			// Check PvP status
			if (mTimeCountDown <= 0)
			{
				switch (mPvPStatus)
				{
					case (int)PvPData.PvPStatus.PREPARE:
						battleStatus.text = LocalizationText.GetText("PVP_STATUS_PRE_BATTLE");
						mPvPStatus = (int)PvPData.PvPStatus.FIGHTING;
						mTimeCountDown += 10800f;
						break;
					case (int)PvPData.PvPStatus.FIGHTING:
						battleStatus.text = LocalizationText.GetText("PVP_STATUS_BATTLE");
						mPvPStatus = (int)PvPData.PvPStatus.LOCK;
						mTimeCountDown += 172800f;
						mNeedRefreshData = true;
						break;
					case (int)PvPData.PvPStatus.LOCK:
						battleStatus.text = LocalizationText.GetText("PVP_STATUS_TEAM_PAGE");
						mPvPStatus = (int)PvPData.PvPStatus.PREPARE;
						mTimeCountDown += 421200f;
						break;
				}
			}

			// Checked on every tick, so the label switches to "end soon" once LOCK drops below
			// 32400 s.
			if (mPvPStatus == (int)PvPData.PvPStatus.LOCK)
			{
				bool isEndSoon = (mTimeCountDown / 10800f) < 3f;
				if (isEndSoon)
				{
					battleStatus.text = LocalizationText.GetText("PVP_STATUS_BATTLE_END_SOON");
				}
			}
		}
	}

	/// <summary>
	/// Splits the seconds into whole days, hours and minutes. For example, 90061 s gives 1 day,
	/// 3661 s left gives 1 hour, and 61 s left gives 1 minute.
	/// </summary>
	private void ShowCountDown()
	{
		// ---- Count Day part ----- //
		int dayRemaining = (int)(mTimeCountDown / 86400f);
		int hourRemaining = (int)((mTimeCountDown % (86400f)) / 3600f);
		int minRemaining = (int)(((mTimeCountDown % (86400f)) % 3600f) / 60f);

		// Display Count in UI
		countdownDays.text = string.Empty + dayRemaining;
		countdownHours.text = string.Empty + hourRemaining;
		countdownMins.text = string.Empty + minRemaining;
	}
	
	#endregion

	#region Show deck
	/// <summary>
	/// Swaps this page with the locker room. The controller is fetched once, and its hide callback
	/// returns here with bShow false.
	/// </summary>
	private void ShowMyPvPDeck(bool bShow)
	{
		if (mLockerRoom == null)
		{
			mLockerRoom = ViewsManager.Instance.GetController<PvPLockerRoomController>(GUIType.NGUI);

			mLockerRoom.onHideLockerRoom =
				(index, status) =>
				{
					// A deck change chosen in the locker room is sent only when the locker room
					// reports PREPARE and the chosen index differs from the current deck_id;
					// otherwise the locker room just closes.
					if (status == (int)PvPData.PvPStatus.PREPARE && index != PvPState.Instance.pvpData.deck_id)
					{

						PvPState.Instance.ChangeDeck(index);

						ShowMyPvPDeck(false);
					}
					else
					{
						ShowMyPvPDeck(false);
					}
				};

			// On the first opening the new page starts hidden, so it appears only when the delayed
			// swap below turns it on.
			if (bShow == true)
			{
				mLockerRoom.gameObject.SetActive(false);
			}
		}

		// After 0.2 s, this page and the locker room swap visibility. Hiding goes through
		// ShowPvPMainPage, which recomputes the phase and restarts the countdown.
		SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(
			() =>
			{
				gameObject.SetActive(!bShow);
				mLockerRoom.gameObject.SetActive(bShow);
				if (bShow)
				{
					mLockerRoom.SetShowDeck(PvPState.Instance.pvpData.deck_id);
					mLockerRoom.StartCountDown();
				}
				else
				{
					ShowPvPMainPage();
				}
			}, 0.2f);
	}
	#endregion

	#region Battle Page
	public void ShowBattlePage(bool bShow, bool bImmediate = false)
	{
		StartPvPStatus();
		// The battle page can open only in LOCK; in any other phase the request turns into a
		// return to the main page.
		bShow &= (mPvPStatus == (int)PvPData.PvPStatus.LOCK);

		if (mBattlePage == null)
		{
			mBattlePage = ViewsManager.Instance.GetController<PvPBattlePage>(GUIType.NGUI);

			mBattlePage.onHideBattlePage = () =>
				{
					ShowBattlePage(false, false);
				};

			if (bShow == true)
			{
				mBattlePage.gameObject.SetActive(false);
			}
		}

		System.Action showBattlePage = () =>
		{
			gameObject.SetActive(!bShow);
			mBattlePage.gameObject.SetActive(bShow);

			if (bShow)
			{
				mBattlePage.ShowBattlePage();
			}
			else
			{
				ShowPvPMainPage();
			}		
		};

		// bImmediate skips the 0.2 s delay that the other sub-page swaps use.
		if (bImmediate) {
			showBattlePage ();
		} else {
			SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback (showBattlePage, 0.2f);
		}
	}
	#endregion

	#region Leader Board
	/// <summary>
	/// Same swap pattern as ShowMyPvPDeck; opening loads leaderboard page 1 of the current arena.
	/// </summary>
	public void ShowLeaderBoard(bool bShow)
	{
		if (mLeaderBoad == null)
		{
			mLeaderBoad = ViewsManager.Instance.GetController<PvPLeaderBoard>(GUIType.NGUI);

			mLeaderBoad.onHideLeaderBoard =
				() =>
				{
					ShowLeaderBoard(false);
				};

			if (bShow == true)
			{
				mLeaderBoad.gameObject.SetActive(false);
			}
		}

		SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(
				() =>
				{
					gameObject.SetActive(!bShow);
					mLeaderBoad.gameObject.SetActive(bShow);
					if (bShow)
					{
						mLeaderBoad.LoadPage(PvPState.Instance.pvpData.arena.arena_id, 1);
					}
					else
					{
						ShowPvPMainPage();
					}
				}, 0.2f
			);
	}
	#endregion

	#region -------- Events Callback -------- //
	void OnBack(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);

		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		// The spinner stays up, since ExitPvP is left to leave this state.
		PvPState.Instance.ExitPvP();
	}
	
	void OnHelp(GameObject go)
	{
		GUIHelper.ShowHelp(DevelopmentSettings.HELP_FIGHT_CLUB);
	}

	void OnLockerRoom(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);

		// Which phases allow the locker room: PREPARE needs registration, FIGHTING also needs
		// is_first_time to be false, and LOCK opens the battle page instead.
		switch (mPvPStatus)
		{
			case (int)PvPData.PvPStatus.PREPARE:

				if (PvPState.Instance.pvpData.is_registration_arena)
				{
					ViewsManager.Instance.ShowLoadingSpiner(true, true);
					SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() =>
						{
							ViewsManager.Instance.HideLoadingSpiner();
							ShowMyPvPDeck(true);
						});	
				}
				else
				{
					MessageBox.Show("Oops!", LocalizationText.GetText("PVP_NOT_REGISTERED"), LocalizationText.GetText("COMMON_OK"));
				}

				break;
			case (int)PvPData.PvPStatus.FIGHTING:
				if (PvPState.Instance.pvpData.is_registration_arena && !PvPState.Instance.pvpData.is_first_time)
				{
					ViewsManager.Instance.ShowLoadingSpiner(true, true);
					SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() =>
					{
						ViewsManager.Instance.HideLoadingSpiner();
						ShowMyPvPDeck(true);
					});
				}
				else
				{
					MessageBox.Show("Oops!", LocalizationText.GetText("PVP_NOT_REGISTERED"), LocalizationText.GetText("COMMON_OK"));
				}

				break;
			case (int)PvPData.PvPStatus.LOCK:

				System.Action showBattlePageCallback =
					()=>{
						// The battle page also needs a non-empty deck; an unregistered player, or
						// a registered one with no deck, gets the not-registered message.
						if( !PvPState.Instance.pvpData.is_registration_arena || (PvPState.Instance.pvpData.is_registration_arena && PvPState.Instance.pvpData.deck.Length == 0) )
						{
							MessageBox.Show("Oops!", LocalizationText.GetText("PVP_NOT_REGISTERED"), LocalizationText.GetText("COMMON_OK"));
						}
						else
						{
							ShowBattlePage(true);
						}
					};

				// Data is reloaded only after a FIGHTING-to-LOCK change seen by the ticker. On
				// failure the flag stays set, so the next tap tries again; production builds hide
				// the error code.
				if (mNeedRefreshData)
				{
					PvPState.Instance.LoadPvPData(
						()=>{
							mNeedRefreshData = false;
							showBattlePageCallback();
						}, (response) =>{

							ApiError error = response as ApiError;

							if(error != null)
							{
								if(DevelopmentSettings.mode == DevelopmentSettings.Mode.PRODUCTION)
								{
									MessageBox.Show("Oops!", error.message, "OK");
								}
								else
								{
									MessageBox.Show("Oops!", "Error Code: " + error.code + "\n" + error.message, "OK");
								}
							}					
						});
				}
				else
				{
					showBattlePageCallback();
				}

				break;
		}
	}

	void OnLeaderBoard(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);

		// The leaderboard is closed during FIGHTING and during the first hour of LOCK: a countdown
		// above 169200 s means less than 3600 s of the 172800 s LOCK has passed.
		if (mPvPStatus == (int)PvPData.PvPStatus.FIGHTING ||
			(mPvPStatus == (int)PvPData.PvPStatus.LOCK && mTimeCountDown > 169200f)){
			MessageBox.Show("Oops!", LocalizationText.GetText("PVP_AVAILABLE_SOON"), LocalizationText.GetText("COMMON_OK"));
		}else{
			ShowLeaderBoard(true);
		}
	}

	void OnReward(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);

		// The popup is created on the first tap and reused on later taps.
		if (!popup){
			popup = PopupManager.Instance.CreatePopup(rewardPopup);
		}
		popup.hideOnTapBackground = false;
		popup.Show();

		TrackEvent.Intance.LogEvent("fright_club_reward",AnalyticPositionConstant.FRIGHT_CLUB_REWARD, new Dictionary<string, object>{
				{"arena_id", PvPState.Instance.arena_id}
		});
	}

	private RewardPopup popup;

	/// <summary>
	/// Bound to both the register and unregister buttons. Registration is offered only to an
	/// unregistered player in PREPARE.
	/// </summary>
	void OnRegister(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);

		if (PvPState.Instance.pvpData.is_registration_arena){
			MessageBox.Show("Oops!", LocalizationText.GetText("PVP_REGISTERED_ARENA"), LocalizationText.GetText("COMMON_OK"));
			return;
		}else if (mPvPStatus != (int)PvPData.PvPStatus.PREPARE){
			MessageBox.Show("Oops!", LocalizationText.GetText("PVP_REGISTRATION_OVER"), LocalizationText.GetText("COMMON_OK"));
		}else{
			// The callback passed after null sends the registration; both of its completion
			// callbacks only hide the spinner.
			MessageBox.Show("Hi!", LocalizationText.GetText("PVP_ASK_REGISTER"),
				"NO", "YES", false,
				null, () =>{

					ViewsManager.Instance.ShowLoadingSpiner(true, true);
					PvPState.Instance.RegisterArena(
						()=>{
							ViewsManager.Instance.HideLoadingSpiner();
						} , 
						()=>{
							ViewsManager.Instance.HideLoadingSpiner();
						}
					);
				});
		}
	}
	#endregion
	// ---- END ---- Interface Function ----- //
}
