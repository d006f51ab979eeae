/*
 * Runs the PvP battle screen. It lists opponents in a UITableView2 and shows the player's team,
 * win and loss counts, VP and rank, with a once-per-second countdown for the current PvP phase and
 * the combo bonus. All shown data is read from PvPState.Instance.pvpData, and ShowBattlePage
 * redraws everything from it. The page never closes itself: it calls onHideBattlePage when Back is
 * pressed, a refresh fails or the phase countdown runs out.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PvPBattlePage : GUIController {
	private const string CELL_TYPE_BOTTOM_PADDING = "BottomCellPadding";
	private const float CELL_HEIGHT = 150f;
	private const float CELL_BOTTOM_PADDING = 40;

	public List<UITexture> myTeam;	
	public UILabel myVP;
	public UILabel myRank;
	public UILabel comboTime;
	public GameObject comboRate;
	public UILabel vpRate;
	public UILabel countdownDay;
	public UILabel countdownHour;
	public UILabel countdownMin;
	public UILabel numLose;
	public UILabel numWin;

	public GameObject buttonBack;
	public GameObject buttonRefresh;
	public GameObject btnHelp;
	
	public UITableView2 tableOpponents;
	public GameObject prefabOpponentCell;
	public GameObject prefabOpponentCellBottomPadding;

	public GameObject tableTopOrigin;
	public GameObject tableRoot;

	public Action onHideBattlePage;

	/// <summary>
	/// Current phase as an int PvPData.PvPStatus value, kept locally so phases can advance without
	/// a server call; both counters below are whole seconds.
	/// </summary>
	private int mPvPStatus;
	private int mTimeCountDown;
	private int mTimeCombo;	
	
	private bool mIsCanCalculateTableSize = false;
	private bool mCalculatedTableSize = false;
	private PvPOpponentPopup mOpponentPopup;
	
	private bool lockedSelectCell = false; 
	
	void Awake()
	{
		tableOpponents.tableViewNumberOfCells = TableViewNumberOfCells;
		tableOpponents.tableViewCellAtIndex = TableViewCellAtIndex;
		tableOpponents.tableViewUpdateCellAtIndex = TableViewUpdateCellAtIndex;
		tableOpponents.tableViewGetCellHeightAtIndex = TableViewGetCellHeightAtIndex;
		tableOpponents.tableViewSelectCellAtIndex = TableViewSelectCellAtIndex;
		tableOpponents.tableViewDidScroll = TableViewDidScroll;

		UIEventListener.Get(buttonBack).onClick += OnBack;
		UIEventListener.Get(buttonRefresh).onClick += OnRefresh;

		// The help button is shown disabled until the PvP tutorial is done, but its click handler
		// is still attached.
		if(!UserData.Instance.IsCompleteTutorial((int)Place.PVP))
		{
			GUIHelper.EnableWidgetButton(btnHelp, false, false);
		}
		UIEventListener.Get(btnHelp).onClick = (GameObject go) => {
			GUIHelper.ShowHelp(DevelopmentSettings.HELP_FIGHT_CLUB, null);
		};
	}

	void Start()
	{
		mIsCanCalculateTableSize = true;
	}

	/// <summary>
	/// The per-second coroutine does not tick while the app is paused, so on resume the counters
	/// are rebuilt from the server timestamps.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			StartPvPStatus();
			StartPvPComboTimer();
			ShowCountDown();
		}
	}

	void Update()
	{
	}
	
	void OnBack(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1f);
		if(onHideBattlePage != null)
		{
			onHideBattlePage();
		}
	}

	void OnRefresh(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1f);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		// On success the whole page is redrawn from the updated state; on an ApiError, pressing OK
		// closes the page. Release builds hide the error code.
		PvPState.Instance.RefreshOpponents(() => {
			ViewsManager.Instance.HideLoadingSpiner(false);
			ShowBattlePage();
		}, (object response) => {
			ViewsManager.Instance.HideLoadingSpiner(false);
			ApiError error = response as ApiError;
			if(error != null)
			{
				string message = DevelopmentSettings.mode == DevelopmentSettings.Mode.Release
					? error.message
					: "Error Code: " + error.code.ToString() + "\n" + error.message;
				MessageBox.Show("Oops!", message, "OK", null, false, () => {
					if(onHideBattlePage != null)
					{
						onHideBattlePage();
					}
				}, null, null, null, false);
			}
		});
	}
	
	/// <summary>
	/// Uses the vertical distance between the top marker and the table, both in tableRoot's local
	/// space, as the clip height. Example: the table at y = -400 and the marker at y = 200 give a
	/// clip 600 high, with its centre y set to 300.
	/// </summary>
	private void CalculateTableSize()
	{
		Vector4 clipRange = tableOpponents.panel.clipRange;
		Vector3 topPosition = tableTopOrigin.transform.position;
		topPosition = tableRoot.transform.InverseTransformPoint(topPosition);
		Vector3 tablePosition = tableOpponents.transform.position;
		tablePosition = tableRoot.transform.InverseTransformPoint(tablePosition);
		float height = Mathf.Abs(tablePosition.y - topPosition.y);
		clipRange.w = height;
		clipRange.y = height / 2f;
		tableOpponents.panel.clipRange = clipRange;
	}
	
	public void ShowBattlePage()
	{
		// Before Start has run, this waits one frame, measures, then calls itself again; that
		// second call skips this block.
		if(!mCalculatedTableSize)
		{
			if(!mIsCanCalculateTableSize)
			{
				SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() => {
					CalculateTableSize();
					mCalculatedTableSize = true;
					tableOpponents.Refresh();
					ShowBattlePage();
				});
				return;
			}
			CalculateTableSize();
			mCalculatedTableSize = true;
			tableOpponents.Refresh();
		}

		tableOpponents.Reload();
		// Without this, each refresh would add another countdown coroutine and the counters would
		// drop by more than one per second.
		StopAllCoroutines();

		numWin.text = string.Format("Win [fee29f]{0}[-]", PvPState.Instance.pvpData.win_num);
		numLose.text = string.Format("Lose [fee29f]{0}[-]", PvPState.Instance.pvpData.lose_num);

		StartPvPStatus();
		StartPvPComboTimer();
		ShowCountDown();
		StartCoroutine(UpdateCountDown());

		myVP.text = "" + PvPState.Instance.pvpData.vp;
		myRank.text = "" + PvPState.Instance.pvpData.rank;

		UpdateMyTeamMonsters();
	}

	public void UpdateMyTeamMonsters()
	{
		// Slots past the deck's length or holding null get the placeholder. Dead monsters get the
		// greyscale shader on the local path; otherwise IsDead is passed to GUIHelper.SetTexture.
		for(int i = 0; i < 6; ++i)
		{
			UITexture icon = myTeam[i];
			MonsterStats monster = i < PvPState.Instance.pvpData.deck.Length ? PvPState.Instance.pvpData.deck[i] : null;
			if(monster == null)
			{
				icon.mainTexture = SetTexture.HeadShotPlaceHolder;
				continue;
			}

			if (DevelopmentSettings.USE_LOCAL_RESOURCE)
			{
				// icon and monster are declared inside the loop, so each late callback still
				// writes to its own slot.
				ResourceManager.Load<Texture2D>(
					monster.Icon,
					DevelopmentSettings.GetDefaultResourcePath("icon"),
					(string url, object data)=>{
						if(data != null)
						{
							Texture2D texture = data as Texture2D;
							if(monster.IsDead)
							{
								icon.shader = GUIHelper.GetGreyScaleShader();
							}
							else
							{
								icon.shader = GUIHelper.GetTransparentColorShader();
							}
							icon.mainTexture = texture;
						}
				});
			}
			else
			{
				GUIHelper.SetTexture(icon.gameObject, "Monster_HeadShot", monster.ResourceId,
				                     SetTexture.HeadShotPlaceHolder, monster.IsDead);
			}
		}
	}

	/// <summary>
	/// Cycles PREPARE, FIGHTING, LOCK and adds the new phase's seconds: 10800 (3 hours), 172800 (2
	/// days) and 421200, together 604800, seven days. Entering PREPARE closes the page.
	/// </summary>
	void _PvPNextStatus()
	{
		switch(mPvPStatus)
		{
		case (int)PvPData.PvPStatus.PREPARE:
			mPvPStatus = (int)PvPData.PvPStatus.FIGHTING;
			mTimeCountDown += 10800;
			break;
		case (int)PvPData.PvPStatus.FIGHTING:
			mPvPStatus = (int)PvPData.PvPStatus.LOCK;
			mTimeCountDown += 172800;
			break;
		case (int)PvPData.PvPStatus.LOCK:
			mPvPStatus = (int)PvPData.PvPStatus.PREPARE;
			mTimeCountDown += 421200;
			if(onHideBattlePage != null)
			{
				if(mOpponentPopup != null && mOpponentPopup.gameObject.activeSelf)
				{
					mOpponentPopup.HidePopup();
				}
				onHideBattlePage();
			}
			break;
		}
	}

	public void StartPvPComboTimer()
	{
		// Example: 600 seconds remaining, stamped 150 seconds ago, leaves 450, shown as 07:30.
		float elapsed = (float)(Utility.ConvertToUnixTimestamp(DateTime.Now) - PvPState.Instance.pvpData.time_combo);
		mTimeCombo = (int)(PvPState.Instance.pvpData.remaining_combo_time - elapsed);
		if(mTimeCombo < 0)
		{
			mTimeCombo = 0;
		}

		if(mTimeCombo > 0)
		{
			int comboCount = PvPState.Instance.pvpData.combo_count;
			comboRate.SetActive(comboCount > 0);
			// Each combo adds 0.1, capped at 2: three combos show x1.3, ten or more x2.0.
			float rate = 1f + comboCount * 0.1f;
			rate = Mathf.Min(rate, 2f);
			vpRate.text = string.Format("x{0:0.0}", rate);
		}
		else
		{
			comboRate.SetActive(false);
		}
	}

	public void StartPvPStatus()
	{
		float elapsed = (float)(Utility.ConvertToUnixTimestamp(DateTime.Now) - PvPState.Instance.pvpData.time);
		mTimeCountDown = (int)(PvPState.Instance.pvpData.remaining_time - elapsed);
		mPvPStatus = PvPState.Instance.pvpData.status;
		// Rolls forward through phases that ended meanwhile. Example: FIGHTING with -1000 seconds
		// left becomes LOCK with 171800.
		while(mTimeCountDown <= 0)
		{
			_PvPNextStatus();
		}
	}
	
	/// <summary>
	/// Runs until StopAllCoroutines; once the phase countdown is at or below zero it closes the
	/// page, hiding any open opponent popup first.
	/// </summary>
	private IEnumerator UpdateCountDown()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			mTimeCountDown--;
			if(mTimeCombo > 0)
			{
				mTimeCombo--;
			}
			comboRate.SetActive(mTimeCombo > 0);
			ShowCountDown();

			if(mTimeCountDown <= 0 && onHideBattlePage != null)
			{
				if(mOpponentPopup != null && mOpponentPopup.gameObject.activeSelf)
				{
					mOpponentPopup.HidePopup();
				}
				onHideBattlePage();
			}
		}
	}

	private void ShowCountDown()
	{
		// Seconds are dropped from the display. Example: 97500 seconds shows 1 day, 3 hours, 5
		// minutes.
		int days = mTimeCountDown / 86400;
		int hours = mTimeCountDown % 86400 / 3600;
		int minutes = mTimeCountDown % 86400 % 3600 / 60;
		countdownDay.text = "" + days;
		countdownHour.text = "" + hours;
		countdownMin.text = "" + minutes;

		int comboMinutes = mTimeCombo / 60;
		int comboSeconds = mTimeCombo % 60;
		comboTime.text = string.Format("Combo Timer [ffffff]{0:00}:{1:00}", comboMinutes, comboSeconds);
	}
	
	private bool IsShowScroll()
	{
		// Example: 5 opponents need 750 against a 600-high clip, so the list scrolls.
		return TableHeight() < TableContentHeight();
	}

	private float TableContentHeight()
	{
		return PvPState.Instance.pvpData.opponents.Length * CELL_HEIGHT;
	}

	private float TableHeight()
	{
		return tableOpponents.panel.clipRange.w;
	}
	
	#region UITableView Delegate
	public int TableViewNumberOfCells(UITableView2 tableView)
	{
		// No cells until the clip height is known; after that, one per opponent plus a trailing
		// padding cell.
		if(!mCalculatedTableSize)
		{
			return 0;
		}
		return PvPState.Instance.pvpData.opponents.Length + 1;
	}

	public GameObject TableViewCellAtIndex(UITableView2 tableView, int index)
	{
		GameObject cell = null;
		bool isBottomPadding = index == PvPState.Instance.pvpData.opponents.Length;
		if(isBottomPadding)
		{
			// Padding cells are dequeued and tagged under their own type, so they are never reused
			// as opponent cells.
			cell = tableView.dequeReusableTableViewCell(CELL_TYPE_BOTTOM_PADDING);
			if(cell == null)
			{
				cell = Instantiate(prefabOpponentCellBottomPadding) as GameObject;
				cell.AddComponent<UITableViewCell2>().cellType = CELL_TYPE_BOTTOM_PADDING;
			}
		}
		else
		{
			cell = tableView.dequeReusableTableViewCell("Default");
			if(cell == null)
			{
				cell = Instantiate(prefabOpponentCell) as GameObject;
			}
		}
		return cell;
	}

	public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int index, GameObject cellObject)
	{
		bool isBottomPadding = index == PvPState.Instance.pvpData.opponents.Length;
		if(!isBottomPadding)
		{
			PvPOpponentCell cell = cellObject.GetComponent<PvPOpponentCell>();
			cell.ShowOpponentInfo(PvPState.Instance.pvpData.opponents[index], index);
		}
		return cellObject;
	}

	public void TableViewSelectCellAtIndex(UITableView2 tableView, int index, GameObject selectedCell)
	{
		bool isBottomPadding = index == PvPState.Instance.pvpData.opponents.Length;
		// lockedSelectCell blocks further taps until the 0.25-second white flash ends and a
		// further 0.15 seconds pass; the original colour is then restored.
		if(!isBottomPadding && !lockedSelectCell)
		{
			lockedSelectCell = true;
			PvPOpponentCell opponent = selectedCell.GetComponent<PvPOpponentCell>();
			mOpponentPopup = ViewsManager.Instance.GetController<PvPOpponentPopup>(GUIController.GUIType.POPUP);
			mOpponentPopup.ShowOpponentPopup(index);

			Color color = opponent.background.color;
			TweenColor tween = TweenColor.Begin(opponent.background.gameObject, 0.25f, Color.white);
			tween.onFinished = (UITweener tw) => {
				SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() => {
					opponent.background.color = color;
					lockedSelectCell = false;
				}, 0.15f);
			};
		}
	}

	public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index)
	{
		// The padding cell is 40 high only when the list overflows, otherwise a full 150.
		if(index == PvPState.Instance.pvpData.opponents.Length && IsShowScroll())
		{
			return CELL_BOTTOM_PADDING;
		}
		return CELL_HEIGHT;
	}

	public void TableViewDidScroll(UITableView2 tableView, Vector3 offset)
	{
	}
	#endregion
}
