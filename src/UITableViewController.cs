/*
 * Feeds a UITableView2 with monster rows by registering callbacks in Awake for cell count,
 * creation, binding, height, selection and animation. ShowMonsters must run before the table asks
 * for cells, because both the count and the binding read mMonsters. Binding fills a pooled cell
 * with the monster's icon, name, level, HP/SP and five skill slots. Selected rows grow toward
 * double height over successive frames.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITableViewController : MonoBehaviour {

    public UITableView2 tableView;
    public GameObject prefabCell;
    public UISlider slider;

    private List<MonsterStats> mMonsters;

	public Texture2D texSkillDefault;

	private List<int> animatedIndex = new List<int>();

    /// <summary>
    /// Keeps a copy of the caller's list, so appending to it below leaves the caller's list as it was.
    /// </summary>
    public void ShowMonsters(List<MonsterStats> _monsters) {
        mMonsters = new List<MonsterStats>(_monsters);

        // Each AddRange doubles the list, so the four calls give 16 copies: 3 monsters become 48
        // rows.
        mMonsters.AddRange(mMonsters);
        mMonsters.AddRange(mMonsters);
        mMonsters.AddRange(mMonsters);
        mMonsters.AddRange(mMonsters);
    }

    void Awake () {
        tableView.tableViewCellAtIndex += this.TableViewCellAtIndex;
        tableView.tableViewNumberOfCells += this.TableViewNumberOfCells;
        tableView.tableViewUpdateCellAtIndex += this.TableViewUpdateCellAtIndex;
        tableView.tableViewSelectCellAtIndex += this.TableViewClickCellAtIndex;

		tableView.tableViewGetCellHeightAtIndex += this.TableViewGetCellHeightAtIndex;
		tableView.tableViewAnimateCellAtIndex += this.TableViewAnimateCellAtIndex;
    }

	public float TableViewGetCellHeightAtIndex(UITableView2 tableView, int index) { 
		// Every row is 120 high; TableViewAnimateCellAtIndex uses the same base height.
		return 120;
	}

    public GameObject TableViewCellAtIndex(UITableView2 tableView, int index) {
        GameObject cell = null;
        // Indexes past the end of the list yield null instead of a cell.
        if (index < mMonsters.Count) {
            // Reuses a pooled cell with identifier "Default" when the table has one, and only
            // otherwise instantiates the prefab.
            cell = tableView.dequeReusableTableViewCell("Default");
            if(cell == null) { //no reusable cells, create a new one
                cell = GameObject.Instantiate(prefabCell) as GameObject;
            }
        }

        return cell;
    }

	public GameObject TableViewUpdateCellAtIndex(UITableView2 tableView, int index, GameObject toUpdateCell){
		MonsterStats monsterModel = mMonsters[index];
        MonsterCell monsterCell = toUpdateCell.GetComponent<MonsterCell>();

		MonsterCell prefabMonsterCell = prefabCell.GetComponent<MonsterCell>();

		// The avatar is set only inside the callback and only if data arrived. For living monsters
		// the prefab's shader is restored, which undoes a greyscale shader left by an earlier
		// binding of the same cell object.
		ResourceManager.Load<Texture2D>(monsterModel.Icon,DevelopmentSettings.GetDefaultResourcePath("icon"),delegate(string url, object data){
			if(data!=null){
				Texture2D tex = (Texture2D)data;
				if(monsterModel.IsDead){
					monsterCell.avatar.shader = GUIHelper.GetGreyScaleShader();
				} else {
					monsterCell.avatar.shader = prefabMonsterCell.avatar.shader;
				}
				monsterCell.avatar.mainTexture = tex;
			}
		});
        
        monsterCell.monsterName.text = monsterModel.name;
        monsterCell.level.text = "" + monsterModel.level;
        monsterCell.hp.text = "" + monsterModel.current_hp + "/" + monsterModel.hp;
        monsterCell.sp.text = "" + monsterModel.current_sp + "/" + monsterModel.sp;
		int num_skills = monsterModel.skills.Length;
		// There are always five slots, so a cell needs at least five skills and level_skills
		// entries. Slots at or past the monster's skill count keep the default texture, show "?"
		// and take the prefab's colour, so a reused cell shows nothing from its previous monster.
		for (var j = 0; j < 5; j++) {
			// Local mode loads icons from Resources and falls back to the default skill icon. The
			// other mode has GUIHelper.SetTexture load by ResourceId and passes IsDead so it can
			// grey the icon.
			if(DevelopmentSettings.USE_LOCAL_RESOURCE) {
				Texture2D skillTexture = texSkillDefault;
				int skill_level = 0;
				monsterCell.skills[j].shader = prefabMonsterCell.skills[j].shader;
				if(j < num_skills) {
					skillTexture = Resources.Load(monsterModel.skills[j].Icon) as Texture2D;
					if(skillTexture == null) {
						skillTexture = Resources.Load(DevelopmentSettings.GetDefaultResourcePath("skill")) as Texture2D;
					}
					if(monsterModel.IsDead){
						monsterCell.skills[j].shader = GUIHelper.GetGreyScaleShader();
					}
					skill_level = monsterModel.skills[j].skill_level;
				}
            	monsterCell.skills[j].mainTexture = skillTexture;
            	// A level of 0 or below prints "?".
            	monsterCell.level_skills[j].text = (skill_level > 0) ? "" + skill_level : "?";
				if(j < num_skills) {
					monsterCell.level_skills[j].color = GameResourceDictionary.getInstance().ColorFromSkillAttribute(monsterModel.skills[j].type);
				} else {
					monsterCell.level_skills[j].color = prefabMonsterCell.level_skills[j].color;
				}
			} else {
            	monsterCell.skills[j].mainTexture = texSkillDefault;
            	monsterCell.skills[j].shader = prefabMonsterCell.skills[j].shader;
            	int skill_level = 0; 
            	if(j < num_skills){
					GUIHelper.SetTexture(monsterCell.skills[j].gameObject,"SkillIcons",monsterModel.skills[j].ResourceId,SetTexture.SkillIconPlaceHolder,monsterModel.IsDead);
					skill_level = monsterModel.skills[j].skill_level;
            	}
				monsterCell.level_skills[j].text = (skill_level > 0) ? "" + skill_level : "?";
				if(j < num_skills) {
					monsterCell.level_skills[j].color = GameResourceDictionary.getInstance().ColorFromSkillAttribute(monsterModel.skills[j].type);
				} else {
					monsterCell.level_skills[j].color = prefabMonsterCell.level_skills[j].color;
				}
			}
		}
		return toUpdateCell;
	}

    public int TableViewNumberOfCells(UITableView2 tableView) {
        return mMonsters.Count;
    }

    public void TableViewClickCellAtIndex(UITableView2 tableView, int index, GameObject clickedCell) {
		// Repeated clicks add duplicates, which the Contains check treats the same as a single
		// entry; no entry is removed here.
		animatedIndex.Add(index);

    }

	public float TableViewAnimateCellAtIndex(UITableView2 tableView, int index, GameObject animatedCell) {
		if(animatedIndex.Contains(index)) {
			Vector3 scale = animatedCell.transform.localScale;
			// Each call moves scale.y a deltaTime fraction of the way toward 2. From 1 with
			// deltaTime 0.1 it becomes 1.1 and the row height 132, approaching 240 over time.
			scale.y = Mathf.Lerp(scale.y, 2, Time.deltaTime);
			animatedCell.transform.localScale = scale;
			return 120 * scale.y;
		}
		return 120;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
