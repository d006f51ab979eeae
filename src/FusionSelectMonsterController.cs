/*
 * Drives the fusion screen's scrolling list, which shows either the player's monsters or a list of
 * skills. It backs a UITableView2 through delegates wired in Awake. ShowMonsters or ShowSkill sets
 * the mode, and every delegate checks it to choose the list, prefab and cell component. Cells are
 * dequeued by type, filled from MonsterStats or Skill, and read and write their selection through
 * the Fusion component on fusionController. Monster lists are filtered by skill-attribute bit
 * flags from the popup and ordered by a sort button that cycles its orders; each change rebuilds
 * mFilteredMonsters and calls ResetTableView, which reloads the table and focuses row 0 shortly
 * after. A long press opens a monster detail popup and blocks cell clicks until it hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FusionSelectMonsterController : MonoBehaviour
{
	#region Cell
	#region CELL
	/// <summary>
	/// Cell type keys. Each new cell is tagged with one, so dequeueReusableTableViewCell only hands
	/// back a cell built from the matching prefab.
	/// </summary>
	private const string CELL_TYPE_MONSTER = "TypeMonster";
	private const string CELL_TYPE_SKILL   = "TypeSkill";
	#endregion
	
	#region ENUM
	private enum CellStatus
	{
		Init,
		LoseFocus,
		FoCus,
	}
	#endregion
	
	public GameObject              prefabCell;
	public GameObject              prefabSkillCell;
	[HideInInspector]
	public int                     buttonAction;
	public UITableView2            tableView;
	public GameObject              textButtonObject;
	public GameObject              fusionController;
	private List<MonsterStats>     mMonsters;
	private bool                   inScroll;
	
	[HideInInspector]
	public bool canSelectMonster                          = true;
	private     float tableViewMomentum                   = 10.0f;
	/// <summary>
	/// Holds a FusionType value cast to int. Substance shows monsters, and any other value shows
	/// skills.
	/// </summary>
	public      int   mode                                = (int)FusionType.substance;
	/// <summary>
	/// Focus state is kept per table row index, not per monster, so after a reload an entry refers
	/// to whatever item now sits at that index.
	/// </summary>
	private Dictionary<int, CellStatus> cellStatus        = new Dictionary<int, CellStatus>();
	private List<MonsterStats>          mFilteredMonsters = new List<MonsterStats>();
	private List<Skill>                 listSkills        = new List<Skill>();
	private MyUtil                      myUtil = new MyUtil();
	/// <summary>
	/// Row height used for layout, for animation and for turning the scroll offset into a row
	/// index. ShowMonsters sets it to 191 and ShowSkill to 170.
	/// </summary>
	private int                         CELL_HEIGHT_NORMAL = 191;
	/// <summary>
	/// Set when a long press opens the detail popup. While it is true, cell clicks are ignored, and
	/// only HideDetailPopup clears it.
	/// </summary>
	private bool                        isHoldUp;
	#endregion
	
	#region SORT
	private enum SortValue
	{
		NEWEST = 1,
		STRONGEST = 2,
		WEAKEST = 3,
		LIMIT_BREAK = 4,
	}
	/// <summary>
	/// currentSortValue is the order in force; nextSortValue is the order the next press of the
	/// sort button applies.
	/// </summary>
	private SortValue	currentSortValue	= SortValue.STRONGEST;
	private SortValue	nextSortValue		= SortValue.STRONGEST;
	private const string SORT_NEWEST        = "NEWEST";
	private const string SORT_STRONGEST     = "STRONGEST";
	private const string SORT_LIMIT_BREAK   = "LIMIT BREAK";
	private const string SORT_WEAKEST       = "WEAKEST";
	public  GameObject   buttonSort;
	#endregion
	
	#region FILTER
	private const string FILTER_ALL		= "ALL";
	private const string FILTER_FIRE	= "FIRE";
	private const string FILTER_WATER	= "WATER";
	private const string FILTER_EARTH	= "EARTH";
	private const string FILTER_AIR		= "AIR";
	private const string FILTER_LIGHT	= "LIGHT";
	private const string FILTER_DARK	= "DARK";
	private const string FILTER_XTRA 	= "XTRA";
	
	/// <summary>
	/// Bit flags indexed by skill attribute: attribute n matches when bit 1 &lt;&lt; n is set, so
	/// attribute 1 gives 2 (FIRE) and attribute 7 gives 128 (XTRA).
	/// </summary>
	private const int SKILL_FIRE		= 2;
	private const int SKILL_WATER		= 4;
	private const int SKILL_EARTH		= 8;
	private const int SKILL_AIR	= 16;
	private const int SKILL_LIGHT		= 32;
	private const int SKILL_DARK		= 64;
	private const int SKILL_XTRA		= 128;
	/// <summary>
	/// ALL adds up to 254. Bit 0 is not part of it, so a skill with attribute 0 matches no filter,
	/// not even ALL.
	/// </summary>
	private const int SKILL_ALL		= SKILL_FIRE |
		SKILL_WATER |
			SKILL_EARTH |
		SKILL_AIR |
			SKILL_LIGHT |
			SKILL_DARK |
			SKILL_XTRA;
	
	/// <summary>
	/// The popup's last choice, reused by SwitchSort when it refilters.
	/// </summary>
	private string              currentFilter       = FILTER_ALL;
	public UIPopupList	popupFilter;
	
	/// <summary>
	/// Changes only when FilterUpdate accepts a filter name; ShowMonsters reuses this one rather
	/// than currentFilter.
	/// </summary>
	private string mCurrentFilter = string.Empty;
	/// <summary>
	/// Maps filter names to their flag. FilterUpdate ignores any name that is not a key here.
	/// </summary>
	private Dictionary<string, int> mDictFilterFlags = new Dictionary<string, int>();
	#endregion
	
	private void Awake()
	{
		// Dictionary.Add throws on a duplicate key, so these entries must be added only once per
		// instance.
		mDictFilterFlags.Add (FILTER_ALL, SKILL_ALL);
		mDictFilterFlags.Add (FILTER_AIR, SKILL_AIR);
		mDictFilterFlags.Add (FILTER_DARK, SKILL_DARK);
		mDictFilterFlags.Add (FILTER_EARTH, SKILL_EARTH);
		mDictFilterFlags.Add (FILTER_FIRE, SKILL_FIRE);
		mDictFilterFlags.Add (FILTER_LIGHT, SKILL_LIGHT);
		mDictFilterFlags.Add (FILTER_WATER, SKILL_WATER);
		mDictFilterFlags.Add (FILTER_XTRA, SKILL_XTRA);
		
		// Registers this controller as the table's data source and event handler. Nothing appears
		// until ShowMonsters or ShowSkill fills a list and reloads.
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
		
		// With FirstCellAlwaysSelected, the table reports focus changes through
		// OnTableBehaviorSelectedCell, which moves the Focus state and the expanded cell info.
		tableView.selectedBehaviourMode = UITableView2.TableViewBehaviourMode.FirstCellAlwaysSelected;
		tableView.tableViewBehaviorSelectedCell = OnTableBehaviorSelectedCell;
		
		popupFilter.onSelectionChange	+= OnSelectFilter;
		
		UIEventListener.Get(buttonSort).onClick     += SwitchSort;
	}
	
	#region TABLEVIEW DELEGATE METHOD IMPLEMENTATION
	public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index)
	{
		return CELL_HEIGHT_NORMAL;
	}
	
	/// <summary>
	/// Returns null when index is past the current list. Otherwise it returns a recycled cell of
	/// the mode's type, or a fresh instance of the matching prefab.
	/// </summary>
	public GameObject TableViewCellAtIndex(UITableView2 tableView, int index)
	{
		GameObject dequeCell = null;
		if(mode == (int)FusionType.substance)
		{
			if(mFilteredMonsters != null && index < mFilteredMonsters.Count)
			{
				dequeCell = tableView.dequeReusableTableViewCell(CELL_TYPE_MONSTER);
				if(dequeCell == null)
				{
					dequeCell = GameObject.Instantiate(prefabCell) as GameObject;
					// The added UITableViewCell2 carries the type key that later dequeue calls
					// match on.
					dequeCell.AddComponent<UITableViewCell2>().cellType = CELL_TYPE_MONSTER;
				}
			}
		}
		else
		{
			if(listSkills != null && index < listSkills.Count)
			{
				dequeCell = tableView.dequeReusableTableViewCell(CELL_TYPE_SKILL);
				if(dequeCell == null)
				{
					dequeCell = GameObject.Instantiate(prefabSkillCell) as GameObject;
					dequeCell.AddComponent<UITableViewCell2>().cellType = CELL_TYPE_SKILL;
				}
			}
		}
		return dequeCell;
	}
	
	/// <summary>
	/// Fills the cell for row index from mFilteredMonsters or listSkills, depending on mode, and
	/// returns the same object. A null or empty list leaves the cell untouched.
	/// </summary>
	public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int index, GameObject reusableCell)
	{
		if ((mFilteredMonsters == null && mode == (int)FusionType.substance) || (listSkills == null && mode == (int)FusionType.skill))
		{
			return reusableCell;
		}
		
		if(mode == (int)FusionType.substance)
		{
			if(mFilteredMonsters.Count == 0)
			{
				return reusableCell;
			}
			
			MonsterStats monsterModel = mFilteredMonsters[index];
			FusionMonsterCell monsterCell = reusableCell.GetComponent<FusionMonsterCell>();
			// The long-press handler is attached only once the MIX tutorial is complete, so the
			// detail popup cannot be opened from a cell before then.
			if(UserData.Instance.IsCompleteTutorial((int)GUIController.Place.MIX))
			{
				monsterCell.holdCellAtIndex = HoldCellAtIndex;
			}
			monsterCell.monsterIndex      = index;
			monsterCell.buttonAction      = buttonAction;
			
			monsterCell.monster           = monsterModel;
			monsterCell.fusionController  = fusionController;
			// In both branches a dead monster's icon is drawn with the greyscale shader.
			if(DevelopmentSettings.USE_LOCAL_RESOURCE)
			{
				ResourceManager.Load<Texture2D>(monsterModel.Icon, DevelopmentSettings.GetDefaultResourcePath("icon"), (url, data) =>
				{
					if(data != null)
					{
						if(monsterModel.IsDead)
						{
							monsterCell.avatar.shader = GUIHelper.GetGreyScaleShader();
						}
						else
						{
							monsterCell.avatar.shader = GUIHelper.GetTransparentColorShader();
						}
						monsterCell.avatar.mainTexture = data as Texture2D;
					}
				});
			}
			else
			{
				GUIHelper.SetTexture(monsterCell.avatar.gameObject, "Monster_HeadShot", monsterModel.ResourceId, SetTexture.HeadShotPlaceHolder, monsterModel.IsDead);
			}
			
			GUIHelper.SetMonsterRarity(monsterCell.stars, monsterModel.rarity);
			
			monsterCell.monsterName.text  = monsterModel.name;
        	monsterCell.level.text   = monsterModel.level + "/" +  monsterModel.max_level;
			monsterCell.hp.text      = monsterModel.hp.ToString();
			monsterCell.sp.text      = monsterModel.sp.ToString();
			
			// Selection is read from Fusion.selectedMonster on every fill, so a recycled cell
			// shows the state of its new row.
			monsterCell.isSelected        = fusionController.GetComponent<Fusion>().selectedMonster.Contains(monsterModel);
			monsterCell.SetButton();
			
			var skillLen 				= monsterModel.skills.Length;
			// Cells have five skill slots. A monster with three skills fills slots 0–2 and hides 3
			// and 4. A null entry inside the range leaves its slot as the recycled cell had it.
			for (int i=0; i<5; i++)
			{
				if(i < skillLen)
				{
					if(monsterModel.skills[i] != null)
					{
						if(DevelopmentSettings.USE_LOCAL_RESOURCE)
						{
							// The load callback runs after the loop has moved on, so it captures
							// this per-iteration copy. Capturing i directly would make every
							// callback see the final value 5.
							int skillIndex = i;
							ResourceManager.Load<Texture2D>(monsterModel.skills[i].Icon, DevelopmentSettings.GetDefaultResourcePath("skill"), (url, data) =>
							{
								if(data != null)
								{
									monsterCell.skills[skillIndex].gameObject.SetActive(true);
									monsterCell.skills[skillIndex].pivot = UIWidget.Pivot.Left;
									if(monsterModel.IsDead)
									{
										monsterCell.skills[skillIndex].shader = GUIHelper.GetGreyScaleShader();
									}
									else
									{
										monsterCell.skills[skillIndex].shader = GUIHelper.GetTransparentColorShader();
									}
									monsterCell.skills[skillIndex].mainTexture = data as Texture2D;
								}
							});
						}
						else
						{
							GUIHelper.SetTexture(monsterCell.skills[i].gameObject, "SkillIcons", monsterModel.skills[i].ResourceId, SetTexture.SkillIconPlaceHolder, monsterModel.IsDead);
							monsterCell.skills[i].gameObject.SetActive(true);
							monsterCell.skills[i].pivot = UIWidget.Pivot.Left;
						}
						int skillLevel = monsterModel.skills[i].skill_level;

						// A level of zero or below is shown as "?".
						monsterCell.level_skills[i].text 	= skillLevel>0 ? ""+skillLevel : "?";
						monsterCell.level_skills[i].color 	= GameResourceDictionary.getInstance().ColorFromSkillAttribute(monsterModel.skills[i].attribute);
						
						monsterCell.level_skills[i].enabled = true;
						monsterCell.level_progress_texture[i].enabled = true;
					}
					// Queued once per slot within the skill count, null entries included. Through
					// waitAFrameThenCallback, it turns the info and detail objects back on if the
					// cell is still active; RemoveCellInfo at the end of this method hides them in
					// this pass.
					SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(()=>
					{
						if(monsterCell.gameObject.activeSelf)
						{
							if(! monsterCell.monsterInfo.activeSelf)
							{
								monsterCell.monsterInfo.SetActive(true);
							}
							
							if(! monsterCell.monsterDetail.activeSelf)
							{
								monsterCell.monsterDetail.SetActive(true);
							}
						}
					});
				}
				else
				{
					monsterCell.skills[i].gameObject.SetActive(false);
					monsterCell.level_skills[i].enabled = false;
					monsterCell.level_progress_texture[i].enabled = false;
				}
			}
		}
		else
		{
			if(listSkills.Count == 0)
			{
				Debug.Log("== NULL ==");
				return reusableCell;
			}
			Skill skillModel = listSkills[index];
			FusionSkillCell skillCell   = reusableCell.GetComponent<FusionSkillCell>();
			
			skillCell.buttonAction      = buttonAction;
			skillCell.skill            	= skillModel;
			skillCell.fusionController	= fusionController;
			// A range of 0 shows the "all" target sprite; any other range shows "one".
			skillCell.target.spriteName = (skillModel.range == 0) ? "all" : "one";
			if(DevelopmentSettings.USE_LOCAL_RESOURCE)
			{
				ResourceManager.Load<Texture2D>(skillModel.Icon, DevelopmentSettings.GetDefaultResourcePath("skill"), (url, data) =>
				{
					if(data != null)
					{
						Texture tex = data as Texture2D;
						skillCell.activeSkillImage.mainTexture = tex;
					}
				});
			}
			else
			{
				GUIHelper.SetTexture(skillCell.activeSkillImage.gameObject, "SkillIcons", skillModel.ResourceId, SetTexture.SkillIconPlaceHolder);
			}
			
			skillCell.activeSkillName.text = skillModel.skill_name;
			skillCell.activeLV.text = skillModel.skill_level.ToString();
			skillCell.activeSP.text = skillModel.sp.ToString();
			skillCell.activeDescription.text = skillModel.description;
			
			skillCell.skillType.spriteName = skillModel.SpriteSkillType;
			skillCell.skillType.gameObject.SetActive (true);
			
			GUIHelper.SetUITexture(skillCell.skillStatusEffect.gameObject, skillModel.TextureSkillEffect, Vector3.one * 50.0f, false, false);
			skillCell.skillStatusEffect.gameObject.SetActive(true);
			
			skillCell.isSelected = fusionController.GetComponent<Fusion>().selectedSkill.Contains(skillModel);
			skillCell.SetButton();
			
			// The gesture hint is loaded synchronously from Resources by path. A missing or
			// non-texture asset yields null through the as cast.
			skillCell.skillGesture.mainTexture = Resources.Load(skillModel.SkillHint) as Texture2D;
		}
		// Collapses any expanded info on the refilled cell, so only the cell focused through
		// DisplayCellInfo shows it.
		RemoveCellInfo(reusableCell);
		
		return reusableCell;
	}
	
	/// <summary>
	/// Count for the active mode. Both lists start empty, so this is 0 before anything is shown.
	/// </summary>
	public int TableViewNumberOfCells(UITableView2 tableView)
	{
		if(mode == (int)FusionType.substance)
		{
			return mFilteredMonsters.Count;
		}
		else
		{
			return listSkills.Count;
		}
	}
	#endregion
	
	#region CELL EVENTS
	#region HOLD CELL AT INDEX
	/// <summary>
	/// Called by monster cells on long press. Setting isHoldUp first keeps
	/// TableViewClickCellAtIndex from toggling selection while the popup is up.
	/// </summary>
	public void HoldCellAtIndex(int index)
	{
		isHoldUp = true;
		DisplayDetailPopup(index);
	}
	#endregion
	
	#region ANIMATING CELL AT INDEX
	public float TableViewAnimateCellAtIndex(UITableView2 tableView, int index, GameObject animatedCell)
	{
		return CELL_HEIGHT_NORMAL;
	}
	#endregion
	
	#region SELECT CELL VIEW
	/// <summary>
	/// Toggles the clicked row in the Fusion selection, unless buttonAction is DO_NOTHING, then
	/// snaps the table to that row.
	/// </summary>
	public void TableViewClickCellAtIndex(UITableView2 tableView, int index, GameObject clickedCell)
	{
		if(isHoldUp)
		{
			return;
		}		
		Debug.Log("TableViewClickCellAtIndex = " + index);
		float delay = 0;
		if(buttonAction != (int)FCAction.DO_NOTHING)
		{
			Fusion fusion                           = fusionController.GetComponent<Fusion>();
			if(mode == (int)FusionType.substance)
			{
				MonsterStats   monsterModel        = mFilteredMonsters[index];
				// For an already selected monster, DO_SOURCE_MATERIAL deselects it and redraws the
				// button. Any other action calls removeMonster and leaves the cell's button as it
				// was.
				if(fusion.selectedMonster.Contains(monsterModel))
				{
					if(buttonAction == (int)FCAction.DO_SOURCE_MATERIAL)
					{
						fusion.deSelectMonster(monsterModel);
						var cell                        = clickedCell.GetComponent<FusionMonsterCell>();
						cell.isSelected                 = false;
						cell.SetButton();
					}
					else
					{
						fusion.removeMonster(monsterModel);
					}
					
				}
				else
				{
					fusion.selectMonster(monsterModel);
					var cell                        = clickedCell.GetComponent<FusionMonsterCell>();
					cell.isSelected                 = true;
					cell.SetButton();
				}
			}
			else
			{
				FusionSkillCell  skillCell  = clickedCell.GetComponent<FusionSkillCell>();
				Skill            skillModel = listSkills[index];
				if(fusion.selectedSkill.Contains(skillModel))
				{
					if(buttonAction == (int)FCAction.DO_SOURCE_MATERIAL)
					{
						fusion.deSelectSkill(skillModel);
						skillCell.isSelected        = false;
						skillCell.SetButton();
					}
					else
					{
						fusion.removeSkill(skillModel);
						skillCell.isSelected        = false;
						skillCell.SetButton();
					}
				}
				else
				{
					// At most five skills can be selected. Trying to add a sixth shows a message
					// and returns before the snap.
					if (fusion.selectedSkill.Count >= 5)
					{
						MessageBox.Show ("Error", LocalizationText.GetText ("NUMBER_OF_SKILLS_REACH_LIMIT"));
						return;
					}
					

					{
						fusion.selectSkill (skillModel, skillCell.activeSkillImage.mainTexture);
						skillCell.isSelected = true;
						skillCell.SetButton ();
					}
				}
			}
		}
		// Converts the scroll offset into the top row index; for example, offset 382 with height
		// 191 gives row 2. Clicking the row already at the top passes a delay of 100 to
		// SnapToCell; otherwise the delay is 0.
		int currentCellIndex = (int)(tableView.contentOffset.y/CELL_HEIGHT_NORMAL);
		if(currentCellIndex == index)
		{
			delay = 100;
		}
		tableView.SnapToCell(index, delay);
	}
	#endregion
	
	#region SCROLL
	/// <summary>
	/// Any scroll marks inScroll; only the end of a drag clears it.
	/// </summary>
	public void TableViewDidScroll(UITableView2 tableView, Vector3 offset)
	{
		inScroll = true;
	}
	
	public void TableViewOnDragFinished()
	{
		inScroll = false;
	}
	
	#endregion
	
	#region SNAP
	public void TableViewSnapedToCell(UITableView2 tableView, UITableViewCell2 cell)
	{
		
	}
	#endregion
	
	#region ON BEHAVIOR SELECTED CELL
	/// <summary>
	/// The previous cell loses focus and collapses before the new one gains focus and expands.
	/// Either may be null.
	/// </summary>
	public void OnTableBehaviorSelectedCell(UITableView2 tableView, UITableViewCell2 cell, UITableViewCell2 lastSelectedCell)
	{
		if(lastSelectedCell != null)
		{
			SetCellStatus(lastSelectedCell.cellIndex, CellStatus.LoseFocus);
			DisplayCellInfo(lastSelectedCell.gameObject, false);
		}
		if(cell != null)
		{
			SetCellStatus(cell.cellIndex, CellStatus.FoCus);
			DisplayCellInfo(cell.gameObject, true);
		}
	}
	
	private void SetCellStatus(int index, CellStatus status)
	{
		if(cellStatus.ContainsKey(index))
		{
			cellStatus[index] = status;
		}
		else
		{
			cellStatus.Add(index, status);
		}
	}
	
	private CellStatus GetCellStatus(int index)
	{
		// Indices that were never stored read as LoseFocus.
		return (cellStatus.ContainsKey(index))? cellStatus[index] : CellStatus.LoseFocus;
	}
	
	private void RemoveAllCellDetail()
	{
		// The matches are copied into a list first, so the dictionary is not changed while the
		// query over it is still enumerating. This local shadows the field, hence this.cellStatus.
		List<KeyValuePair<int, CellStatus>> cellStatus = this.cellStatus.Where(p => p.Value == CellStatus.FoCus).ToList();
		if(cellStatus.Count > 0)
		{
			cellStatus.ForEach(p => SetCellStatus(p.Key, CellStatus.LoseFocus));
		}
	}
	#endregion
	
	#region CELL DETAIL
	/// <summary>
	/// Subscribed in DisplayDetailPopup. It unsubscribes itself first, so each show adds exactly
	/// one handler. The overlay is hidden in any state; the rest only runs if FusionState is still
	/// current.
	/// </summary>
	public void HideDetailPopup(Popup popup)
	{
		popup.OnHide -= this.HideDetailPopup;
		
		ViewsManager.Instance.HideOverlayBackground(false);
		
		if(State.currentState != FusionState.Instance)
		{
			return;
		}
		
		isHoldUp = false;
		
		if (tableView != null)
		{
			tableView.enabled = true;
		}
		// During the tutorial, scrolling stays off while mix is not unlocked (a null status or mix
		// <= 0). Otherwise, in or out of the tutorial, it is turned back on only for the home
		// fusion type with the MIX tutorial complete.
		if (UserData.Instance.IsTutorial) 
		{	
			if (UserData.Instance.unlockedStatus == null || (UserData.Instance.unlockedStatus != null && UserData.Instance.unlockedStatus.mix <= 0)) 
			{
				fusionController.GetComponent<Fusion>().scroller.EnableScroll = false;
			} else 
			{
				if (fusionController.gameObject.GetComponent<Fusion>().fusionType == FusionType.home &&
				    UserData.Instance.IsCompleteTutorial((int)GUIController.Place.MIX)) 
				{
					fusionController.GetComponent<Fusion>().scroller.EnableScroll = true;
				}
			}
		} else {
			if (fusionController.gameObject.GetComponent<Fusion>().fusionType == FusionType.home &&
			    UserData.Instance.IsCompleteTutorial((int)GUIController.Place.MIX)) 
			{
				fusionController.GetComponent<Fusion>().scroller.EnableScroll = true;
			}
		}
		
	}
	
	#region OPEN POPUP DISPLAY MONSTER DETAIL
	/// <summary>
	/// Opens the SkillPopup for the monster at index in mFilteredMonsters. The index must be a
	/// valid filtered row, and that row's cell must still be in the table for GetCellWithIndex at
	/// the end.
	/// </summary>
	public void DisplayDetailPopup(int index)
	{
		MonsterStats monster = mFilteredMonsters[index];
		
		SkillPopup detailPopup = ViewsManager.Instance.GetController<SkillPopup>(GUIController.GUIType.NONE);
		
		Vector3 d = detailPopup.transform.localPosition;
		// Moves the popup to z = -500 before it is shown.
		d.z = -500f;
		detailPopup.transform.localPosition = d;
		
		if (monster != null)
		{
			// Clears the current input axes so the press that opened the popup does not carry
			// over.
			Input.ResetInputAxes();
			
			// If the popup is already open, this returns before OnHide is subscribed a second
			// time.
			if (detailPopup.gameObject.activeSelf)
			{
				return;
			}
			
			// Touch stays locked until the Popup calls readyCallback.
			detailPopup.LockTouch(true);
			
			Popup p = detailPopup.gameObject.GetComponent<Popup>();
			
			p.OnHide += this.HideDetailPopup;
			p.readyCallback = () => 
			{
				detailPopup.LockTouch(false);
			};
			
			detailPopup.gameObject.SetActive(true);
			ViewsManager.Instance.ShowOverlayBackground(true, false);
			
			// Outer page scrolling (home type only) and the table are disabled while the popup is
			// open; HideDetailPopup re-enables them.
			if (fusionController.gameObject.GetComponent<Fusion>().fusionType == FusionType.home)
			{
				fusionController.GetComponent<Fusion>().scroller.EnableScroll = false;
			}
			
			if (tableView != null)
			{
				tableView.enabled = false;
			}
			
			detailPopup.ShowPopup(monster, false);
		}
		detailPopup.LockTouch(true);
		if(DevelopmentSettings.USE_LOCAL_RESOURCE)
		{
			ResourceManager.Load<Texture2D>(monster.LargeIcon, DevelopmentSettings.GetDefaultResourcePath("monster"), (url, data) =>
			                     {
				if(data != null)
				{
					detailPopup.SetMonsterTexture(data as Texture2D);
				}
			});
		}
		else
		{
			GUIHelper.SetTexture(detailPopup.monsterImage.gameObject, "Monster", monster.ResourceId, SetTexture.MonsterPlaceHolder);
		}
		// The popup's skill icons are taken from the slots of the row's cell.
		detailPopup.SetSkillTexture(tableView.GetCellWithIndex(index).GetComponent<FusionMonsterCell>().skills.ToArray());
	}
	#endregion
	#endregion
	/// <summary>
	/// Focusing calls UpdateCellUI(true) and then Focus; unfocusing only calls LoseFocus. The
	/// component is chosen by mode, and a cell without it is ignored.
	/// </summary>
	public void DisplayCellInfo(GameObject cell, bool isFocusCell = false)
	{
		if(cell == null)
		{
			return;
		}
		
		if(mode == (int)FusionType.substance)
		{
			var monsterCell = cell.GetComponent<FusionMonsterCell>();
			if(monsterCell != null)
			{
				if(isFocusCell)
				{
					monsterCell.UpdateCellUI(true);
					monsterCell.Focus();
				}
				else
				{
					monsterCell.LoseFocus();
				}
			}
		}
		else
		{
			var skillCell = cell.GetComponent<FusionSkillCell>();
			if(skillCell != null)
			{
				if(isFocusCell)
				{
					skillCell.UpdateCellUI(true);
					skillCell.Focus();
				}
				else
				{
					skillCell.LoseFocus();
				}
			}
		}
	}
	
	/// <summary>
	/// Collapses the info on a cell. Returns false for a null cell or an inactive monster cell, and
	/// true otherwise, including when the info was already hidden.
	/// </summary>
	private bool RemoveCellInfo(GameObject cell)
	{
		if(cell == null)
		{
			return false;
		}
		
		if(mode == (int)FusionType.substance)
		{
			var monsterCell = cell.GetComponent<FusionMonsterCell>();
			if(monsterCell != null)
			{
				if(monsterCell.monsterInfo.activeSelf == false)
				{
					return true;
				}
				if(monsterCell.gameObject.activeSelf == false)
				{
					return false;
				}
				monsterCell.SetDisplayMonsterInfo(false);
				monsterCell.UpdateCellUI(false);
				
			}
		}
		else
		{
			var skillCell = cell.GetComponent<FusionSkillCell>();
			if(skillCell != null)
			{
				if(skillCell.skillInfo.activeSelf == false)
				{
					return true;
				}
				skillCell.SetDisplaySkillInfo(false);
				skillCell.UpdateCellUI(false);
			}
		}
		return true;
	}
	
	#region UPDATE NUMBER OF MONSTERS
	/// <summary>
	/// Writes "shown/total" to Fusion's counter; for example, 12 of 40 monsters left after
	/// filtering gives "12/40". Shows "-/-" before any list is set.
	/// </summary>
	public void UpdateMonsterNumber()
	{
		if(mMonsters == null)
		{
			fusionController.gameObject.GetComponent<Fusion>().numberOfMonsters.text = "-/-";
		}
		else
		{
			fusionController.gameObject.GetComponent<Fusion>().numberOfMonsters.text = ((mFilteredMonsters == null)? 0 : mFilteredMonsters.Count) + "/" + mMonsters.Count;
		}
	}
	#endregion
	
	/// <summary>
	/// The counter is refreshed only when the scroller's current page equals the home index. After
	/// the reload, row 0 is focused 0.1 seconds later, unless the state has left fusion or the
	/// Fusion object is inactive.
	/// </summary>
	private void ResetTableView()
	{
		if(fusionController.gameObject.GetComponent<Fusion>().scroller.CurrentPage == (int)FusionType.home)
		{
			UpdateMonsterNumber();
		}
		
		tableView.Reload();
		SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
		{
			if (State.currentState != FusionState.Instance)
			{
				return;
			}

			if (!fusionController.GetComponent<Fusion>().gameObject.activeSelf)
			{
				return;
			}
			if(tableView.numberOfCells > 0)
			{
				if(tableView.GetCellWithIndex(0) != null)
				{
					if (tableView == null)
					{
						return;
					}
					SetCellStatus(0, CellStatus.FoCus);
					DisplayCellInfo(tableView.GetCellWithIndex(0).gameObject, true);
				}
			}
		}, 0.1f);
	}
	#endregion
	
	#region FILLTERING
	/// <summary>
	/// Rebuilds the filtered list and then reapplies the current order, since FilterUpdate keeps
	/// the order of mMonsters.
	/// </summary>
	public void OnSelectFilter(string filter)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
		
		currentFilter = filter;
		FilterUpdate(filter);
		switch(currentSortValue)
		{
			case SortValue.NEWEST:
				mFilteredMonsters = mFilteredMonsters.OrderByDescending(x => x.addtime).ToList();
				break;
			case SortValue.STRONGEST:
				mFilteredMonsters = mFilteredMonsters.OrderByDescending(x => x.strength).ToList();
				break;
			case SortValue.WEAKEST:
				mFilteredMonsters = mFilteredMonsters.OrderBy(x => x.strength).ToList();
				break;
			case SortValue.LIMIT_BREAK:
				// Keeps only limit-breakable monsters. Every kept key is the same and OrderBy is
				// stable, so they stay in their previous order.
				mFilteredMonsters = mFilteredMonsters.Where(x => x.limit_breakable).OrderBy(x => x.limit_breakable).ToList();
				break;
		}
		ResetTableView();
	}
	
	#region UPDATE
	/// <summary>
	/// Rebuilds mFilteredMonsters in place from mMonsters, with an empty name meaning ALL. A null
	/// mMonsters or an unknown name returns early and leaves the previous contents.
	/// </summary>
	private void FilterUpdate(string filter)
	{
		if (filter == string.Empty)
		{
			filter = FILTER_ALL;
		}
		
		if(mMonsters == null)
		{
			return;
		}
		
		if (!mDictFilterFlags.ContainsKey(filter))
		{
			return;
		}
		
		mCurrentFilter = filter;
		
		mFilteredMonsters.Clear();
		
		int filterFlag = mDictFilterFlags[filter];
		
		foreach (var monster in mMonsters)
		{
			// In home fusion with the limit-break order, monsters that cannot limit-break are
			// dropped here.
			if (this.fusionController != null && fusionController.GetComponent<Fusion>().fusionType == FusionType.home && currentSortValue == SortValue.LIMIT_BREAK)
			{
				if (!monster.limit_breakable)
				{
					continue;
				}
			}
			
			foreach (var skill in monster.skills)
			{
				// Shift binds tighter than &, so this is (1 << attribute) & filterFlag. The first
				// matching skill adds the monster once and stops the inner loop.
				bool isFoundSkill = (1 << skill.attribute & filterFlag) != 0;
				
				if (isFoundSkill)
				{
					mFilteredMonsters.Add(monster);
					break;
				}
			}
		}
	}
	#endregion
	#endregion
	
	#region SORTING
	/// <summary>
	/// Applies the queued order, refilters (FilterUpdate already sees the new currentSortValue),
	/// sorts, sets the label and queues the next order. The cycle is NEWEST, STRONGEST, WEAKEST,
	/// LIMIT_BREAK, then back to NEWEST.
	/// </summary>
	private void SwitchSort(GameObject buttonSortObj)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
		
		currentSortValue	= nextSortValue;
		List<MonsterStats> sorted = new List<MonsterStats>();
		UILabel	labelButton	= textButtonObject.GetComponent<UILabel>();
		FilterUpdate(currentFilter);
		
		// Outside home fusion, limit-break falls back to NEWEST, so the cycle there is NEWEST,
		// STRONGEST, WEAKEST.
		if (fusionController != null && fusionController.GetComponent<Fusion>().fusionType != FusionType.home && currentSortValue == SortValue.LIMIT_BREAK)
		{
			currentSortValue = SortValue.NEWEST;
		}
		
		switch(currentSortValue)
		{
			case SortValue.NEWEST:
				labelButton.text	= SORT_NEWEST;
				nextSortValue		= SortValue.STRONGEST;
				sorted = mFilteredMonsters.OrderByDescending(x => x.addtime).ToList();
				break;
			case SortValue.STRONGEST:
				labelButton.text	= SORT_STRONGEST;
				nextSortValue		= SortValue.WEAKEST;
				sorted = mFilteredMonsters.OrderByDescending(x => x.strength).ToList();
				break;
			case SortValue.WEAKEST:
				labelButton.text	= SORT_WEAKEST;
				nextSortValue		= SortValue.LIMIT_BREAK;
				sorted = mFilteredMonsters.OrderBy (x => x.strength).ToList ();
				break;
			case SortValue.LIMIT_BREAK:
				labelButton.text	= SORT_LIMIT_BREAK;
				nextSortValue		= SortValue.NEWEST;
				sorted = mFilteredMonsters.Where (x => x.limit_breakable).OrderBy (x => x.limit_breakable).ToList ();
				break;
		}
		
		mFilteredMonsters	= sorted;

		ResetTableView();
	}
	#endregion
	
	#region SHOW
	/// <summary>
	/// Switches to monster mode and resets the order to NEWEST, with STRONGEST next. FilterUpdate
	/// keeps mMonsters' order, so the filtered list starts in that order under the last accepted
	/// filter.
	/// </summary>
	public void ShowMonsters(List<MonsterStats> _monsters)
	{
		mode = (int)FusionType.substance;
		
		CELL_HEIGHT_NORMAL = 191;
		UILabel labelButton	= textButtonObject.GetComponent<UILabel>();
		labelButton.text	= SORT_NEWEST;
		currentSortValue	= SortValue.NEWEST;
		nextSortValue       = SortValue.STRONGEST;
		
		if (!UserData.Instance.IsCompleteTutorial((int)GUIController.Place.MIX))
		{
			// Before the MIX tutorial is complete, monsters are ordered by updttime; after it, by
			// addtime. Both orders put the newest first.
			mMonsters		= _monsters.OrderByDescending( x => x.updttime).ToList();
		} 
		else 
		{
			mMonsters		= _monsters.OrderByDescending( x => x.addtime).ToList();
		}
		if(mMonsters != null)
		{
			FilterUpdate(mCurrentFilter);
		}
		ResetTableView();

	}

	/// <summary>
	/// Copies the array into listSkills, replacing its contents, and sets the skill row height and
	/// a clip range of 570.
	/// </summary>
	public void ShowSkill(Skill[] skills)
	{
		// Any mode other than substance takes the skill branches.
		mode = (int)FusionType.skill;
		CELL_HEIGHT_NORMAL = 170;
		
		tableView.setClipRange(570f);
		
		listSkills.Clear();
		foreach (var skill in skills)
		{
			listSkills.Add(skill);
		}
		SkillUpdate();
		
		ResetTableView();
	}

	public void ShowSkill(List<Skill> skills)
	{
		mode = (int)FusionType.skill;
		CELL_HEIGHT_NORMAL = 170;
		
		tableView.setClipRange(570f);
		
		// Adopts the caller's list without copying, so a later call to the array overload clears
		// that same list.
		listSkills = skills;
		SkillUpdate();
		
		ResetTableView();
	}

	
	#endregion
	
	#region UPDATE
	/// <summary>
	/// Only reloads the table through ResetTableView; skill lists get no filtering or sorting.
	/// </summary>
	private void SkillUpdate()
	{
		ResetTableView();
	}
	#endregion
}
