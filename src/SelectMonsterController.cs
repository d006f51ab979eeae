/*
 * Shows a filterable, sortable list of monsters in a UITableView2 and reports a tapped monster
 * through didSelectMonster. Awake wires the table's data-source callbacks, the filter popup and
 * the sort button; ShowMonsters stores the full list one frame later, rebuilds the filtered list
 * and reloads the table. FilterUpdate keeps monsters with at least one skill whose attribute bit
 * is in the chosen mask, then re-sorts, and each filter or sort change ends in ResetTableView.
 * Holding a cell opens a skill popup for that monster, while tapping tweens its background to
 * white and then calls didSelectMonster.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class SelectMonsterController : MonoBehaviour {
	public delegate void DidSelectMonster(MonsterStats monster, GameObject sender);
	public delegate bool MonsterCanShow(MonsterStats monster);

	public DidSelectMonster didSelectMonster;
	public MonsterCanShow monsterCanShow;

	public UITableView2 tableView;
	/// <summary>
	/// Set by the first ResetTableView so the clip range is computed from botDummy only once.
	/// </summary>
	private bool calculatedTableSize = false;
	
	public GameObject botDummy;
	public UILabel numberMonsters;
	public GameObject prefabCell;
	public Texture2D texSkillDefault;
	
	private const string FILTER_ALL = "ALL";
    private const string FILTER_FIRE = "FIRE";
    private const string FILTER_WATER = "WATER";
    private const string FILTER_EARTH = "EARTH";
    private const string FILTER_AIR = "AIR";
    private const string FILTER_LIGHT = "LIGHT";
    private const string FILTER_DARK = "DARK";
    private const string FILTER_XTRA = "XTRA";
    /// <summary>
    /// Bit n matches a skill whose attribute is n, so attributes 1 to 7 map to these flags;
    /// SKILL_ALL covers all seven, and bit 0 is in no filter.
    /// </summary>
    private const int SKILL_FIRE = 1 << 1;
    private const int SKILL_WATER = 1 << 2;
    private const int SKILL_EARTH = 1 << 3;
    private const int SKILL_AIR = 1 << 4;
    private const int SKILL_LIGHT = 1 << 5;
    private const int SKILL_DARK = 1 << 6;
    private const int SKILL_XTRA = 1 << 7;
    private const int SKILL_ALL = SKILL_FIRE | SKILL_WATER | SKILL_EARTH | SKILL_AIR | SKILL_LIGHT | SKILL_DARK | SKILL_XTRA;
	
	public UIPopupList popupFilter;
	/// <summary>
	/// Maps the popup's option strings to skill masks; FilterUpdate ignores any string not found
	/// here.
	/// </summary>
	private Dictionary<string, int> mDictFilterFlags = new Dictionary<string, int>();
	
	public GameObject buttonSort;
	public enum SortColumn { Strength, Newest }
	public SortColumn sortColumn = SortColumn.Strength;
	
	// Cell
	enum CellStatus
    {
        FullDetail = 0,     // cell already loaded complete detail
        NoDetail = 1,       // not load detail yet
        ShowDetail = 2,     // mark status as ready to load detail
        RemoveDetail = 3    // mark status as ready to remove detail after th cell out of screen
    }
    Dictionary<int, CellStatus> cellStatus = new Dictionary<int, CellStatus>();
    const int CELL_HEIGHT_NORMAL = 185;
    
    // Monster
	private List<MonsterStats> mMonsters;
	private List<MonsterStats> mFilteredMonsters = new List<MonsterStats>();
	private string mCurrentFilter = string.Empty;
	
    private bool inScroll = false;
    
    // Slider
    public UISlider slider;
    public GameObject thumb;
    
    void Awake()
    {
        tableView.tableViewCellAtIndex += TableViewCellAtIndex;
        tableView.tableViewNumberOfCells += TableViewNumberOfCells;
        tableView.tableViewUpdateCellAtIndex += TableViewUpdateCellAtIndex;
        tableView.tableViewGetCellHeightAtIndex += TableViewGetCellHeightAtIndex;
        
        // Disable slider for now
        slider.gameObject.SetActive(false);
        tableView.slider = slider;
        
		mDictFilterFlags.Add(FILTER_ALL, SKILL_ALL);
		mDictFilterFlags.Add(FILTER_AIR, SKILL_AIR);
		mDictFilterFlags.Add(FILTER_DARK, SKILL_DARK);
		mDictFilterFlags.Add(FILTER_EARTH, SKILL_EARTH);
		mDictFilterFlags.Add(FILTER_FIRE, SKILL_FIRE);
		mDictFilterFlags.Add(FILTER_LIGHT, SKILL_LIGHT);
		mDictFilterFlags.Add(FILTER_WATER, SKILL_WATER);
		mDictFilterFlags.Add(FILTER_XTRA, SKILL_XTRA);
		popupFilter.onSelectionChange = OnSelectFilter;
		
		UIEventListener.Get(buttonSort).onClick = _Sort;
    }
    
    public void ShowMonsters(List<MonsterStats> _monsters)
	{
		// Until this callback runs, mMonsters can still be null, and OnSelectFilter returns early.
		SimpleWaitAFrameThenCallback.instance.waitAFrameThenCallback(() => {
			mMonsters = _monsters;
			// FilterUpdate skips a filter equal to the current one, so the current filter is cleared
			// first to rebuild the filtered list from the new monsters.
			mCurrentFilter = string.Empty;
			FilterUpdate(FILTER_ALL);
			
			ResetTableView();
		});
	}
	
	public int TableViewNumberOfCells(UITableView2 tableView)
    {
        return mFilteredMonsters.Count;
    }
	
    public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index)
    {
        return CELL_HEIGHT_NORMAL;
    }

    private void _Sort(GameObject go)
	{
		int column = (int)sortColumn;
		// Cycles Strength (0) to Newest (1) and back, the % 2 matching the enum's two members.
		sortColumn = (SortColumn)((++column) % 2);
		
		SortBy(sortColumn);
		
   		ResetTableView();
	}
	
	private void SortBy(SortColumn column)
	{
		if(column == SortColumn.Strength)
		{
			// Null entries sort as 0; OrderByDescending is stable, so ties keep their filter
			// order.
			mFilteredMonsters = mFilteredMonsters.OrderByDescending(x => x == null ? 0 : x.strength).ToList();
		}
		else
		{
			mFilteredMonsters = mFilteredMonsters.OrderByDescending(x => x == null ? 0 : x.addtime).ToList();
		}
		
		if (DevelopmentSettings.IsDebug) {
			foreach (MonsterStats monster in mFilteredMonsters) {
				Debug.Log("monster id " + monster.monster_id + " upttime " + monster.updttime + " strength " + monster.strength);
			}
		}
		
		// The button label shows the active column in upper case, e.g. STRENGTH.
		GUIHelper.SetUILabel(buttonSort, sortColumn.ToString().ToUpper(), true);
	}
    
    public GameObject TableViewCellAtIndex(UITableView2 tableView, int index)
    {
        GameObject cell = null;        
        // Returns null for an index past the filtered list; new cells get the OnHoldDetection that
        // TableViewUpdateCellAtIndex reads.
        if (mFilteredMonsters != null && index < mFilteredMonsters.Count) {
            cell = tableView.dequeReusableTableViewCell("Default");
            if (cell == null)
            {
                cell = GameObject.Instantiate(prefabCell) as GameObject;
                cell.AddComponent<OnHoldDetection>();
            }
        }
        return cell;
    }

    /// <summary>
    /// Binds a cell to mFilteredMonsters[index]; both handlers are replaced on every update, so a
    /// reused cell acts only for its latest monster.
    /// </summary>
    public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int index, GameObject reusableCell)
    {
        if (mFilteredMonsters == null || mFilteredMonsters.Count == 0) {
            return reusableCell;
        }
        
        MonsterStats monsterModel = mFilteredMonsters[index];
        
        SelectMonsterCell monsterCell = reusableCell.GetComponent<SelectMonsterCell>();
        monsterCell.ShowMonsterDetail(monsterModel, texSkillDefault);
        
        OnHoldDetection onHoldDetection = reusableCell.GetComponent<OnHoldDetection>();
        
        // The hold handler looks the monster up by index when it fires, while the click handler
        // uses the model captured here.
        onHoldDetection.onHold = obj => {
            this.DisplayDetailPopup(index);
        };
        
        onHoldDetection.onClick = obj => {
        	TweenColor tween = TweenColor.Begin(monsterCell.background.gameObject, 0.25f, Color.white);
			tween.onFinished = tw => {
				// Runs only after the 0.25 s tween finishes, passing this controller's GameObject
				// as sender.
				didSelectMonster(monsterModel, gameObject);
			};
        };
        
        return reusableCell;
    }
    
    public void OnSelectFilter(string filter) {
        // Before ShowMonsters has run there is nothing to filter.
        if (mMonsters == null)
		{
			return;
		}
		
		FilterUpdate(filter);
		
		ResetTableView();
    }
    
    private void FilterUpdate(string filter) {
		// Reselecting the current filter or passing an unknown name leaves the list and its order
		// unchanged.
		if (filter == mCurrentFilter)
		{
			return;
		}
		
		if (mDictFilterFlags.ContainsKey(filter) == false)
		{
			return;
		}
		
		mCurrentFilter = filter;
		
		mFilteredMonsters.Clear();
		
		int flag = mDictFilterFlags[filter];
		
		// A monster is added once, at its first matching skill; e.g. FIRE (mask 2) keeps a monster
		// with an attribute-1 skill since 1<<1 & 2 is nonzero.
		foreach (MonsterStats monster in mMonsters)
		{
			foreach (Skill skill in monster.skills)
			{
				bool match = ((1<<skill.attribute & flag) != 0);
				
				if (match)
				{
					mFilteredMonsters.Add(monster);
					break;
				}
			}
		}
		
		// Re-sorts by the active column so a new filter keeps the chosen order.
		SortBy(sortColumn);
	}
	
	/// <summary>
	/// Undoes what DisplayDetailPopup set up: hides the overlay and unhooks this handler and the
	/// ready callback.
	/// </summary>
	public void HideDetailPopup(Popup popup)
	{
		ViewsManager.Instance.HideOverlayBackground(false);

		popup.OnHide -= HideDetailPopup;
		popup.readyCallback = null;
	}
	
	private void DisplayDetailPopup(int index)
	{	
		MonsterStats monsterData = mFilteredMonsters[index];
		SkillPopup skillPopup = ViewsManager.Instance.GetController<SkillPopup>(GUIController.GUIType.NONE);
		
		if (monsterData != null)
		{
			
			Input.ResetInputAxes();
			
			// A popup that is already visible is left as it is.
			if (skillPopup.gameObject.activeSelf) {
				return;
			}
			// Touch stays locked until the popup reports ready through readyCallback.
			skillPopup.LockTouch(true);
			
			Popup popup = skillPopup.gameObject.GetComponent<Popup>();
			popup.OnHide += HideDetailPopup;
			popup.readyCallback = delegate() 
			{
				skillPopup.LockTouch(false);
			};
	
			skillPopup.gameObject.SetActive(true);
			ViewsManager.Instance.ShowOverlayBackground(true, false);
			skillPopup.ShowPopup(monsterData, false);
		}
		
		skillPopup.LockTouch(true);
			
		// With local resources the large icon loads asynchronously and is applied only if data
		// arrives; otherwise GUIHelper sets it with a placeholder.
		if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
			ResourceManager.Load<Texture2D>(
				monsterData.LargeIcon, 
				DevelopmentSettings.GetDefaultResourcePath("monster"), 
				delegate(string url, object data) 
				{
					if (data != null)
					{
						skillPopup.SetMonsterTexture(data as Texture2D);
					}	
				}
			);
		} else {
			GameObject monsterObject = skillPopup.monsterImage.gameObject; 
			GUIHelper.SetTexture(monsterObject, "Monster", monsterData.ResourceId, SetTexture.MonsterPlaceHolder);
		}
		
        // Skill textures are taken from the SelectMonsterCell currently shown at this index.
        skillPopup.SetSkillTexture(
		tableView.GetCellWithIndex(index).GetComponent<SelectMonsterCell>().skills);
	}

    private void SetCellStatus(int index, CellStatus status)
    {
        if (cellStatus.ContainsKey(index))
        {
            cellStatus[index] = status;
        }
        else
        {
            cellStatus.Add(index, status);
        }
    }

    /// <summary>
    /// Indices never set read as NoDetail.
    /// </summary>
    private CellStatus GetCellStatus(int index)
    {
        return cellStatus.ContainsKey(index) ? cellStatus[index] : CellStatus.NoDetail;
    }

    /// <summary>
    /// Moves FullDetail entries to RemoveDetail; ToList copies them first because SetCellStatus
    /// writes to the dictionary being enumerated.
    /// </summary>
    private void RemoveAllCellDetail()
    {
        var removeDetailCell = cellStatus
            .Where(p => p.Value == CellStatus.FullDetail).ToList();

        if (removeDetailCell.Count <= 0)
        {
            return;
        }

        removeDetailCell.ForEach(p => {
            SetCellStatus(p.Key, CellStatus.RemoveDetail);
        });
    }
    
    private void ResetTableView()
	{
		if (calculatedTableSize == false)
		{
			calculatedTableSize = true;
			
			// Calculate bottom bound of table
			Vector3 worldPosition = botDummy.transform.position;
			// botDummy marks the bottom edge; e.g. a dummy at table-local y -700 gives a 540-wide,
			// 700-high clip centred at y -350.
			worldPosition = tableView.transform.InverseTransformPoint(worldPosition);
			float height = Mathf.Abs(worldPosition.y);
			tableView.panel.clipRange = new Vector4(0f, -height/2f, 540, height);
			
			// Force update
			tableView.Refresh();
        }
        
	   	// Reads filtered over total, e.g. 12/40.
	   	numberMonsters.text = string.Empty + mFilteredMonsters.Count + "/" + mMonsters.Count;
	   	
	   	// Reload
   		tableView.Reload();
   		tableView.MoveRelative(Vector3.zero);
   		
   		CheckDisableDragIfFit();
	}
	
	/// <summary>
	/// Dragging is disabled when all rows fit: a 700-high clip holds 3 rows of 185 (555) but not 4
	/// (740).
	/// </summary>
	private void CheckDisableDragIfFit()
	{
		float bound = tableView.panel.clipRange.w;
		float total = TableViewNumberOfCells(tableView) * (float)(CELL_HEIGHT_NORMAL);
		tableView.disableDragIfFits = bound >= total;
	}
}
