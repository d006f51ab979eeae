/*
 * Shows the player's monster collection or skill collection in a UITableView2 grid, five monsters
 * or six skills per row, and the sort button switches between the two. Init must run first: it
 * takes the monster list from monsterCollectionModel and sets numOfRow, which every table callback
 * reads. The mode field (1 for monsters, 2 for skills) picks the cell prefab, row height, row
 * width and tap layout throughout. In skill mode mSkills comes from skillCollectionModel,
 * mSortedSkills holds the element-filtered subset that rows index into, and the bottom label
 * counts active items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CollectionSelectMonserController : MonoBehaviour {
    /// <summary>
    /// Row widths: table row r shows items r*5 to r*5+4 in monster mode and r*6 to r*6+5 in skill
    /// mode, and taps use the same widths to turn a slot into a list index.
    /// </summary>
    private const int NUM_MONSTER_IN_ROW = 5;
    private const int NUM_SKILL_IN_ROW = 6;

    private const string CELL_TYPE_MONSTER = "TypeMonster";
    private const string CELL_TYPE_SKILL = "TypeSkill";

    private const string FILTER_ALL = "ALL";
    private const string FILTER_FIRE = "FIRE";
    private const string FILTER_WATER = "WATER";
    private const string FILTER_EARTH = "EARTH";
    private const string FILTER_AIR = "AIR";
    private const string FILTER_LIGHT = "LIGHT";
    private const string FILTER_DARK = "DARK";
    private const string FILTER_XTRA = "XTRA";

    /// <summary>
    /// One bit per element, from 1&lt;&lt;1 (2) to 1&lt;&lt;7 (128), and SKILL_ALL is their sum,
    /// 254. A skill matches when 1 &lt;&lt; skill.attribute shares a bit with the mask, so
    /// attribute 3 gives 8 and only EARTH or ALL keeps it.
    /// </summary>
    private const int SKILL_FIRE = 2;
    private const int SKILL_WATER = 4;
    private const int SKILL_EARTH = 8;
    private const int SKILL_AIR = 16;
    private const int SKILL_LIGHT = 32;
    private const int SKILL_DARK = 64;
    private const int SKILL_XTRA = 128;
    private const int SKILL_ALL = 254;

    /// <summary>
    /// Maps popup filter names to the masks above; OnSelectFilter ignores names that are not keys
    /// here.
    /// </summary>
    private Dictionary<string, int> mDictFilterFlags = new Dictionary<string, int>();
    /// <summary>
    /// Name of the filter last applied to mSortedSkills; OnSelectFilter returns early when the same
    /// name arrives again.
    /// </summary>
    private string mCurrentFilterSkill = string.Empty;
  
    #region Attribute
    public delegate void OnSelectSkill ();

    /// <summary>
    /// Called by SortBy in place of ReloadData when skill mode is entered while mSkills is still
    /// unset.
    /// </summary>
    public OnSelectSkill onSelectSkill;
    public MonsterCollectionModel monsterCollectionModel;
    public SkillCollectionModel skillCollectionModel;
    /// <summary>
    /// 1 shows monsters and 2 shows skills; every table callback and the load handler in
    /// SetTextureToGameObject branch on it.
    /// </summary>
    public int mode;

    public UITableView2 tableView;
    public GameObject prefabCell;
    public GameObject prefabSkillCell;
    public GameObject atlas;
    public Texture2D texSkillDefault;
    #endregion
    
    #region Private Attribute
    private List<MonsterStats> mMonsters;

    private List<Skill> mSkills;
    /// <summary>
    /// Subset of mSkills that passes the current filter; skill rows, taps and the bottom count all
    /// index this list, not mSkills.
    /// </summary>
    private List<Skill> mSortedSkills;

    private int indexInRow;
    /// <summary>
    /// Row count reported to the table, recomputed by Init, ReloadData and OnSelectFilter as
    /// ceil(count / row width).
    /// </summary>
    private int numOfRow;
    #endregion
    
    void Awake() {
        // Starts in monster mode, which matches currentSortValue's initial Monster.
        mode = 1;
        mSortedSkills = new List<Skill>();
        tableView.disableDragIfFits = true;
        
        mDictFilterFlags.Add(FILTER_ALL, SKILL_ALL);
        mDictFilterFlags.Add(FILTER_AIR, SKILL_AIR);
        mDictFilterFlags.Add(FILTER_DARK, SKILL_DARK);
        mDictFilterFlags.Add(FILTER_EARTH, SKILL_EARTH);
        mDictFilterFlags.Add(FILTER_FIRE, SKILL_FIRE);
        mDictFilterFlags.Add(FILTER_LIGHT, SKILL_LIGHT);
        mDictFilterFlags.Add(FILTER_WATER, SKILL_WATER);
        mDictFilterFlags.Add(FILTER_XTRA, SKILL_XTRA);

        // The data delegates are registered here, so they are already in place when Init calls
        // Reload.
        tableView.tableViewCellAtIndex += TableViewCellAtIndex;
        tableView.tableViewNumberOfCells += TableViewNumberOfCells;
        tableView.tableViewUpdateCellAtIndex += TableViewUpdateCellAtIndex;
        tableView.tableViewSelectCellAtIndex += TableViewClickCellAtIndex;
        tableView.tableViewGetCellHeightAtIndex += TableViewGetCellHeightAtIndex;
        tableView.tableViewAnimateCellAtIndex += TableViewAnimateCellAtIndex;

        // onClick is assigned, not added, so any handler set on the button earlier is replaced.
        UIEventListener.Get (buttonSort).onClick = SwitchSort;
        popupFilter.onSelectionChange = OnSelectFilter;
    }
    void Start() {        
        UpdateBottomInformation ();
        UIPanel panel = tableView.gameObject.GetComponent<UIPanel>();
        Vector4 panelClip = panel.clipRange;
        UIRoot mUIRoot = ViewsManager.Instance._UIRoot.GetComponent<UIRoot>();
        // Scales the clip height by manualHeight / 1136 and shifts the centre so the top edge
        // stays fixed. With a height of 800 and manualHeight 960, k is about 0.845, the new height
        // is about 676, and centre y rises by about 62.
        float k = (float)mUIRoot.manualHeight / 1136f;
        float newHeight = panelClip.w * k;
        panel.clipRange = new Vector4(panelClip.x, panelClip.y - (newHeight- panelClip.w) / 2.0f, panelClip.z, newHeight);
    }

    public void Init () {
        mMonsters = monsterCollectionModel.monsters;
        // The float divisor keeps the fraction, so 12 monsters give ceil(2.4) = 3 rows with two in
        // the last row, and an empty list gives 0 rows.
        numOfRow = Mathf.CeilToInt (mMonsters.Count / (float)NUM_MONSTER_IN_ROW);
        tableView.Reload ();       
    }
    
    #region UITableView2 Datadelegate

    /// <summary>
    /// Per-mode row height; TableViewAnimateCellAtIndex returns the same values.
    /// </summary>
    public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index)  {
        if (mode == 1) {
            return 100;
        }
        return 90;
    }
    
    /// <summary>
    /// Rows at or past numOfRow get no cell. Reused cells are dequeued by type string, so monster
    /// and skill rows never share a prefab, and each new cell is tagged with its type through an
    /// added UITableViewCell2. A mode other than 1 or 2 returns null.
    /// </summary>
    public GameObject TableViewCellAtIndex(UITableView2 tableView, int index) {
        GameObject cell = null;
        if (index >= numOfRow) {
            return null;
        }
        
        if (mode == 1) {
            cell = tableView.dequeReusableTableViewCell (CELL_TYPE_MONSTER);
            if (!cell) {
                cell = (GameObject)Instantiate (prefabCell);
                cell.AddComponent<UITableViewCell2>().cellType = CELL_TYPE_MONSTER;
            }
        } else if (mode == 2){
            cell = tableView.dequeReusableTableViewCell (CELL_TYPE_SKILL);
            if (!cell) {
                cell = (GameObject)Instantiate (prefabSkillCell);
                cell.AddComponent<UITableViewCell2>().cellType = CELL_TYPE_SKILL;
            }
        }
        return cell;
    }

    /// <summary>
    /// Fills one row by named child slots, Monster1 to Monster5 or Skill1 to Skill6, and hides each
    /// slot whose list index is past the end. With 12 monsters, row 2 shows indices 10 and 11 and
    /// hides Monster3 to Monster5. The cell comes back untouched when the active list is unset or
    /// the row is out of range.
    /// </summary>
    public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int index, GameObject toUpdateCell) {
        if ((mMonsters == null && mode == 1) ||
            (mSkills == null && mode == 2) ||
            index >= numOfRow)
        {
            return toUpdateCell;
        }
        
        int monsterIndex = 0;
        if (mode == 1) {
            for (int i = 0; i <= NUM_MONSTER_IN_ROW - 1; i++)  {
                monsterIndex = i + 1;

                //case đặc biệt index*5+i không tồn tại trong mMonsters (ko có đủ monster hiển thị)
                if ((index * NUM_MONSTER_IN_ROW + i) >= mMonsters.Count) {
                    GameObject monster = toUpdateCell.transform.FindChild ("Monster" + monsterIndex).gameObject;
                    monster.SetActive(false);
                }
                else {
                    MonsterStats tempMonster = mMonsters [index * NUM_MONSTER_IN_ROW + i];
                    GameObject tempGO = toUpdateCell.transform.FindChild ("Monster" + monsterIndex).gameObject;
                    // Inactive monsters get the loading sprite, because "icon" is one of the two
                    // path values that SetTextureToGameObject treats as the atlas case.
                    if (tempMonster.active == 0){
                        SetTextureToGameObject (tempGO, "icon", "icon");
                    }
                    else if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
                        SetTextureToGameObject (tempGO, tempMonster.Icon, "icon");
                    }
                    else {
                        // Remote case: the UISprite is removed so that the UITexture filled by
                        // GUIHelper.SetTexture is the slot's widget, with the headshot placeholder
                        // passed in and the premultiplied shader set.
                        UISprite sprite = tempGO.GetComponent<UISprite>();
                        if (sprite != null) {
                            DestroyImmediate(sprite);
                        }
                        UITexture temp = tempGO.GetComponent<UITexture>();
                        if (temp == null) {
                            temp = tempGO.AddComponent<UITexture>();
                        }
                        temp.enabled = true;
                        temp.shader = Shader.Find("Unlit/Premultiplied Colored");
                        tempGO.SetActive(true);
                        GUIHelper.SetTexture(tempGO, "Monster_HeadShot", tempMonster.ResourceId, SetTexture.HeadShotPlaceHolder);
                    }
                }
            }
        }
        else {
            monsterIndex = 0;
            // Mirrors the monster branch with six skill slots, the "skill" value, the SkillIcons
            // group and the transparent shader; the bound 5 equals NUM_SKILL_IN_ROW - 1.
            for (int i = 0; i <= 5; i++)  {
                monsterIndex = i + 1;
                
                //case đặc biệt index*6+i không tồn tại trong mSortedSkills (ko có đủ skill hiển thị)
                if ((index * NUM_SKILL_IN_ROW + i) >= mSortedSkills.Count) {
                    GameObject skillSlot = toUpdateCell.transform.FindChild ("Skill" + monsterIndex).gameObject;
                    skillSlot.SetActive(false);
                }
                else {
                    // Reads from mSortedSkills, so slot positions follow the current filter rather
                    // than the full skill list.
                    Skill tempSkill = mSortedSkills [index * NUM_SKILL_IN_ROW + i];
                    GameObject tempGO = toUpdateCell.transform.FindChild ("Skill" + monsterIndex).gameObject;
                    if (tempSkill.active == 0){
                        SetTextureToGameObject (tempGO, "skill", "skill");
                    }
                    else if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
                        SetTextureToGameObject (tempGO, tempSkill.Icon, "skill");
                    }
                    else {
                        UISprite sprite = tempGO.GetComponent<UISprite>();
                        if (sprite != null) {
                            DestroyImmediate(sprite);
                        }
                        UITexture temp = tempGO.GetComponent<UITexture>();
                        if (temp == null) {
                            temp = tempGO.AddComponent<UITexture>();
                        }
                        temp.enabled = true;
                        temp.shader = Shader.Find("Unlit/Transparent Colored");
                        tempGO.SetActive(true);
                        GUIHelper.SetTexture(tempGO, "SkillIcons", tempSkill.ResourceId, SetTexture.SkillIconPlaceHolder);
                    }
                }                
            }
        }
        return toUpdateCell;
    }

    public int TableViewNumberOfCells(UITableView2 tableView) {
        return numOfRow;
    }
    
    /// <summary>
    /// The table reports only the row, so the slot is worked out from the pointer's x position, and
    /// a tap in a gap maps to slot 0. In monster mode, row 2 slot 3 gives item 2*5+3 = 13, which
    /// ShowDetailMonster ignores if it is out of range or inactive.
    /// </summary>
    public void TableViewClickCellAtIndex(UITableView2 tableView, int index, GameObject clickedCell) {
        indexInRow = GetItemIndexInRow (Input.mousePosition);
        if (mode == 1) {
            ShowDetailMonster (index * NUM_MONSTER_IN_ROW + indexInRow);
        }else {
            ShowDetailSkill (index * NUM_SKILL_IN_ROW + indexInRow);
        }
    }
	
	public float TableViewAnimateCellAtIndex(UITableView2 tableView, int index, GameObject animatedCell) {
        if (mode == 1) {
            return 100;
        }
        return 90;
    }

    /// <summary>
    /// Branches on path: the values "icon" and "skill" replace any UITexture with a UISprite
    /// showing loading_skill from the atlas. Any other path is loaded as a Texture2D through
    /// ResourceManager, with the default path for defautPath, and the handler swaps the sprite for
    /// a UITexture only when data is non-null.
    /// </summary>
    private void SetTextureToGameObject (GameObject gObject, string path, string defautPath) {
        gObject.SetActive (true);

        // Set default sprite
        if (path == "icon" || path == "skill") {
            // Set atlas
            UITexture oldTexture = gObject.GetComponent<UITexture>();
            if (oldTexture) {
                DestroyImmediate(oldTexture);
            }

            UISprite tempSprite = gObject.GetComponent<UISprite>();
            if (!tempSprite) {
                tempSprite = gObject.AddComponent<UISprite>();
            }
            tempSprite.atlas = atlas.GetComponent<UIAtlas>();
            tempSprite.spriteName = "loading_skill";
        } else {
            ResultHandler handler = delegate(string url, object data) {
                if (data != null) {
                    if (gObject.GetComponent<UISprite>() != null) {
                        DestroyImmediate (gObject.GetComponent<UISprite>());
                    }

                    UITexture tempTexture = gObject.GetComponent<UITexture>();
                    if (tempTexture == null) {
                        tempTexture = gObject.AddComponent<UITexture>();
                    }
                    tempTexture.mainTexture = (Texture2D)data;

                    tempTexture.enabled = true;
                    // mode is read when the load completes, so the shader follows the mode at that
                    // moment rather than when the load began.
                    if (mode == 1) {
                        tempTexture.shader = Shader.Find("Unlit/Premultiplied Colored");
                    } else {
                        tempTexture.shader = Shader.Find("Unlit/Transparent Colored");
                    }
                }
            };
            ResourceManager.Load<Texture2D>(path, DevelopmentSettings.GetDefaultResourcePath(defautPath), handler);
        }
    }

    #endregion

    #region Logic
    public GameObject buttonSort;
    /// <summary>
    /// Starts at Monster, which matches mode 1 from Awake.
    /// </summary>
    private SortType currentSortValue = SortType.Monster;

    public enum SortType {
        Monster,
        Skill
    };
    
    private void SwitchSort (GameObject go) {
        SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);
        // (value + 1) % 2 toggles the value: Monster (0) becomes Skill (1), and Skill wraps back
        // to Monster (0).
        currentSortValue = (SortType) (((int)currentSortValue + 1) % 2);
        if (currentSortValue == SortType.Skill)
        {
            filterObject.SetActive(true);
            // The popup's selection is reset to ALL here, which also resets mCurrentFilterSkill, so
            // choosing the same element again is a change.
            popupFilter.selection = FILTER_ALL;
			TrackEvent.Intance.LogEvent("collection_skill", AnalyticPositionConstant.COLLECTION_SKILL, null, null);
        }
        else
        {
            filterObject.SetActive(false);
        }
        SortBy (currentSortValue);
    }
    
    /// <summary>
    /// Sets mode before reloading so that the table callbacks use the new layout. In skill mode
    /// with no skill list it calls onSelectSkill instead, which leaves the table and bottom label
    /// unrefreshed here. The button label becomes the upper-cased enum name, MONSTER or SKILL.
    /// </summary>
    private void SortBy(SortType type) {
        if (type == SortType.Monster) {
            mode = 1;
            ReloadData();
        }
        else {
            mode = 2;
            if (mSkills == null) {
                onSelectSkill();
            }
            else {
                ReloadData();
            }  
        }
        GUIHelper.SetUILabel(buttonSort, type.ToString().ToUpper(), true);
    }
    
    /// <summary>
    /// Monster mode reuses mMonsters from Init, so Init must have run first. Skill mode re-reads
    /// the model's skills, resets the filter name to ALL and copies the whole list, which drops any
    /// earlier element filter. Both modes then reload the table and the bottom count.
    /// </summary>
    public void ReloadData () {
        if (mode == 1) {
            numOfRow = Mathf.CeilToInt (mMonsters.Count / (float)NUM_MONSTER_IN_ROW);
        }
        else {
            mSkills = skillCollectionModel.skills;
            mCurrentFilterSkill = FILTER_ALL;

            mSortedSkills = new List<Skill>(mSkills);
            numOfRow = Mathf.CeilToInt (mSortedSkills.Count / (float)NUM_SKILL_IN_ROW);
        }
        
        tableView.Reload ();
        UpdateBottomInformation ();
    }

    /// <summary>
    /// Returns without action for indices past the list and for inactive monsters. Otherwise it
    /// clears the popup's readyCallback and OnHide, then loads this monster's texture and shows it.
    /// </summary>
    public void ShowDetailMonster (int index) {
        if (index >= mMonsters.Count || mMonsters [index].active == 0) {
            return;
        }

        SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);
        SkillPopup skillPopup = ViewsManager.Instance.GetController<SkillPopup> ();
        Popup popup = skillPopup.gameObject.GetComponent<Popup>();
        popup.readyCallback = null;
        popup.OnHide = null;
        skillPopup.LoadTexture (mMonsters [index]);
        skillPopup.ShowPopup (mMonsters [index]);
    }
    
    /// <summary>
    /// Applies the same bounds and active checks against the filtered list, and sets the SkillView
    /// to multi-line before showing the popup.
    /// </summary>
    public void ShowDetailSkill (int index) {
        if (index >= mSortedSkills.Count || mSortedSkills [index].active == 0) {
            return;
        }

        SoundManager.Instance.Play (SoundManager.Instance.ButtonTap);
        SkillDetail skilDetail = ViewsManager.Instance.GetController<SkillDetail> ();
        skilDetail.GetComponent<SkillView>().isMultipleLine = true;
        skilDetail.ShowPopup (mSortedSkills [index]);      
    }

    //Filter logic
    public GameObject filterObject;
    /// <summary>
    /// Its onSelectionChange is set to OnSelectFilter in Awake.
    /// </summary>
    public UIPopupList popupFilter;
    /// <summary>
    /// Plays the tap sound even when nothing changes. It returns early for the current filter, for
    /// an unknown name, or before skills are loaded. ALL copies mSkills whole; other filters keep
    /// the skills whose 1 &lt;&lt; attribute bit is in the mask, so FIRE (2) keeps attribute 1
    /// only.
    /// </summary>
    public void OnSelectFilter(string filter) {
        SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
        if ((mCurrentFilterSkill == filter) || (mSkills == null))
            return;

        if (!mDictFilterFlags.ContainsKey(filter))
            return;
        mCurrentFilterSkill = filter;

        mSortedSkills.Clear();
        int flags = mDictFilterFlags[filter];
        
        if (flags == SKILL_ALL)
        {
            mSortedSkills = new List<Skill>(mSkills);
        }
        else
        {
            foreach (Skill skill in mSkills)
            {
                bool contains = (1 << skill.attribute & flags) != 0;
                if (contains)
                {
                    mSortedSkills.Add(skill);
                }
            }
        }
        
        // With 7 fire skills this gives ceil(7 / 6) = 2 rows, the second holding one skill; no
        // matches give 0 rows.
        numOfRow = Mathf.CeilToInt(mSortedSkills.Count / (float)(NUM_SKILL_IN_ROW));
        tableView.Reload();
        UpdateBottomInformation();
    }

    void Update(){
    }

    /// <summary>
    /// Bottom bar icon and count label, both set by UpdateBottomInformation.
    /// </summary>
    public GameObject bottomIconObject;
    public GameObject bottomTextObject;
    
    /// <summary>
    /// Monster mode shows the model's total_active/total_monsters. Skill mode counts active == 1
    /// within the filtered list, so 4 active out of 10 fire skills shows 4/10.
    /// </summary>
    void UpdateBottomInformation(){
        if (mode == 1) {
            bottomIconObject.GetComponent<UISprite>().spriteName = "monster_icon";
            bottomTextObject.GetComponent<UILabel>().text = monsterCollectionModel.total_active + "/" + monsterCollectionModel.total_monsters;
        }else {
            bottomIconObject.GetComponent<UISprite>().spriteName = "icon_skills";
            IEnumerable<Skill> activeS = from skill in mSortedSkills
                                         where skill.active == 1
                                         select skill;
            bottomTextObject.GetComponent<UILabel>().text = activeS.ToList().Count + "/" + mSortedSkills.Count;
        }
    }



    /// <summary>
    /// Maps a pointer x position to a slot from a fixed layout. The position is scaled by
    /// pixelSizeAdjustment into UI units, the 540-unit panel is centred, and slot k covers the open
    /// range from margin + k*(width+gap) to that value plus width, using 86 and 17 for monsters and
    /// 80 and 10 for skills. At 640 units wide the margin is 50, so monster x = 170 falls in slot 1
    /// (153 to 239). Gaps, edges and points outside return 0.
    /// </summary>
    private int GetItemIndexInRow(Vector3 mousePosition)
    {
          
        mousePosition.x = mousePosition.x * ViewsManager.Instance._UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment;
        mousePosition.y = mousePosition.y * ViewsManager.Instance._UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment;

        if (mode == 1) {
            //Hard code;
            float screenWidth = Screen.width * ViewsManager.Instance._UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment;
            float marginScreen = (screenWidth - 540) / 2; //540 is panel width
            var cellWidth = 86;
            var marginCell = 17;
            if ((mousePosition.x > marginScreen) && (mousePosition.x < (marginScreen + cellWidth)))
                return 0;
            if ((mousePosition.x > (marginScreen + cellWidth + marginCell*1)) && (mousePosition.x < (marginScreen + cellWidth*2 + marginCell*1)))
                return 1;
            if ((mousePosition.x > (marginScreen + cellWidth*2 + marginCell*2)) && (mousePosition.x < (marginScreen + cellWidth*3 + marginCell*2)))
                return 2;
            if ((mousePosition.x > (marginScreen + cellWidth*3 + marginCell*3)) && (mousePosition.x < (marginScreen + cellWidth*4 + marginCell*3)))
                return 3;
            if ((mousePosition.x > (marginScreen + cellWidth*4 + marginCell*4)) && (mousePosition.x < (marginScreen + cellWidth*5 + marginCell*4)))
                return 4;
        }
        else {
            //Hard code;
            float screenWidth = Screen.width * ViewsManager.Instance._UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment;
            float marginScreen = (screenWidth - 540) / 2; //540 is panel width
            var cellWidth = 80;
            var marginCell = 10;
            if ((mousePosition.x > marginScreen) && (mousePosition.x < (marginScreen + cellWidth)))
                return 0;
            if ((mousePosition.x > (marginScreen + cellWidth + marginCell*1)) && (mousePosition.x < (marginScreen + cellWidth*2 + marginCell*1)))
                return 1;
            if ((mousePosition.x > (marginScreen + cellWidth*2 + marginCell*2)) && (mousePosition.x < (marginScreen + cellWidth*3 + marginCell*2)))
                return 2;
            if ((mousePosition.x > (marginScreen + cellWidth*3 + marginCell*3)) && (mousePosition.x < (marginScreen + cellWidth*4 + marginCell*3)))
                return 3;
            if ((mousePosition.x > (marginScreen + cellWidth*4 + marginCell*4)) && (mousePosition.x < (marginScreen + cellWidth*5 + marginCell*4)))
                return 4;
            if ((mousePosition.x > (marginScreen + cellWidth*5 + marginCell*5)) && (mousePosition.x < (marginScreen + cellWidth*6 + marginCell*5)))
                return 5;
        }

        return 0;        
    }
    #endregion

}
