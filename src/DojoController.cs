/*
 * Runs the dojo team-picking screen, where the player's monsters fill a scrolling UITableView2 and
 * tapping a row toggles that monster into one of six team slots shown by avatarImage. Awake loads
 * and sorts the list and wires the table callbacks. Start builds the filter bit table, the six
 * empty slots and the button and avatar handlers. dictSelectedMonster is the shared record of the
 * team, read by row refresh, by avatar clicks and by the practice request, which sends the team
 * into battle against enemies from the server. Holding a row opens the skill popup and blocks row
 * taps until it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DojoController : GUIController
{
	#region DEFINE

	private const string SORT_NEWEST = "NEWEST";
	private const string SORT_STRONGEST = "STRONGEST";
	private const string SORT_LIMIT_BREAK = "LIMIT BREAK";

	/// <summary>
	/// Keys of dictFilterFlags. The popup passes its chosen item text to OnSelectFilter, so an item
	/// whose text matches none of these keys leaves the list unchanged.
	/// </summary>
	private const string FILTER_ALL = "ALL";
	private const string FILTER_FIRE = "FIRE";
	private const string FILTER_WATER = "WATER";
	private const string FILTER_EARTH = "EARTH";
	private const string FILTER_AIR = "AIR";
	private const string FILTER_LIGHT = "LIGHT";
	private const string FILTER_DARK = "DARK";
	private const string FILTER_XTRA = "XTRA";


	/// <summary>
	/// True while the skill popup opened by a long press is up; row taps are ignored until the
	/// popup hides.
	/// </summary>
	private bool isHoldUp = false;

	/// <summary>
	/// One bit per filter, tested in DoFilter against 1 &lt;&lt; skill attribute. Attribute 1 gives
	/// 2 (FIRE) and attribute 7 gives 128 (XTRA), while attribute 0 gives 1, which no filter
	/// includes.
	/// </summary>
	private const int SKILL_FIRE = 2;
	private const int SKILL_WATER = 4;
	private const int SKILL_EARTH = 8;
	private const int SKILL_AIR = 16;
	private const int SKILL_LIGHT = 32;
	private const int SKILL_DARK = 64;
	private const int SKILL_XTRA = 128;
	/// <summary>
	/// Equals 254, all seven bits, so ALL keeps every monster with a skill whose attribute is 1 to
	/// 7.
	/// </summary>
	private const int SKILL_ALL = (SKILL_FIRE + SKILL_WATER + SKILL_EARTH + SKILL_AIR + SKILL_LIGHT + SKILL_DARK + SKILL_XTRA);
	#endregion

	public UserModel user = null;

	/// <summary>
	/// Six team slots whose array indices are the keys 0 to 5 of dictSelectedMonster.
	/// </summary>
	public DojoMonsterAvatarControl[] avatarImage = new DojoMonsterAvatarControl[6];

	public UIButton btnBack;
	public UIButton btnHelp;
	public UIButton btnPractise;

	public int missionId = 14;

	public UnityEngine.Texture textureDefaultSkill = null;
	public GameObject monsterPrefab;

	public UIPopupList listFilter;
	public UIButton btnSort;
	public UILabel lblSort;

	public UITableView2 tableView;

	/// <summary>
	/// Row height used for layout and also to turn the scroll offset into a row index in
	/// OnTableViewSelectCellAtIndex.
	/// </summary>
	private float CELL_HEIGHT_NORMAL = 125f;

	private MyUtil myUtil = new MyUtil();

	public UILabel lblMonsterNum = null;
	public GameObject monsterImage;
	public ListView listMonster;

	/// <summary>
	/// Maps team slot index to user_monster_id, with null for an empty slot. Start adds keys 0 to
	/// 5. An id appears at most once because DoAddMonster removes an id already present instead of
	/// adding it again.
	/// </summary>
	private Dictionary<int, string> dictSelectedMonster = new Dictionary<int, string>(6);
	private int focusedIndex = -1;

	// ------------------------
	//  list monster cell 
	private List<MonsterStats> monsterDataList = new List<MonsterStats>();
	private string strCurrentFilter = FILTER_ALL;


	/// <summary>
	/// Holds the order the next DoSort applies, not the one on screen.
	/// </summary>
	private ConfigCode.SortValue currentSortValue = ConfigCode.SortValue.STRONGEST;

	private Dictionary<string, int> dictFilterFlags = new Dictionary<string, int>();

	bool setActiveForFirstCell = true;
	#region UNITY

	void Awake()
	{
		user = UserData.Instance.User;
		monsterDataList = user.monsters.OrderByDescending(x => x.strength).ToList();

		// The table pulls its row count, rows, heights and tap handling from these callbacks, all
		// of which read monsterDataList.
		tableView.tableViewNumberOfCells = new UITableView2.TableViewNumberOfCells(OnTableViewNumberOfCells);
		tableView.tableViewCellAtIndex = new UITableView2.TableViewCellAtIndex(OnTableViewCellAtIndex);
		tableView.tableViewSelectCellAtIndex = new UITableView2.TableViewSelectCellAtIndex(OnTableViewSelectCellAtIndex);
		tableView.tableViewUpdateCellAtIndex = new UITableView2.TableViewUpdateCellAtIndex(OnTableViewUpdateCellAtIndex);
		tableView.tableViewGetCellHeightAtIndex = new UITableView2.TableViewGetCellHeightAtIndex(OnTableViewGetCellHeightAtIndex);
		tableView.tableViewAnimateCellAtIndex = new UITableView2.TableViewAnimateCellAtIndex(OnTableViewAnimateCellAtIndex);
		tableView.snapToCells = true;
		tableView.selectedBehaviourMode = UITableView2.TableViewBehaviourMode.FirstCellAlwaysSelected;
		// With the first row always selected, this callback moves the focus tint from the last
		// selected row to the new one.
		tableView.tableViewBehaviorSelectedCell = new UITableView2.TableViewBehaviorSelectedCell(OnTableBehaviorSelectedCell);
	}

	void Start()
	{
		dictFilterFlags.Add(FILTER_ALL, SKILL_ALL);
		dictFilterFlags.Add(FILTER_AIR, SKILL_AIR);
		dictFilterFlags.Add(FILTER_DARK, SKILL_DARK);
		dictFilterFlags.Add(FILTER_EARTH, SKILL_EARTH);
		dictFilterFlags.Add(FILTER_FIRE, SKILL_FIRE);
		dictFilterFlags.Add(FILTER_LIGHT, SKILL_LIGHT);
		dictFilterFlags.Add(FILTER_WATER, SKILL_WATER);
		dictFilterFlags.Add(FILTER_XTRA, SKILL_XTRA);


	
		for (int i = 0; i < 6; ++i)
		{
			dictSelectedMonster.Add(i, null);
		}

		//Button
		UIEventListener.Get(btnSort.gameObject).onClick += OnButtonSortClick;
		UIEventListener.Get(btnBack.gameObject).onClick += OnButtonBackClick;
		UIEventListener.Get(btnHelp.gameObject).onClick += OnButtonHelpClick;
		UIEventListener.Get(btnPractise.gameObject).onClick += OnButtonPracticeClick;

		//Filter
		listFilter.onSelectionChange = OnSelectFilter;

		//add monsters
		foreach (DojoMonsterAvatarControl ctrl in avatarImage)
		{
			// Runs from the avatar's own Start and installs a click handler on the slot object.
			ctrl.ClickEventListener = (DojoMonsterAvatarControl obj) =>
			{
				UIEventListener.Get(obj.gameObject).onClick = (GameObject move) =>
				{
					if (!string.IsNullOrEmpty(obj.userMonsterId))
					{
						// Null when the slot's monster is hidden by the current filter.
						MonsterStats selectedMonsterInfo = monsterDataList.Where(monster => monster != null && monster.user_monster_id == obj.userMonsterId).FirstOrDefault();
						GameObject selectedCell = null;
						// When the table returns a row for that index, DoAddMonster sees the
						// monster already on the team and removes it, updating the row's check
						// icon as well.
						if (tableView.GetCellWithIndex(monsterDataList.IndexOf(selectedMonsterInfo)) != null)
						{
							selectedCell = tableView.GetCellWithIndex(monsterDataList.IndexOf(selectedMonsterInfo)).gameObject;
						}
						DoAddMonster(selectedMonsterInfo, selectedCell);

						//RemoveMonster
						if (dictSelectedMonster.Values.Contains(obj.userMonsterId))
						{
							int keyValue = FindKeyByValue(dictSelectedMonster, obj.userMonsterId);
							if (keyValue == -1)
								return;

							dictSelectedMonster[keyValue] = null;
							avatarImage[keyValue].DisableImage();



							if (dictSelectedMonster.Values.Where(v => v == null).Count() == 6)
							{
								if (btnPractise.collider.enabled)
								{
									GUIHelper.EnableWidgetButton(btnPractise.gameObject, false);
								}
							}


						}
					}

				};
			};
		}

		GUIHelper.EnableWidgetButton(btnPractise.gameObject, false);
		// Example: 37 owned monsters shows "37/100". The count is taken once, from the full sorted
		// list.
		lblMonsterNum.text = monsterDataList.Count + "/100";


		TrackEvent.Intance.LogEvent("dojo", AnalyticPositionConstant.DOJO, null, null);

        //Button
        UIEventListener.Get(btnHelp.gameObject).onClick = (GameObject go) =>
            {
                // The handler holding this call is assigned with =, which replaces the
                // OnButtonHelpClick subscription added earlier, so help shows this page instead of
                // the message box.
                GUIHelper.ShowHelp(DevelopmentSettings.HELP_OTHER_DOJO);
            };
	}

	void Update()
	{

	}

	#endregion

	#region EVENT HANDLER

	private void OnButtonBackClick(GameObject go)
	{
		 ViewsManager.Instance.ShowLoadingSpiner(true,true);
		State.setState(MainMenuState.Instance);
	}


	private void OnButtonHelpClick(GameObject go)
	{
		MessageBox.Show("OOPS", "This feature is not available now.", String.Empty, "OK", false, () => { }, () => { });
	}

	private void OnButtonSortClick(GameObject buttonSortObj)
	{
		DoSort();
	}

	private void OnButtonPracticeClick(GameObject go)
	{
		// Does nothing with an empty team; IsNullOrEmpty also treats an empty id as an empty slot.
		if (dictSelectedMonster.Values.Where(v => string.IsNullOrEmpty(v)).Count() == 6)
			return;
	
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		// The first callback only hides the spinner. The second builds the battle from the chosen
		// team and the enemies in the response.
		ServerApi.Instance.ReadObject<ServerApiResponse<ApiDojo>,ApiDojo>(ApiDojo.EnemyMonster,(object response)=>
		{
			ViewsManager.Instance.HideLoadingSpiner(false);
		},(object response) =>
		{
			BattleData data = new BattleData();
			data.monsters =  DoPrepareMonsterData();
			ApiDojo dojoData = response as ApiDojo;
			data.enemies = dojoData.enemies;
			DojoState.Instance.GotoBattle(data);
		});
	}

	private void OnSelectFilter(string filter)
	{
		strCurrentFilter = filter;
		DoFilter(filter);
	}

	public void OnHoldItem(int position)
	{
		// Set first so row taps are ignored while the popup is up; _OnHideDetailPopup clears it.
		isHoldUp = true;
		Debug.Log("OnHoldItem hold ne ne");
		MonsterStats monster = monsterDataList[position];
		GameObject goCell = tableView.GetCellWithIndex(position).gameObject;
		if (goCell != null)
		{
			DojoMonsterCellControl cellControl = goCell.GetComponent<DojoMonsterCellControl>();
			SkillPopup skillPopup = ViewsManager.Instance.GetController<SkillPopup>(GUIController.GUIType.NONE);
			if (skillPopup.gameObject.activeSelf)
				return;
			skillPopup.LockTouch(true);

			Popup popupController = skillPopup.gameObject.GetComponent<Popup>();

			//add delegate 
			popupController.OnHide += _OnHideDetailPopup;
			// Touch stays locked until the popup reports ready and _OnShowedPopup unlocks it.
			popupController.readyCallback = _OnShowedPopup;
			skillPopup.gameObject.SetActive(true);
			ViewsManager.Instance.ShowOverlayBackground(true);
			skillPopup.ShowPopup(monster);
			skillPopup.LockTouch(true);
			Texture2D tex = null;
			if (DevelopmentSettings.USE_LOCAL_RESOURCE)
			{
				ResourceManager.Load<Texture2D>(monster.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"), (string url, object data) =>
				{
                    if (data != null)
                    {
					    tex = data as Texture2D;
					    skillPopup.SetMonsterTexture(tex);
                    }
				});
			}
			else
			{
				GUIHelper.SetTexture(skillPopup.monsterImage.gameObject, "Monster", monster.ResourceId, SetTexture.MonsterPlaceHolder);
			}

			// Skill icons are taken from the held row's skill textures rather than loaded again.
			skillPopup.SetSkillTexture(cellControl.skills);
		}
		else
			return;
	}

	void _OnShowedPopup()
	{
		SkillPopup skillPopup = ViewsManager.Instance.GetController<SkillPopup>(GUIController.GUIType.NONE);
		skillPopup.LockTouch(false);

	}

	/// <summary>
	/// Unsubscribes itself and clears readyCallback, so each hold leaves no handler behind. It also
	/// lets row taps through again.
	/// </summary>
	void _OnHideDetailPopup(Popup p)
	{
		//remove delegate
		p.OnHide -= _OnHideDetailPopup;
		p.readyCallback = null;
		isHoldUp = false;
		ViewsManager.Instance.HideOverlayBackground();
	}

	#endregion

	#region BUTTON CLICK

	/// <summary>
	/// Builds the battle team from the non-empty slots. Each id is looked up in the user's
	/// monsters, and Recover is called with the monster's current hp and sp before it is added.
	/// </summary>
	private MonsterStats[] DoPrepareMonsterData()
	{
		List<MonsterStats> myMonsters = new List<MonsterStats>();
		foreach (KeyValuePair<int, string> item in dictSelectedMonster)
		{
			if (string.IsNullOrEmpty(item.Value))
				continue;

			var monster = user.getMonsterByID(item.Value);
			monster.Recover(monster.hp, monster.sp);
			Debug.Log("PRACTICCE " + monster.monster_id);
			myMonsters.Add(monster);
		}

		return myMonsters.ToArray();
	}

	private bool DoCheckIfMonsterSelected(string user_monster_id)
	{
		return dictSelectedMonster.Values.Contains(user_monster_id);
	}

	/// <summary>
	/// Returns the key of the first empty slot found, or -1 when all six are filled.
	/// </summary>
	private int FindKeyNull(Dictionary<int, string> dictionary)
	{
		foreach (KeyValuePair<int, string> item in dictionary)
		{
			if (item.Value == null)
				return item.Key;
		}
		return -1;
	}

	/// <summary>
	/// Returns the slot holding value, or -1. Value must not be null, since Equals is called on it.
	/// </summary>
	private int FindKeyByValue(Dictionary<int, string> dictionary, string value)
	{
		foreach (KeyValuePair<int, string> item in dictionary)
		{
			if (value.Equals(item.Value))
				return item.Key;
		}
		return -1;
	}



	#region BUTTON CLICK

	/// <summary>
	/// Toggles a monster on or off the team. An id not yet on the team goes into the first empty
	/// slot, copying the row's avatar texture into that slot. An id already present is removed from
	/// its slot. The row's check icons and the practice button follow the change.
	/// </summary>
	private void DoAddMonster(MonsterStats monsterInfo, GameObject selectedCell)
	{
		// Without a row object nothing changes, including the team.
		if (selectedCell != null)
		{
			DojoMonsterCellControl cellControl = selectedCell.GetComponent<DojoMonsterCellControl>();
			//AddMonster
			if (!dictSelectedMonster.Values.Contains(monsterInfo.user_monster_id))
			{
				//not in dictSelectedMongster
				if (dictSelectedMonster.Values.Contains(null))
				{
					//add to key null
					int key_null = FindKeyNull(dictSelectedMonster);
					if (key_null == -1)
						return;

					dictSelectedMonster[key_null] = monsterInfo.user_monster_id;
					avatarImage[key_null].monsterId = monsterInfo.monster_id;
					avatarImage[key_null].userMonsterId = monsterInfo.user_monster_id;
					avatarImage[key_null].EnableImage(cellControl.avatar.mainTexture);
					cellControl.SetSelected(true);
				
					if(!btnPractise.collider.enabled)
                    {
						GUIHelper.EnableWidgetButton(btnPractise.gameObject, true);
                    }
				}
				else
				{
					// The team is full, so the tap is ignored and the slots stay as they are.
					return;
				}
			}
			else
			{
				//RemoveMonster
				int keyValue = FindKeyByValue(dictSelectedMonster, monsterInfo.user_monster_id);
				if (keyValue == -1)
					return;

				dictSelectedMonster[keyValue] = null;
				avatarImage[keyValue].DisableImage();
				cellControl.SetSelected(false);

			}

			// Disables practice once the last slot empties, for example after removing the only
			// chosen monster.
			if (dictSelectedMonster.Values.Where(v => v == null).Count() == 6)
			{
				if (btnPractise.collider.enabled)
				{
					GUIHelper.EnableWidgetButton(btnPractise.gameObject, false);
				}
			}


		}
	}

	#endregion

	#endregion

	/// <summary>
	/// Sort Monster
	/// </summary>
	private void DoSort()
	{
		// Each call applies the stored order and stores the other one, so orders alternate and the
		// label shows the order just applied. Example: starting at STRONGEST, the first call sorts
		// by strength and stores NEWEST, and the next call sorts by addtime.
		switch (currentSortValue)
		{
			case ConfigCode.SortValue.NEWEST:
				lblSort.text = SORT_NEWEST;
				currentSortValue = ConfigCode.SortValue.STRONGEST;
				monsterDataList = monsterDataList.OrderByDescending(x => x.addtime).ToList();
				break;
			case ConfigCode.SortValue.STRONGEST:
				lblSort.text = SORT_STRONGEST;
				currentSortValue = ConfigCode.SortValue.NEWEST;
				monsterDataList = monsterDataList.OrderByDescending(x => x.strength).ToList();
				break;
		}
		tableView.Reload();
	}

	/// <summary>
	/// Filter Monster 
	/// </summary>
	/// <param name="filter"></param>
	private void DoFilter(string filter)
	{
		if (monsterDataList == null)
			return;

		if (!dictFilterFlags.ContainsKey(filter))
			return;

		// Rebuilt from the full user.monsters, so narrowing and then widening the filter brings
		// hidden monsters back.
		monsterDataList.Clear();

		int flagsFilter = dictFilterFlags[filter];

		foreach (var m in user.monsters)
		{
			foreach (var s in m.skills)
			{
				// Example: attribute 3 gives 1 << 3 = 8, which is in EARTH's flags and in ALL's
				// 254.
				bool containsSkill = ((1 << s.attribute) & flagsFilter) != 0;
				if (containsSkill)
				{
					monsterDataList.Add(m);
					// Stops at the first matching skill, so a monster with several matching skills
					// is added once.
					break;
				}
			}
		}

		// DoSort also flips the stored order, so each filter change alternates the sort just as a
		// sort click does.
		DoSort();
	}



	#region UITableView

	private int OnTableViewNumberOfCells(UITableView2 tableView)
	{
		return monsterDataList.Count;
	}

	public GameObject OnTableViewCellAtIndex(UITableView2 tableView, int index)
	{
		GameObject cell = null;
		if (monsterDataList != null && index < monsterDataList.Count)
		{
			// Reuses a spare row queued by the table when one exists; otherwise a new row is
			// created from monsterPrefab.
			cell = tableView.dequeReusableTableViewCell("Default");
			if (cell == null)
			{
				cell = (GameObject)Instantiate(monsterPrefab);

			}
		}
		return cell;
	}

	void OnTableViewSelectCellAtIndex(UITableView2 tableView, int index, GameObject selectedCell)
	{
        if(isHoldUp)
        {
            return;
        }
		Debug.Log("OnTableViewSelectCellAtIndex ne");

		float cellOffset = 0;
		// Index of the row at the top of the view. Example: an offset of 260 divided by 125
		// truncates to 2.
		int atIndex = (int)(tableView.contentOffset.y / CELL_HEIGHT_NORMAL);
		MonsterStats selectedUserMonster = monsterDataList[index];

		selectedCell.GetComponent<DojoMonsterCellControl>().SetFocused(true);

		DoAddMonster(selectedUserMonster, selectedCell);

		// Tapping the top row snaps with an offset of 100; any other row snaps with 0.
		if (atIndex == index)
		{
			cellOffset = 100;
		}
		tableView.SnapToCell(index, cellOffset);
	}

	private GameObject OnTableViewUpdateCellAtIndex(UITableView2 tableview, int index, GameObject toUpdateCell)
	{

		DojoMonsterCellControl dojoMonsterCellControl = toUpdateCell.GetComponent<DojoMonsterCellControl>();
		// Rows are reused, so the old icons, tint, index and hold callback are reset here before
		// the new monster is drawn.
		dojoMonsterCellControl.ResetStatus();
		dojoMonsterCellControl.monsterIndex = index;
		dojoMonsterCellControl.holdCellAtIndex = OnHoldItem;
		MonsterStats monster = monsterDataList[index];
		// assign
		if (DevelopmentSettings.USE_LOCAL_RESOURCE)
		{
			Texture2D temp = Resources.Load("Monster_HeadShot/" + myUtil.getMonsterImageFromId(monster.monster_id)) as Texture2D;
			if (temp == null)
			{
				temp = Resources.Load("Default/headshot") as Texture2D;
			}
			dojoMonsterCellControl.avatar.mainTexture = temp;
			dojoMonsterCellControl.avatar.gameObject.SetActive(true);
			dojoMonsterCellControl.frame.gameObject.SetActive(false);
		}
		else
		{

			GUIHelper.SetTexture(dojoMonsterCellControl.avatar.gameObject, "Monster_HeadShot", monster.ResourceId, SetTexture.HeadShotPlaceHolder);
			dojoMonsterCellControl.avatar.gameObject.SetActive(true);
			dojoMonsterCellControl.frame.gameObject.SetActive(false);
		}
		int skillCount = monster.skills.Length;
		Texture2D defaultIcon = Resources.Load(DevelopmentSettings.GetDefaultResourcePath("skill")) as Texture2D;
		// Always fills five icon slots, so the row prefab needs at least five skill textures.
		// Skills past the fifth are not shown, and empty slots get a default icon.
		for (int i = 0; i < 5; i++)
		{
			if (DevelopmentSettings.USE_LOCAL_RESOURCE)
			{
				if (i < skillCount)
				{
					int skilltLevel = 0;
					Texture skilIcon = null;
					skilIcon = (Texture2D)Resources.Load("SkillIcons/" + myUtil.getSkillImageFromId(monster.skills[i].skill_id));
					if (skilIcon == null)
					{
						skilIcon = (Texture2D)Resources.Load("Default/skill");
					}
					skilltLevel = monster.skills[i].skill_level;
					dojoMonsterCellControl.skills[i].mainTexture = skilIcon;
				}
				else
				{
					dojoMonsterCellControl.skills[i].material.mainTexture = (Texture2D)Resources.Load("Default/skill");
				}
			}
			else
			{
				dojoMonsterCellControl.skills[i].mainTexture = defaultIcon;
				if (i < skillCount)
				{
					GUIHelper.SetTexture(dojoMonsterCellControl.skills[i].gameObject, "SkillIcons", monster.skills[i].ResourceId);
				}
				else
				{
					dojoMonsterCellControl.skills[i].mainTexture = SetTexture.SkillIconPlaceHolder;
				}
			}
		}

		// Check icons are redrawn from dictSelectedMonster, so team membership survives sorting,
		// filtering and row reuse.
		if (dictSelectedMonster.Values.Contains(monster.user_monster_id))
		{
			dojoMonsterCellControl.SetSelected(true);
		}
		else
		{
			dojoMonsterCellControl.SetSelected(false);
		}


		return toUpdateCell;
	}


	private float OnTableViewGetCellHeightAtIndex(UITableView2 tableView, int index)
	{
		return CELL_HEIGHT_NORMAL;
	}

	private float OnTableViewAnimateCellAtIndex(UITableView2 tableView, int index, GameObject animatedCell)
	{
		return CELL_HEIGHT_NORMAL;
	}

	private void OnTableBehaviorSelectedCell(UITableView2 tableView, UITableViewCell2 selectedCell, UITableViewCell2 lastSelectedCell)
	{
		MonsterStats selectedUserMonster = monsterDataList[selectedCell.cellIndex];

		if (lastSelectedCell != null)
		{
			lastSelectedCell.gameObject.GetComponent<DojoMonsterCellControl>().SetFocused(false);
		}

		DojoMonsterCellControl cellControl = selectedCell.gameObject.GetComponent<DojoMonsterCellControl>();
		cellControl.SetFocused(true);
	}

	private void OnTableViewDidScroll(UITableView2 tableView, Vector3 offset)
	{
	}

	private void OnTableViewSnapToCell(UITableView2 tableView, UITableViewCell2 cell)
	{
	}

	#endregion
}
