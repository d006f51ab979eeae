/*
 * Shows the player's decks and a countdown for the current PvP phase. The phase and seconds left
 * start from the server snapshot in PvPState and then advance on the client: a one-second
 * coroutine counts down and moves the phase through prepare, fighting and lock. The deck can be
 * chosen only while preparing and is drawn in ellipse or grid mode. Both views ask
 * _MonsterModelByIndex for their monsters. Holding a monster opens the shared SkillPopup, and
 * onHideLockerRoom reports the deck index and phase on back or when fighting ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/*	PvP locker room to show Deck state 
 * */

public class PvPLockerRoomController:GUIController
{
	public GameObject comboBox;
	public UIPopupList popupDecks;
	public UIButton buttonDeckMode;
	public UIButton buttonBack;
	public UIButton buttonHelp;
	public GameObject spriteStartSoon;
	public GameObject spriteEndSoon;
	public GameObject spriteRedLabel;

	public UILabel arenaName;
	public UILabel countdownDays;
	public UILabel countdownHours;
	public UILabel countdownMins;

	public MyDeckEllipseMode deckEllipseMode;
	public MyDeckGridMode deckGridMode;

	/// <summary>
	/// Index into the user's decks; reported through onHideLockerRoom and read while preparing.
	/// </summary>
	private int mCurrentDeck;

	private bool mIsEllipseMode = true;

	/// <summary>
	/// Client-side copy of the phase, advanced locally after the server snapshot is read.
	/// </summary>
	private int mPvPStatus;
	/// <summary>
	/// Seconds left in the current phase.
	/// </summary>
	private float mTimeCountDown;

	/// <summary>
	/// Set while the monster detail popup is open and cleared when it hides, so a phase change can
	/// swipe it away first.
	/// </summary>
	private SkillPopup mSkillPopup;

	public Action<int,int> onHideLockerRoom;

	/// <summary>
	/// On regaining focus, rebuilds the countdown from the wall clock and the server snapshot
	/// instead of relying on the per-second ticks alone.
	/// </summary>
	void OnApplicationFocus (bool focus)
	{
		if (focus) {
			StartPvPStatus ();
			ShowNewStatus ();
			ShowCountDown ();
		}
	}
	/// <summary>
	/// Subtracts the seconds since the snapshot's timestamp from its remaining time. Example:
	/// remaining 600 and snapshot taken 200 s ago gives 400 seconds left.
	/// </summary>
	public void StartPvPStatus ()
	{
		float timeSinceLastUpdate = (float)(Utility.ConvertToUnixTimestamp (System.DateTime.Now) - PvPState.Instance.pvpData.time);
		mTimeCountDown = (int)(PvPState.Instance.pvpData.remaining_time - timeSinceLastUpdate);
		mPvPStatus = PvPState.Instance.pvpData.status;

		// A snapshot older than the phase rolls forward one phase at a time. Prepare, fighting and
		// lock add 10800, 172800 and 421200 seconds, a 604800-second (seven-day) cycle.
		while (mTimeCountDown <= 0) {
			_PvPNextStatus ();
		}
	}

	float coolDownTime =0;
	public void StartCountDown ()
	{
		// Stops any earlier countdown coroutine so that only one decrements the timer each second.
		this.StopAllCoroutines ();
		arenaName.text = PvPState.Instance.pvpData.arena.name;

		StartPvPStatus ();
		ShowNewStatus ();
		ShowCountDown ();
		StartCoroutine (UpdateCountDown ());
	}

	void ShowNewStatus ()
	{
		// 3600 × 3 × 3 = 32400, so the end-soon sprite shows during lock only with less than nine
		// hours left.
		spriteEndSoon.SetActive (mPvPStatus == (int)PvPData.PvPStatus.LOCK && mTimeCountDown / (3600f * 3f) < 3f);
		spriteStartSoon.SetActive (mPvPStatus == (int)PvPData.PvPStatus.FIGHTING);
		spriteRedLabel.SetActive (mPvPStatus == (int)PvPData.PvPStatus.FIGHTING || (mPvPStatus == (int)PvPData.PvPStatus.LOCK && mTimeCountDown / (3600f * 3f) < 3f));
		comboBox.SetActive (mPvPStatus == (int)PvPData.PvPStatus.PREPARE);		
	}

	public void SetShowDeck (int deckIndex)
	{
		mCurrentDeck = deckIndex;
		// Indices 0 through 6 are kept; any other value falls back to the user's current deck.
		if (mCurrentDeck < 0 || mCurrentDeck > 6) {
			mCurrentDeck = UserData.Instance.User.getCurrentDeckIndex ();
		}

		Deck deckData = UserData.Instance.User.decks [mCurrentDeck];
		popupDecks.items.Clear ();
		foreach (Deck deck in UserData.Instance.User.decks) {
			popupDecks.items.Add (deck.name);
		}
		popupDecks.selection = deckData.name;
	}

	void ShowDeck (bool isEllipseMode)
	{
		int selectedIndex = -1;
		// While preparing, the leader comes from the chosen user deck; otherwise it comes from the
		// locked PvP deck.
		if (mPvPStatus == (int)PvPData.PvPStatus.PREPARE) {
			Deck deckData = UserData.Instance.User.decks [mCurrentDeck];
			selectedIndex = deckData.leaderIndex;
			comboBox.SetActive (true);
		} else {
			selectedIndex = PvPState.Instance.pvpData.leaderIndex;
			comboBox.SetActive (false);
		}

		mIsEllipseMode = isEllipseMode;

		buttonDeckMode.GetComponent<UISprite> ().spriteName = mIsEllipseMode ? "icon_mode_list" : "icon_mode_disk";

		deckEllipseMode.gameObject.SetActive (mIsEllipseMode);
		deckGridMode.gameObject.SetActive (!mIsEllipseMode);
		if (mIsEllipseMode) {
			deckEllipseMode.reloadEllipse (selectedIndex);
		} else {
			deckGridMode.reloadGrid ();
		}
	}

	/// <summary>
	/// Advances one phase and adds that phase's length. Leaving fighting also closes an open detail
	/// popup and fires onHideLockerRoom, so the room hides when the lock begins.
	/// </summary>
	void _PvPNextStatus ()
	{
		switch (mPvPStatus) {
		case (int)PvPData.PvPStatus.PREPARE:
			mPvPStatus = (int)PvPData.PvPStatus.FIGHTING;
			mTimeCountDown += 3 * 60 * 60;
			break;
		case (int)PvPData.PvPStatus.FIGHTING:
			mPvPStatus = (int)PvPData.PvPStatus.LOCK;
			mTimeCountDown += 2 * 24 * 60 * 60;
			if (onHideLockerRoom != null) {
				if (mSkillPopup != null && mSkillPopup.gameObject.activeSelf) {
					mSkillPopup.OnSwipeUp ();
				}
				onHideLockerRoom (mCurrentDeck, mPvPStatus);
			}
			break;
		case (int)PvPData.PvPStatus.LOCK:
			mPvPStatus = (int)PvPData.PvPStatus.PREPARE;
			mTimeCountDown += 4 * 24 * 60 * 60 + 21 * 60 * 60;
			break;
		}
	}

	/// <summary>
	/// Repeats the phase transitions of _PvPNextStatus inline, then refreshes the phase sprites
	/// once the timer crosses zero.
	/// </summary>
	IEnumerator UpdateCountDown ()
	{
		while (true) {
			yield return new WaitForSeconds (1);
			mTimeCountDown -= 1;
			ShowCountDown ();
			if (mTimeCountDown <= 0) {
				switch (mPvPStatus) {
				case (int)PvPData.PvPStatus.PREPARE:
					mPvPStatus = (int)PvPData.PvPStatus.FIGHTING;
					mTimeCountDown += 3 * 60 * 60;
					break;
				case (int)PvPData.PvPStatus.FIGHTING:
					mPvPStatus = (int)PvPData.PvPStatus.LOCK;
					mTimeCountDown += 2 * 24 * 60 * 60;
					if (onHideLockerRoom != null) {
						if (mSkillPopup != null && mSkillPopup.gameObject.activeSelf) {
							mSkillPopup.OnSwipeUp ();
						}
						onHideLockerRoom (mCurrentDeck, mPvPStatus);
					}
					break;
				case (int)PvPData.PvPStatus.LOCK:
					mPvPStatus = (int)PvPData.PvPStatus.PREPARE;
					mTimeCountDown += 4 * 24 * 60 * 60 + 21 * 60 * 60;
					break;
				}
				ShowNewStatus ();
			}
		}
	}

	void ShowCountDown ()
	{
		// Example: 100000 seconds gives 1 day, 13600 s left gives 3 hours, 2800 s left gives 46
		// minutes.
		int day = (int)(mTimeCountDown / (24 * 60 * 60));
		int hours = (int)(mTimeCountDown % (24 * 60 * 60) / (60 * 60));
		int mins = (int)(mTimeCountDown % (24 * 60 * 60) % (60 * 60) / 60);
		countdownDays.text = "" + day;
		countdownHours.text = "" + hours;
		countdownMins.text = "" + mins;
	}

	/// <summary>
	/// Both deck views share one monster lookup and one hold handler, so a mode switch keeps the
	/// same data and behavior.
	/// </summary>
	void Awake ()
	{
		UIEventListener.Get (buttonBack.gameObject).onClick += OnBack;
		UIEventListener.Get (buttonDeckMode.gameObject).onClick += OnChangeDeckMode;
		UIEventListener.Get (buttonHelp.gameObject).onClick += OnHelp;
		popupDecks.onSelectionChange = OnSelectDeckChange;

		deckEllipseMode.monsterModelByIndex += _MonsterModelByIndex;
		deckGridMode.monsterModelByIndex += _MonsterModelByIndex;

		deckEllipseMode.didHoldMonsterAtIndex = OnHoldMonsterAtIndex;
		deckGridMode.didHoldMonsterAtIndex = OnHoldMonsterAtIndex;
	}

	void OnBack (GameObject go)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false);
		if (onHideLockerRoom != null) {
			onHideLockerRoom (mCurrentDeck, mPvPStatus);
		}
	}

	void OnHelp (GameObject go)
	{
		GUIHelper.ShowHelp (DevelopmentSettings.HELP_FIGHT_CLUB);
	}

	void OnChangeDeckMode (GameObject go)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false);
		mIsEllipseMode = !mIsEllipseMode;
		ShowDeck (mIsEllipseMode);
	}

	void OnSetDeck (GameObject go)
	{

	}

	void OnSelectDeckChange (string item)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false);
		mCurrentDeck = UserData.Instance.User.FindDeckIndex (item);
		ShowDeck (mIsEllipseMode);
	}

	void OnHoldMonsterAtIndex (int index)
	{
		bool isLeader;
		MonsterStats monsterModel = _MonsterModelByIndex (index, out isLeader);
		if (monsterModel != null) {
			UnityEngine.Input.ResetInputAxes ();
			ShowMonsterDetailPopup (monsterModel);
		}
		SkillPopup skillPopup = ViewsManager.Instance.GetController<SkillPopup> ();
		if (!skillPopup.gameObject.activeSelf) {
			skillPopup.LockTouch (true);
		}
		skillPopup.SetMonsterTexture (deckEllipseMode.GetMonsterTextureAtIndex (index));

		if (mIsEllipseMode) {
			skillPopup.SetSkillTexture (deckEllipseMode.uiTexSkills);
		} else {
			skillPopup.SetSkillTexture (deckGridMode.Rows [index].uiTexSkills);
		}
	}

	/// <summary>
	/// Reads the user's deck while the server status is prepare or the PvP deck is empty, and the
	/// locked PvP deck otherwise. An index out of range or a missing deck gives null with isLeader
	/// false.
	/// </summary>
	public MonsterStats _MonsterModelByIndex (int index, out bool isLeader)
	{
		MonsterStats monsterModel = null;
		// Tests the server status, not mPvPStatus, so a locally advanced phase does not change
		// which deck is read.
		if (PvPState.Instance.pvpData.status == (int)PvPData.PvPStatus.PREPARE || PvPState.Instance.pvpData.deck.Length == 0) {
			Deck deckShow = UserData.Instance.User.decks [mCurrentDeck];
			if (deckShow == null) {
				isLeader = false;
				return null;
			}
			if (index < 0 || index >= deckShow.monsters.Count) {
				isLeader = false;
				return null;
			}

			monsterModel = UserData.Instance.User.getMonsterByID (deckShow.monsters [index]);
			isLeader = monsterModel != null ? monsterModel.user_monster_id == deckShow.leader : false;
			return monsterModel;
		} else {
			if (index < 0 || index >= PvPState.Instance.pvpData.deck.Length) {
				isLeader = false;
				return null;
			}
			monsterModel = PvPState.Instance.pvpData.deck [index];
			isLeader = monsterModel != null ? monsterModel.is_leader != 0 : false;
			return monsterModel;
		}
	}

	void ShowMonsterDetailPopup (MonsterStats monsterModel)
	{
		mSkillPopup = ViewsManager.Instance.GetController<SkillPopup> ();
		mSkillPopup.LoadTexture (monsterModel);

		// A popup that is already visible only gets its texture reloaded; the hide and ready
		// handlers are attached just once.
		if (mSkillPopup.gameObject.activeSelf) {
			return;
		}
		mSkillPopup.LockTouch (true);
		Popup popup = mSkillPopup.gameObject.GetComponent<Popup> ();

		// Paired with OnHideDetailPopup, which detaches these handlers and releases mSkillPopup.
		popup.OnHide += OnHideDetailPopup;
		popup.readyCallback = OnShowedPopup;

		mSkillPopup.gameObject.SetActive (true);
		ViewsManager.Instance.ShowOverlayBackground (true, false);
		mSkillPopup.ShowPopup (monsterModel);
	}

	/// <summary>
	/// Unlocks touch once the open animation reports ready.
	/// </summary>
	void OnShowedPopup ()
	{
		SkillPopup skillPopup = ViewsManager.Instance.GetController<SkillPopup> ();
		skillPopup.LockTouch (false);
	}

	void OnHideDetailPopup (Popup p)
	{
		p.OnHide -= OnHideDetailPopup;
		p.readyCallback = null;
		ViewsManager.Instance.HideOverlayBackground (false);
		mSkillPopup = null;
	}

	/// <summary>
	/// About once per second, applies auto-recovery and redraws the ellipse view if any monster
	/// changed.
	/// </summary>
	void Update ()
	{
		coolDownTime -= Time.fixedDeltaTime;
		if (coolDownTime < 0) {
			coolDownTime = 1;
			if(UserData.Instance.User.UpdateAutoRecover()>0 && mIsEllipseMode){
				deckEllipseMode.RefreshMonsterInfo();
			}
		}
	}
}
