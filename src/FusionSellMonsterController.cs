/*
 * Lists the player's monsters that are not in a deck in a scrolling table, lets the player filter
 * them by skill element and cycle the sort order, collect up to 20 of them, and sell them through
 * a two-step server exchange. ShowMonsters stores the source list newest first. FilterUpdate
 * copies the matching entries into mFilteredMonsters, the list every table callback reads, and the
 * sort and filter handlers reorder that list before ResetTableView reloads the table. Holding a
 * cell opens a detail popup and blocks taps until the popup hides. The selection list controls
 * whether the sell button is enabled and supplies the ids that PostSellData sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FusionSellMonsterController : MonoBehaviour {


	/// <summary>
	/// Fixed row height, used both for layout and to turn the scroll offset into a row index in
	/// TableViewClickCellAtIndex.
	/// </summary>
	private int CELL_HEIGHT_NORMAL = 191;
	private int CELL_HEIGHT_ZOOM = 191;
	public GameObject prefabCell;
	/// <summary>
	/// Set while a hold has opened the detail popup; while it is true, taps on cells are ignored,
	/// and HideDetailPopup clears it.
	/// </summary>
	private bool isHoldUp = false;

	private const string CELL_TYPE_SELL = "TypeSell";

	public UITableView2 tableView;

	private List<MonsterStats> mMonsters;
	/// <summary>
	/// Monsters picked for sale, in the order they were picked; SelectMonster caps it at 20, and
	/// the sell popup is given this same list.
	/// </summary>
	public List<MonsterStats> selectedMonster = new List<MonsterStats>();

	private bool inScroll = false;

	public GameObject fusionController;

	public GameObject textButtonObject;
	public GameObject buttonSort;
	public UIPopupList popupFilter;

	public SellMonsterPopup sellPopup;
	public GameObject buttonConfirmSellMonster;

	/// <summary>
	/// The sort button steps NEWEST, STRONGEST, WEAKEST and back to NEWEST; currentSortValue is the
	/// order shown and nextSortValue the one the next press applies.
	/// </summary>
	enum SortValue
	{
		NEWEST = 1,
		STRONGEST,
		WEAKEST
	}

	private SortValue currentSortValue = SortValue.STRONGEST, nextSortValue = SortValue.STRONGEST;

	private const string SORT_NEWEST = "NEWEST";
	private const string SORT_STRONGEST = "STRONGEST";
	private const string SORT_WEAKEST = "WEAKEST";
	private const string FILTER_ALL = "ALL";
	private const string FILTER_FIRE = "FIRE";
	private const string FILTER_WATER = "WATER";
	private const string FILTER_EARTH = "EARTH";
	private const string FILTER_AIR = "AIR";
	private const string FILTER_LIGHT = "LIGHT";
	private const string FILTER_DARK = "DARK";
	private const string FILTER_XTRA = "XTRA";

	private string currentFilter = FILTER_ALL;
	/// <summary>
	/// Filtered and sorted view of mMonsters that every table callback indexes into, so cell
	/// indices refer to this list.
	/// </summary>
	private List<MonsterStats> mFilteredMonsters = new List<MonsterStats>();

	/// <summary>
	/// Last filter that FilterUpdate accepted; it is empty until then, which FilterUpdate treats as
	/// ALL, and ShowMonsters reapplies it to new data.
	/// </summary>
	private string mCurrentFilter = string.Empty;

	private Dictionary<string, int> mDictFilterFlags = new Dictionary<string, int>();

	/// <summary>
	/// Each element is one bit, 1 shifted left by a skill's attribute value, so attribute 1 is FIRE
	/// (2) and attribute 7 is XTRA (128). SKILL_ALL is 254, which leaves bit 0 clear, so a skill
	/// with attribute 0 matches no filter, ALL included.
	/// </summary>
	private const int SKILL_FIRE = 2;
	private const int SKILL_WATER = 4;
	private const int SKILL_EARTH = 8;
	private const int SKILL_AIR = 16;
	private const int SKILL_LIGHT = 32;
	private const int SKILL_DARK = 64;
	private const int SKILL_XTRA = 128;
	private const int SKILL_ALL = SKILL_FIRE | SKILL_WATER | SKILL_EARTH | SKILL_AIR | SKILL_LIGHT | SKILL_DARK | SKILL_XTRA;

	/// <summary>
	/// Passed to every cell. When it equals the Home action, a tap does not change the selection,
	/// and with the Fusion action a tap on a selected monster goes through DeSelectMonster instead
	/// of RemoveMonster.
	/// </summary>
	private int buttonAction = (int)FusionFlashMenu.Action.Sell;

	enum CellStatus
	{
		Init,
		LoseFocus,
		FoCus,
	}

	/// <summary>
	/// Focus state per table row index, not per monster, so after a reorder the entries describe
	/// whichever monsters now sit at those rows.
	/// </summary>
	private Dictionary<int, CellStatus> cellStatus = new Dictionary<int, CellStatus>();

	private void Awake () {
		// Maps the popup's filter strings to bit masks; FilterUpdate ignores any string not added
		// here.
		mDictFilterFlags.Add (FILTER_ALL, SKILL_ALL);
		mDictFilterFlags.Add (FILTER_AIR, SKILL_AIR);
		mDictFilterFlags.Add (FILTER_DARK, SKILL_DARK);
		mDictFilterFlags.Add (FILTER_EARTH, SKILL_EARTH);
		mDictFilterFlags.Add (FILTER_FIRE, SKILL_FIRE);
		mDictFilterFlags.Add (FILTER_LIGHT, SKILL_LIGHT);
		mDictFilterFlags.Add (FILTER_WATER, SKILL_WATER);
		mDictFilterFlags.Add (FILTER_XTRA, SKILL_XTRA);

		// The table pulls its row count, cells, heights and events through these delegates, so
		// they must be in place before the first Reload.
		tableView.tableViewCellAtIndex += TableViewCellAtIndex;
		tableView.tableViewNumberOfCells += TableViewNumberOfCells;
		tableView.tableViewUpdateCellAtIndex += TableViewUpdateCellAtIndex;
		tableView.tableViewSelectCellAtIndex += TableViewClickCellAtIndex;
		tableView.tableViewDidScroll += TableViewDidScroll;
		tableView.tableViewGetCellHeightAtIndex += TableViewGetCellHeightAtIndex;
		tableView.tableViewAnimateCellAtIndex += TableViewAnimateCellAtIndex;
		tableView.tableViewSnapedToCell += TableViewSnapedToCell;
		tableView.tableViewOnDragFinished += TableViewOnDragFinished;

		tableView.snapToCells = true;
		tableView.selectedBehaviourMode = UITableView2.TableViewBehaviourMode.FirstCellAlwaysSelected;
		tableView.tableViewBehaviorSelectedCell = OnTableBehaviorSelectedCell;

		popupFilter.onSelectionChange = OnSelectFilter;

		UIEventListener.Get (buttonSort).onClick = SwitchSort;

		// Nothing is selected yet, so the sell button starts disabled; SetSellButton turns it on
		// once the selection is non-empty.
		EnableButton (buttonConfirmSellMonster, false);
		UIEventListener.Get (buttonConfirmSellMonster).onClick = ConfirmSellMonster;
	}

	public float TableViewGetCellHeightAtIndex (UITableView2 tableView, int index)
	{
		return CELL_HEIGHT_NORMAL;
	}

	public int TableViewNumberOfCells (UITableView2 tableView)
	{
		return mFilteredMonsters.Count;
	}

	public float TableViewAnimateCellAtIndex (UITableView2 tableView, int index, GameObject animatedCell)
	{
		return CELL_HEIGHT_NORMAL;
	}

	/// <summary>
	/// Returns a recycled cell of the sell type when the table has one, otherwise a new copy of the
	/// prefab tagged with that type so it can be recycled later; an index past the end of the list
	/// yields null.
	/// </summary>
	public GameObject TableViewCellAtIndex (UITableView2 tableView, int index)
	{
		GameObject tableCell = null;
		if (mFilteredMonsters != null && index < mFilteredMonsters.Count) {
			tableCell = tableView.dequeReusableTableViewCell (CELL_TYPE_SELL);
			if (tableCell == null) {
				tableCell = Instantiate (prefabCell) as GameObject;
				tableCell.AddComponent<UITableViewCell2> ().cellType = CELL_TYPE_SELL;
			}
		} 
		return tableCell;
	}

	/// <summary>
	/// Fills a recycled cell from mFilteredMonsters[index]. The index, hold callback and action are
	/// set every time because the cell object may have shown another row before.
	/// </summary>
	public GameObject TableViewUpdateCellAtIndex (UITableView2 tableView, int index, GameObject reusableCell)
	{		
		if (mFilteredMonsters == null || mFilteredMonsters.Count == 0) {
			return reusableCell;
		}

		MonsterStats monsterModel = mFilteredMonsters [index];

		FusionMonsterCell monsterCell = reusableCell.GetComponent<FusionMonsterCell> ();
		monsterCell.holdCellAtIndex = HoldCellAtIndex;
		monsterCell.monsterIndex = index;
		monsterCell.buttonAction = buttonAction;

		monsterCell.monster = monsterModel;


		// In local mode the icon loads asynchronously and the shader is chosen inside the
		// callback, greyscale for dead monsters; otherwise SetTexture is given IsDead to make the
		// same choice.
		if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
			ResourceManager.Load<Texture2D> (monsterModel.Icon, DevelopmentSettings.GetDefaultResourcePath ("icon"), (url, data) => {
				if (data != null) {
					if (monsterModel.IsDead == true) {
						// shader is greyscale
						monsterCell.avatar.shader = GUIHelper.GetGreyScaleShader ();
					} else {
						// shader is normal
						monsterCell.avatar.shader = GUIHelper.GetTransparentColorShader ();
					}
					monsterCell.avatar.mainTexture = data as Texture2D;
				}
			});
		} else {
			GUIHelper.SetTexture (monsterCell.avatar.gameObject, "Monster_HeadShot", monsterModel.ResourceId, SetTexture.HeadShotPlaceHolder, monsterModel.IsDead);
		}

		GUIHelper.SetMonsterRarity (monsterCell.stars, monsterModel.rarity);
		monsterCell.monsterName.text = monsterModel.name;
		// Shows the level out of the maximum, for example 12/30.
		monsterCell.level.text = string.Empty + monsterModel.level + "/" + monsterModel.max_level;
		monsterCell.hp.text = string.Empty + monsterModel.hp;
		monsterCell.sp.text = string.Empty + monsterModel.sp;

		// Selection is looked up by monster, not by row, so the button state stays right after
		// filtering or sorting moves the monster to another row.
		monsterCell.isSelected = selectedMonster.Contains (monsterModel);
		monsterCell.SetButton ();

		// Slots from the skill count up to the fifth are hidden together with their level label
		// and progress texture; with 2 skills, slots 2 to 4 are hidden.
		int availableSkill = monsterModel.skills.Length;
		// 5 is the maximum number of skill slots in a cell
		for (int i = 0; i < 5; i++) {
			if (i >= availableSkill) {
				monsterCell.skills [i].gameObject.SetActive (false);
				monsterCell.level_skills [i].enabled = false;
				monsterCell.level_progress_texture [i].enabled = false;
			} else {
				if (monsterModel.skills [i] != null) {
					int levelSkills = 0;

					if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
						// Copy of the loop index for the callback: a lambda captures the for
						// variable itself, so without the copy a later callback would see i after
						// the loop had moved on, possibly 5, past the last slot.
						int slot = i;
						ResourceManager.Load<Texture2D> (monsterModel.skills [i].Icon, DevelopmentSettings.GetDefaultResourcePath ("skill"), (url, data) => {
							if (data != null) {
								monsterCell.skills [slot].gameObject.SetActive (true);
								monsterCell.skills [slot].pivot = UIWidget.Pivot.Left;

								if (monsterModel.IsDead == true) {
									// shader is greyscale
									monsterCell.skills [slot].shader = GUIHelper.GetGreyScaleShader ();
								} else {
									// shader is normal
									monsterCell.skills [slot].shader = GUIHelper.GetTransparentColorShader ();
								}
								monsterCell.skills [slot].mainTexture = data as Texture2D;
							}
						});
					} else {
						GUIHelper.SetTexture (monsterCell.skills [i].gameObject, "SkillIcons", monsterModel.skills [i].ResourceId, SetTexture.SkillIconPlaceHolder, monsterModel.IsDead);
						monsterCell.skills [i].gameObject.SetActive (true);
						monsterCell.skills [i].pivot = UIWidget.Pivot.Left;
					}

					levelSkills = monsterModel.skills [i].skill_level;

					// A skill level of 0 or below is shown as a question mark.
					monsterCell.level_skills [i].text = levelSkills > 0 ? ("" + levelSkills) : "?";

					// The level label is tinted by the skill's element attribute.
					monsterCell.level_skills [i].color = GameResourceDictionary.getInstance ().ColorFromSkillAttribute (monsterModel.skills [i].attribute);

					monsterCell.level_skills [i].enabled = true;
					monsterCell.level_progress_texture [i].enabled = true;
				}
			}
			// end check skill exist
		}//end loop

		// One frame later, the info and detail objects are switched back on if the cell is still
		// active; RemoveCellInfo below runs first, in this frame.
		SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback (()=>{
			if(monsterCell.gameObject.activeSelf == true){
				if(monsterCell.monsterInfo.activeSelf == false){
					monsterCell.monsterInfo.SetActive(true);
				}
				if(monsterCell.monsterDetail.activeSelf == false){
					monsterCell.monsterDetail.SetActive(true);
				}
			}			
		});

		// Resets the focus look the cell may carry from its previous row and restores its
		// selection look from selectedMonster.
		RemoveCellInfo (reusableCell);	
		return reusableCell;
	}


	public void TableViewClickCellAtIndex (UITableView2 tableView, int index, GameObject clickedCell)
	{
		Debug.Log ("TableViewClickCellAtIndex = " + index);
		float delay = 0;
		// A hold sets isHoldUp before calling this method, so the hold's own call stops here too,
		// and taps stay ignored until HideDetailPopup clears the flag.
		if (isHoldUp == true) {
			return;
		}

		// button action 0 will select nothing
		if (buttonAction != (int)FusionFlashMenu.Action.Home) {
			MonsterStats monster = mFilteredMonsters [index];

			// A second tap on a picked monster takes it out of the selection, and a tap on any
			// other monster adds it.
			if (selectedMonster.Contains (monster) == true) {
				if (buttonAction == (int)FusionFlashMenu.Action.Fusion) {
					DeSelectMonster (monster, clickedCell);
				} else {
					RemoveMonster (monster, clickedCell);
				}
			} else {
				SelectMonster (monster, clickedCell);
			}
		}

		// if the cell is already in the middle, snap with a delay
		int nowTouchedCellIndex = (int)(tableView.contentOffset.y / CELL_HEIGHT_NORMAL);
		if (nowTouchedCellIndex == index) {

			// The row under the current offset is the offset divided by the row height, truncated:
			// with an offset of 400, 400 / 191 gives 2, so a tap on row 2 snaps after a delay of
			// 100 and other rows snap at once.
			delay = 100f;
		} 

		tableView.SnapToCell (index, delay);
	}

	public void TableViewDidScroll (UITableView2 tableView, Vector3 offset)
	{
		// Marks a scroll in progress; TableViewOnDragFinished clears it when the drag ends.
		inScroll = true;

	}

	public void TableViewOnDragFinished ()
	{
		inScroll = false;
	}

	public void TableViewSnapedToCell (UITableView2 tableView, UITableViewCell2 cell)
	{
	}

	/// <summary>
	/// The table calls this when its selected row changes. The previous row loses its focus look
	/// and the new one gains it, with its selection state refreshed from selectedMonster.
	/// </summary>
	public void OnTableBehaviorSelectedCell (UITableView2 tableView, UITableViewCell2 cell, UITableViewCell2 lastSelectedCell)
	{
		if (lastSelectedCell != null) {
			SetCellStatus (lastSelectedCell.cellIndex, CellStatus.LoseFocus);
			DisplayCellInfo (lastSelectedCell.gameObject, false);
		}
		if (cell != null) {
			SetCellStatus (cell.cellIndex, CellStatus.FoCus);          
			DisplayCellInfo (cell.gameObject, true);
		}
	}

	public void HoldCellAtIndex (int index)
	{
		// Only a row whose cell currently exists can open the popup, and DisplayDetailPopup later
		// reads the skill icons of that same cell.
		if (tableView.GetCellWithIndex (index) != null) {
			isHoldUp = true;
			this.TableViewClickCellAtIndex (tableView, index, tableView.GetCellWithIndex (index).gameObject);
			DisplayDetailPopup (index);		
		}
	}

	public void SelectMonster (MonsterStats monster, GameObject clickedCell)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);

		// A monster already picked is not added twice, though the tap sound still plays.
		if (selectedMonster.Contains (monster) == true) {
			return;
		}

		// Twenty is the sale limit; a 21st pick shows a message and changes nothing.
		if (selectedMonster.Count == 20) {
			MessageBox.Show ("Error", LocalizationText.GetText ("LIMIT_SELL_MONSTER"), null, "OK", false, delegate() {
			}, delegate() { 
			}, delegate() { 
			});
			return;
		}
        
		// this way keep the order of item, always close to the top one
		selectedMonster.Add (monster);

		// update button of prefab
		var cell = clickedCell.GetComponent<FusionMonsterCell> ();
		cell.isSelected = true;
		cell.SetButton ();

		SetSellButton ();
	}


	public void DeSelectMonster (MonsterStats monster, GameObject clickedCell)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);
		// Remove does nothing when the monster is not in the list.
		selectedMonster.Remove (monster);

		var cell = clickedCell.GetComponent<FusionMonsterCell> ();

		SetSellButton ();
	}

	public void ResetSelectMonster ()
	{
		// Clears all picks and disables the sell button; cells keep their current look until they
		// are refilled or refocused.
		selectedMonster.Clear ();
		
		SetSellButton ();
	}

	public void RemoveMonster (MonsterStats monster, GameObject clickedCell)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);
		selectedMonster.Remove (monster);

		var cell = clickedCell.GetComponent<FusionMonsterCell> ();
		cell.isSelected = false;
		cell.SetButton ();
		
		SetSellButton ();
	}

    

	/// <summary>
	/// Creates or overwrites the entry, so a row index is never added twice.
	/// </summary>
	private void SetCellStatus (int index, CellStatus status)
	{
		if (cellStatus.ContainsKey (index)) {
			cellStatus [index] = status;
		} else {
			cellStatus.Add (index, status);
		}
	}

	private CellStatus GetCellStatus (int index)
	{
		// Rows never recorded count as not focused.
		return cellStatus.ContainsKey (index) ? cellStatus [index] : CellStatus.LoseFocus;
	}

	private void RemoveAllCellDetail ()
	{
		// Only the stored states are reset; the cells' visuals are left as they are. The matches
		// are copied into a list first so the dictionary is not enumerated while SetCellStatus
		// writes to it.
		List<KeyValuePair<int, CellStatus>> focusCells = cellStatus.Where (p => p.Value == CellStatus.FoCus).ToList ();
		if (focusCells.Count <= 0) {
			return;
		}

		focusCells.ForEach (p => {
			SetCellStatus (p.Key, CellStatus.LoseFocus);
		});
	}


	private void SwitchSort (GameObject buttonSortObj)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);

		// when order changes, clear all detail first
		currentSortValue = nextSortValue;
		RemoveAllCellDetail ();

		List<MonsterStats> sorted = new List<MonsterStats> ();
		UILabel buttonText = textButtonObject.GetComponent<UILabel> ();

		// Rebuilds the list from mMonsters with the current filter, newest first, so each order is
		// applied to fresh data rather than to the previous sort. After ShowMonsters the first
		// press shows STRONGEST, then WEAKEST, then NEWEST.
		FilterUpdate (currentFilter);

		switch (currentSortValue) {
		case SortValue.NEWEST:
			buttonText.text = SORT_NEWEST;
			nextSortValue = SortValue.STRONGEST;					
			sorted = mFilteredMonsters.OrderByDescending (x => x.addtime).ToList ();
			break;
		case SortValue.STRONGEST:
			buttonText.text = SORT_STRONGEST;
			nextSortValue = SortValue.WEAKEST;
			// OrderBy and OrderByDescending are stable sorts, so monsters of equal strength keep
			// their newest-first order.
			sorted = mFilteredMonsters.OrderByDescending (x => x.strength).ToList ();
			break;
		case SortValue.WEAKEST:
			buttonText.text = SORT_WEAKEST;
			nextSortValue = SortValue.NEWEST;
			sorted = mFilteredMonsters.OrderBy (x => x.strength).ToList ();
			break;
		}
        
		mFilteredMonsters = sorted;

		ResetTableView ();
	}

	public void OnSelectFilter (string filter)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);
		// Stored even when FilterUpdate rejects it, so a later sort press tries the same string
		// again.
		currentFilter = filter;
		FilterUpdate (filter);
		// FilterUpdate rebuilds the list newest first, so the current sort is applied again.
		switch (currentSortValue) {
		case SortValue.STRONGEST:
			mFilteredMonsters = mFilteredMonsters.OrderByDescending (x => x.strength).ToList ();
			break;
		case SortValue.WEAKEST:
			mFilteredMonsters = mFilteredMonsters.OrderBy (x => x.strength).ToList ();
			break;
		}

		ResetTableView ();
	}

	private void FilterUpdate (string filter)
	{
		// An empty filter means all elements.
		if (filter == string.Empty) {
			filter = FILTER_ALL;
		}

		// Before ShowMonsters has run there is nothing to filter, and an unknown filter string
		// also leaves the current list untouched.
		if (mMonsters == null) {
			return;
		}

		if (!mDictFilterFlags.ContainsKey (filter)) {
			return;
		}

		mCurrentFilter = filter;

		// Cleared in place, not replaced; the sort handlers assign a new sorted list afterwards.
		mFilteredMonsters.Clear ();

		int flag = mDictFilterFlags [filter];

		foreach (MonsterStats monster in mMonsters) {
			foreach (Skill skill in monster.skills) {
				// A skill's attribute picks one bit: attribute 3 gives 1 << 3 = 8, the EARTH bit,
				// so with the EARTH mask 8 the test is non-zero and the monster is kept. One
				// matching skill is enough, and break stops there so a monster is added once.
				bool bFiltered = (((1 << skill.attribute) & flag) != 0);
				if (bFiltered) {
					mFilteredMonsters.Add (monster);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Takes a new roster, drops monsters that are in a deck and stores the rest newest first. It
	/// resets the sort label and cycle to NEWEST but keeps the last accepted filter.
	/// </summary>
	public void ShowMonsters (List<MonsterStats> _monsters)
	{
		UILabel buttonText = textButtonObject.GetComponent<UILabel> ();
		buttonText.text = SORT_NEWEST;
		currentSortValue = SortValue.NEWEST;
		nextSortValue = SortValue.STRONGEST;

		var sorted = _monsters.Where (x => !x.in_deck).OrderByDescending (x => x.addtime);
		mMonsters = sorted.ToList ();

		if (mMonsters != null) {
			FilterUpdate (mCurrentFilter);
		}

		// Since mFilteredMonsters will be used by the tableview, it has to be updated prior to the tableview
		ResetTableView ();	

	}

	/// <summary>
	/// Runs when the detail popup hides: it lets taps select again, detaches its callbacks so the
	/// next popup starts clean, and re-enables the table.
	/// </summary>
	public void HideDetailPopup (Popup popup)
	{
		isHoldUp = false;
		popup.readyCallback = null;
		popup.OnHide -= HideDetailPopup;

		// During the tutorial, until mix is unlocked, page scrolling stays off after the popup
		// closes. Outside the tutorial it is turned back on only on the home fusion page once
		// the mix tutorial is complete.
		if (UserData.Instance.IsTutorial && ((UserData.Instance.unlockedStatus == null) || ((UserData.Instance.unlockedStatus != null) && (UserData.Instance.unlockedStatus.mix <= 0)))) {
			fusionController.GetComponent<Fusion> ().scroller.EnableScroll = false;
		} else {
			// enable back to let other pages scroll
			if (fusionController.gameObject.GetComponent<Fusion> ().fusionType == FusionType.home && UserData.Instance.IsCompleteTutorial ((int)GUIController.Place.MIX)) {
				fusionController.GetComponent<Fusion> ().scroller.EnableScroll = true;
			}
		}

		ViewsManager.Instance.HideOverlayBackground (false);
		if (tableView != null) {
			tableView.enabled = true;
		}
	}

	private void DisplayDetailPopup (int index)
	{
		MonsterStats monster = mFilteredMonsters [index];

		SkillPopup popup = ViewsManager.Instance.GetController<SkillPopup> (GUIController.GUIType.NONE);
		Vector3 pos = popup.transform.localPosition;
		// Brings the popup in front by placing it at z -500 before it is shown.
		pos.z = -500;
		popup.transform.localPosition = pos;

		if (monster != null) {
			Input.ResetInputAxes ();
			// If the popup is already showing, this returns before the hide handler is attached a
			// second time.
			if (popup.gameObject.activeSelf == true) {
				return;
			}
			// Touch stays locked until the popup reports ready through readyCallback.
			popup.LockTouch (true);


			Popup mainPopup = popup.gameObject.GetComponent<Popup> ();
			mainPopup.OnHide += HideDetailPopup;			
			mainPopup.readyCallback = () => {
				popup.LockTouch (false);
			};



			// disable swipe panel when the popup is shown
			if (fusionController.gameObject.GetComponent<Fusion> ().fusionType == FusionType.home) {
				fusionController.GetComponent<Fusion> ().scroller.EnableScroll = false;
			}

			popup.gameObject.SetActive (true);


			ViewsManager.Instance.ShowOverlayBackground (true);
			popup.ShowPopup (monster, false);

			if (tableView != null) {
				// The table is disabled after 0.1 seconds, and only if the game is still in the
				// fusion state by then.
				SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback (() => {
					if (State.currentState != FusionState.Instance) {
						return;
					}
					tableView.enabled = false;
				}, 0.1f);
			}
		}
		popup.LockTouch (true);

		if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
			ResourceManager.Load<Texture2D> (monster.LargeIcon, DevelopmentSettings.GetDefaultResourcePath ("monster"), (url, data) => {
				if (data != null) {
					popup.SetMonsterTexture (data as Texture2D);					
				}
			});
		} else {
			GUIHelper.SetTexture (popup.monsterImage.gameObject, "Monster", monster.ResourceId, SetTexture.MonsterPlaceHolder);
		}
		// Reuses the skill icon widgets of the held row's cell; HoldCellAtIndex checked that this
		// cell exists.
		popup.SetSkillTexture (tableView.GetCellWithIndex (index).GetComponent<FusionMonsterCell> ().skills.ToArray ());

	}

	/// <summary>
	/// Selling takes two requests. The Confirm request asks the server for the seed total, which
	/// fills the popup text and enables Yes, and Yes sends the Sell request with the same
	/// selection.
	/// </summary>
	private void ConfirmSellMonster (GameObject currentBtn)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);

		if (selectedMonster.Count < 0) {
			return;
		}

		fusionController.GetComponent<Fusion> ().scroller.EnableScroll = false;

		SellMonsterPopup popup = PopupManager.Instance.CreatePopup <SellMonsterPopup> (sellPopup);
		// The popup gets the same list object, not a copy, so it sees later changes to the
		// selection.
		popup.selectedmonsters = selectedMonster;

		PostSellData (ApiSellMonster.Confirm, (response) => {	
			CostRequired confirmData = response as CostRequired;	
			ViewsManager.Instance.HideLoadingSpiner ();
			popup.txtConfirm.text = "Reverse morph monsters into [9ac528] " + confirmData.total_seeds.ToString () + " seeds?[-]";	
			EnableButton (popup.btnYes.gameObject, true);
			UIEventListener.Get (popup.btnYes.gameObject).onClick = delegate (GameObject go) {
				PostSellData (ApiSellMonster.Sell, response1 => {
					// After a sale, once the popup has closed (its close callback still reaches
					// this screen), the page is set and the state is re-entered, so the list is
					// rebuilt from fresh data.
					popup.Hide (() => {
						FusionState.Instance.selectedPage = 1;
						State.setState (FusionState.Instance, null, true, true);
					});
					// Logs the sale once the Sell request has succeeded.
					TrackEvent.Intance.LogEvent ("monster_mix_sell", AnalyticPositionConstant.MONSTER_MIX_SELL);
				});
			};
		});

		// On close, page scrolling turns back on unless the tutorial is running and mix is not yet
		// unlocked.
		popup.CloseCallback = () => {
			if (UserData.Instance.IsTutorial && ((UserData.Instance.unlockedStatus == null) || ((UserData.Instance.unlockedStatus != null) && (UserData.Instance.unlockedStatus.mix <= 0)))) {
				fusionController.GetComponent<Fusion> ().scroller.EnableScroll = false;
			} else {
				// enable back to let other pages scroll
				fusionController.GetComponent<Fusion> ().scroller.EnableScroll = true;

			}

		};
		popup.Show ();
	}

	/// <summary>
	/// Sends the selected monsters' user ids as strings in one serialized request under the data
	/// key and shows a loading spinner. On failure the error dialog offers a retry, which calls
	/// this method again with the same url and callback and rebuilds the ids from the selection as
	/// it is then. The other choice hides the spinner.
	/// </summary>
	private void PostSellData (string url, HttpRequest.OnSuccess callback)
	{
		List<string> ids = new List<string> ();
		foreach (MonsterStats monster in selectedMonster) {
			ids.Add (monster.user_monster_id.ToString ());
		}
		ApiSellMonster request = new ApiSellMonster ();
		request.user_monster_ids = ids.ToArray ();

		Dictionary<string, string> postParamter = new Dictionary<string, string> ();
		postParamter.Add ("data", request.ToString ());

		ViewsManager.Instance.ShowLoadingSpiner ();
		ServerApi.Instance.ReadObject<ServerApiResponse<CostRequired>, CostRequired> (url, error => {			
			ViewsManager.Instance.ShowApiError (error as ApiError, delegate() {
				PostSellData (url, callback);
			}, delegate() {
				ViewsManager.Instance.HideLoadingSpiner ();
			});
		}, callback, postParamter, RequestType.POST);
	}

	private void OnPostFailure (object response)
	{

	}

	private void OnPostSuccess (object response)
	{
	}

	/// <summary>
	/// Switches a cell between its focused and unfocused look; only the focused case refreshes
	/// isSelected first.
	/// </summary>
	private void DisplayCellInfo (GameObject cell, bool isFocus = false)
	{
		if (cell == null) {
			return;
		}

		var visual = cell.GetComponent<FusionMonsterCell> ();
		if (visual != null) {

			if (isFocus) {
				visual.isSelected = selectedMonster.Contains (visual.monster);
				visual.UpdateCellUI (true);
			} else {
				visual.UpdateCellUI (false);
			}
		}
	}

	/// <summary>
	/// Hides the info panel of an active cell and resets it to the unfocused look. Returns true
	/// when there was nothing to hide or no cell component, and false for a null or inactive cell.
	/// </summary>
	private bool RemoveCellInfo (GameObject cell)
	{
        
		if (cell == null) {
			return false;
		}

		var visual = cell.GetComponent<FusionMonsterCell> ();

		if (visual != null) {
			if (visual.monsterInfo.activeSelf == false) {
				return true;
			}

			if (cell.activeSelf == false) {
				return false;
			}
			Debug.Log ("### REMOVE CELL INFO ###");
			visual.SetDisplayMonsterInfo (false);
			visual.isSelected = selectedMonster.Contains (visual.monster);
			visual.UpdateCellUI (false);
		}
		return true;
	}

	public void UpdateMonsterNumber ()
	{
		if (mMonsters == null) {
			fusionController.gameObject.GetComponent<Fusion> ().numberOfMonsters.text = "-/-";
		} else {
			// Shows the filtered count over the total, for example 12/40 when the filter keeps 12
			// of 40 monsters.
			fusionController.gameObject.GetComponent<Fusion> ().numberOfMonsters.text = string.Empty + (mFilteredMonsters == null ? 0 : mFilteredMonsters.Count) + "/" + mMonsters.Count;
		}
	}

	private void ResetTableView ()
	{
		// The counter is refreshed only while the scroller shows page 1.
		if (fusionController.gameObject.GetComponent<Fusion> ().scroller.CurrentPage == 1) {
			UpdateMonsterNumber ();
		}

		tableView.Reload ();

		// after reset, focus the first monster
		if (mFilteredMonsters.Count > 0) {
			// have to wait for some time then fetch the tableView cell
			SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback (() => {
				// If the fusion state was left during the 0.1 second wait, the table is not
				// touched; otherwise row 0 is marked and shown as focused.
				if (State.currentState != FusionState.Instance) {
					return;
				}
				SetCellStatus (0, CellStatus.FoCus);
				DisplayCellInfo (tableView.GetCellWithIndex (0).gameObject, true);
			}, 0.1f);
		}
	}

	private void SetSellButton ()
	{
		if (selectedMonster.Count > 0) {
			EnableButton (buttonConfirmSellMonster, true);
		} else {
			EnableButton (buttonConfirmSellMonster, false);
		}
	}

	//Make button color disable
	private void EnableButton (GameObject button, bool enable)
	{
		GUIHelper.EnableWidgetButton (button, enable);
	}

	#region Use with Unity
	private void Start ()
	{
	}

	private void Update ()
	{
	}
	#endregion

	/// <summary>
	/// Server reply to both sell requests; total_seeds is the seed count shown in the confirmation
	/// text.
	/// </summary>
	private class CostRequired : Model
	{
		public int total_seeds = 0;
		public string[] sell_list;
		public string[] can_not_sell_list;
	}
	
}
