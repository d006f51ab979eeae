/*
 * Game data models for a dungeon map, stage map, friends, announcements, purchases and asset
 * bundles, filled from server responses. A Dungeon holds a grid of DungeonCell rows, some of which
 * carry a DungeonBox. UpdateCellPosition has to run before anything that relies on cell row/col,
 * boxForId or nextBoxes, and it runs only once per Dungeon. Boxes unlock through their prev ids,
 * and the entrance is the first box of type 1 in row-major order. BundleList indexes BundleItems
 * by name after deserialization and stamps each bundle's name into its ResourceItems. Setting a
 * bundle's readiness passes the same value down to its resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class Dungeon : Model
{
	public int dungeon_id;
	public int stage_id;
	public int area_id;
	public int status;
	public int level;
	public string bg_img;
    public int current_position;
    public int collect_pumpkin;
	public List<Friend> friends;
    public FriendsHelpModel friend_help;
    /// <summary>
    /// Outer list index is the row and inner index the column; UpdateCellPosition writes these
    /// indices back into each cell.
    /// </summary>
    public List<List<DungeonCell>> road_map;
    public MonsterStats[] my_monsters;
    public int[] cleared_boxes;
    public GlobalStory[] global_stories;

    /// <summary>
    /// Returns bg_img unchanged, whereas Background prefixes it with the map background folder.
    /// </summary>
    public string ResourceId
    {
        get
        {
            return bg_img;
        }
    }

    /// <summary>
    /// Returns true as soon as one non-null monster is not dead; an empty array gives false, and
    /// my_monsters must not be null because foreach reads it directly.
    /// </summary>
    public bool CanFight
    {
        get
        {
            foreach (MonsterStats monster in my_monsters) {
                if (monster != null && !monster.IsDead) {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Stays empty until UpdateCellPosition fills it; GetBoxFromId scans the grid instead, so it
    /// does not depend on this map.
    /// </summary>
    public Dictionary<int, DungeonBox> boxForId = new Dictionary<int, DungeonBox>();

	/// <summary>
	/// For example bg_img "a" becomes "MazeMapBkg/a"; a null bg_img yields null rather than the
	/// bare folder.
	/// </summary>
	public string Background
	{
		get
		{
			if (bg_img != null)
			{
				return "MazeMapBkg/" + bg_img;
			}
			return null;
		}
	}

    /// <summary>
    /// Four names, matching the four values 0 to 3 that DungeonCell.roadTile can return for a valid
    /// road.
    /// </summary>
    public List<string> tile_names = new List<string> { "Line_half", "Line_straight", "Line_corner", "Line_T" };


    /// <summary>
    /// Cache written by CheckEntranceCell and never reset, so a map replaced later keeps the old
    /// entrance.
    /// </summary>
    private DungeonCell entranceCell;
    /// <summary>
    /// Guards against a second run, which would call boxForId.Add again with the same ids and
    /// throw, and would append duplicate entries to nextBoxes.
    /// </summary>
    private bool updatedPosition;

    /// <summary>
    /// Runs in two passes: it first indexes every box and stamps positions, then links boxes
    /// forward. Every cell in road_map must be non-null, because row and col are written before any
    /// box check.
    /// </summary>
    public void UpdateCellPosition()
    {
        if (updatedPosition)
        {
            return;
        }
        updatedPosition = true;
        for (int row = 0; row < road_map.Count; row++)
        {
            List<DungeonCell> line = road_map[row];
            for (int col = 0; col < line.Count; col++)
            {
                DungeonCell cell = line[col];
                cell.row = row;
                cell.col = col;
                if (cell.box != null)
                {
                    // A box_id that appears twice in the grid makes Dictionary.Add throw
                    // ArgumentException.
                    boxForId.Add(cell.box.box_id, cell.box);
                }
            }
        }

        // The link pass waits until all boxes are indexed so prev ids pointing later in the grid
        // still resolve. For example, box 5 with prev [3] is appended to box 3's nextBoxes, and
        // prev ids missing from the map are skipped silently.
        foreach (DungeonBox box in boxForId.Values)
        {
            if (box.prev != null)
            {
                foreach (int prevBoxId in box.prev)
                {
                    if (boxForId.ContainsKey(prevBoxId))
                    {
                        DungeonBox prevBox = boxForId[prevBoxId];
                        if (prevBox != null)
                        {
                            prevBox.nextBoxes.Add(box);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// A box already cleared (status 1, the value Clear sets) or of entrance type 1 cannot be
    /// entered. A box with null prev is open, and otherwise one prev that is cleared or the
    /// entrance is enough. For example, prev [2,7] where only box 7 has status 1 returns true. An
    /// empty prev list returns false because the loop never runs.
    /// </summary>
    public bool CanMoveTo(DungeonBox box)
    {
        if (box.status == 1 || box.type == 1)
        {
            return false;
        }
        if (box.prev == null)
        {
            return true;
        }

        foreach (int prevBoxId in box.prev)
        {
            DungeonBox prevBox = GetBoxFromId(prevBoxId);
            if (prevBox == null)
            {
                // An unknown prev id only logs a warning; the loop goes on to check the remaining
                // ids.
                Debug.LogWarning("Can not find previous box with id:" + prevBoxId);
            }
            else if (prevBox.status == 1 || prevBox.type == 1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Linear row-major scan that returns the first box with the id, skipping null cells, so it
    /// works before UpdateCellPosition has run.
    /// </summary>
    public DungeonBox GetBoxFromId(int boxId)
    {
        foreach (List<DungeonCell> line in road_map)
        {
            foreach (DungeonCell cell in line)
            {
                if (cell == null || cell.box == null)
                {
                    continue;
                }
                if (cell.box.box_id == boxId)
                {
                    return cell.box;
                }
            }
        }

        return null;
    }

    public bool IsNearEntranceCell(DungeonCell cell)
    {
        // Positions must be stamped first, because IsNearCell compares row and col. If no cell
        // holds a type 1 box, GetEntranceCell returns null here.
        UpdateCellPosition();
        DungeonCell entranceCell = GetEntranceCell();
        return entranceCell.IsNearCell(cell);
    }

    /// <summary>
    /// Finds the first cell in row-major order whose box has type 1 and caches it. When none
    /// exists, the field stays null and every call scans the grid again.
    /// </summary>
    public DungeonCell GetEntranceCell()
    {
        if (entranceCell == null)
        {
            for (int row = 0; row < road_map.Count; row++)
            {
                List<DungeonCell> line = road_map[row];
                if (CheckEntranceCell(line))
                {
                    break;
                }
            }
        }
        return entranceCell;
    }

    /// <summary>
    /// Marks each listed box cleared via Clear; ids not found in the grid are ignored, and a null
    /// array does nothing.
    /// </summary>
    public void UpdateBoxCleared(int[] boxIds)
    {
        if (boxIds == null)
        {
            return;
        }
        foreach (int boxId in boxIds)
        {
            DungeonBox box = GetBoxFromId(boxId);
            if (box != null)
            {
                box.Clear();
            }
        }
    }

    /// <summary>
    /// Sets entranceCell as a side effect and returns true so the caller stops at the first
    /// matching row; cells must be non-null.
    /// </summary>
    bool CheckEntranceCell(List<DungeonCell> list)
    {
        for (int col = 0; col < list.Count; col++)
        {
            DungeonCell cell = list[col];
            if (cell.box != null && cell.box.type == 1)
            {
                entranceCell = cell;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first non-null monster whose user_monster_id matches, or null when the array is
    /// null or nothing matches.
    /// </summary>
    public MonsterStats FindMonster(string user_monster_id)
    {
        MonsterStats findResult = null;
        if (my_monsters != null)
        {
            IEnumerable<MonsterStats> query = from x in my_monsters where x != null && x.user_monster_id == user_monster_id select x;
            if (query.Count() > 0)
            {
                findResult = query.FirstOrDefault();
            }
        }
        return findResult;
    }

    /// <summary>
    /// A story matches only if place, screen and situation value all agree; stories with a null
    /// situation never match. The first match in array order wins.
    /// </summary>
    public GlobalStory GetGlobalStory(int placeId, int screenId, StoryContext context)
    {
        GlobalStory globalStory = null;
        if (global_stories != null)
        {
            IEnumerable<GlobalStory> query =  from x in global_stories where x != null && x.place_id == placeId && x.screen_id == screenId && x.situation != null && x.situation.situation_value == context.situation_value select x;
                
            if (query.Count() > 0)
            {
                globalStory = query.FirstOrDefault();
            }
        }
        return globalStory;
    }
}

/// <summary>
/// prev lists the ids of boxes leading into this one; nextBoxes is the reverse link, filled only by
/// Dungeon.UpdateCellPosition.
/// </summary>
public class DungeonBox : Model
{
    public int box_id;
    public int type;
	public int status;
	public List<int> prev;
	public int icon_default;
    public MonsterStats[] monsters;
    public string pumpkin_image;
    public string story;
    
    public int row;
    public int col;
    
    public List<DungeonBox> nextBoxes = new List<DungeonBox>();
    private MonsterStats leader;

    private string iconResourceId;

    /// <summary>
    /// Uses icon_default modulo 1000, so 12045 gives 45, passed to Utility.StringNumber with width
    /// 4. The result is cached on first read, so later changes to icon_default do not change it.
    /// </summary>
    public string IconResourceId
    {
        get
        {
            if (iconResourceId == null)
            {
                int monsterId = icon_default % 1000;
                iconResourceId = Utility.StringNumber(monsterId, 4);
            }
            return iconResourceId;
        }
    }

    public bool IsBossBox
    {
        get
        {
            return type == 4;
        }
    }

    /// <summary>
    /// Unlike IconResourceId, this uses the full icon_default value, and it is rebuilt on every
    /// read.
    /// </summary>
    public string Icon
    {
        get
        {
            string s = Utility.StringNumber(icon_default, 4);
            return DevelopmentSettings.sMonsterIconPath + s;
        }    
    }

    public string LargeIcon
    {
        get
        {
            string s = Utility.StringNumber(icon_default, 4);
            return DevelopmentSettings.sMonsterImagePath + s;
        }
    }

    /// <summary>
    /// Status 1 is the value Dungeon.CanMoveTo treats as cleared, both for this box and when it is
    /// used as a prev.
    /// </summary>
    public void Clear()
    {
        status = 1;
    }

    /// <summary>
    /// Only types 2, 4 (the boss type) and 6 yield a monster, namely the first non-null entry. For
    /// those types, monsters must be non-null. Every other type returns null.
    /// </summary>
    public MonsterStats GetFirstMonster()
    {
        MonsterStats result = null;
        if (type == 2 || type == 4 || type == 6) {
            foreach (MonsterStats monster in monsters) {
                if (monster != null) {
                    result = monster;
                    break;
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Matches monster_id against the whole icon_default, not the modulo-1000 value IconResourceId
    /// uses; it returns the first match or null.
    /// </summary>
    public MonsterStats BoxMonster
    {
        get
        {
            MonsterStats findResult = null;
            IEnumerable<MonsterStats> query = from x in monsters where x != null && x.monster_id == icon_default select x;
            if (query.Count() > 0)
            {
                findResult = query.FirstOrDefault();
            }
            return findResult;
        }
    }

}

public class DungeonBoxResult : Model
{

    public int dungeon_id;
    public int level;
    public int box_id;
    public int result;
    /// <summary>
    /// Starts as an empty array so the field is not null when a response leaves it unset.
    /// </summary>
    public MonsterDiff[] monsters = new MonsterDiff[]{};
    public int pumpkin;
    public int boxType;
    public MonsterStats[] recover_required_crystals;
}

public class DungeonCell : Model
{

    /// <summary>
    /// Road shape code: values 0 to 14 are valid, and the constructor's -1 marks a cell with no
    /// road.
    /// </summary>
    public int road;
    public DungeonBox box;
    
    public int row;
    public int col;

    /// <summary>
    /// Bit flags, one per side, combined with | in CellDirection and tested with &amp; in
    /// IsNearCell.
    /// </summary>
    public const int DirectionLeft = 0x01;
    public const int DirectionUp = 0x02;
    public const int DirectionRight = 0x04;
    public const int DirectionDown = 0x08;

    
    public DungeonCell()
    {
        road = -1;
    }

    public bool IsValid()
    {
        return road >= 0 && road < 15;
    }

    /// <summary>
    /// Maps each road code to 0 to 3. For example, road 8 gives 1, road 12 gives 2, road 10 gives
    /// 3, and unlisted codes such as 5 give 0.
    /// </summary>
    public int rotate
    {
        get
        {
            int result = 0;
            switch (road) {
                case 4:
                case 6:
                case 8:
                case 13:
                    result = 1;
                    break;
                case 3:
                case 7:
                case 12:
                    result = 2;
                    break;
                case 2:
                case 10:
                case 11:
                    result = 3;
                    break;
            }
            return result;
        }
    }

    /// <summary>
    /// Groups codes as 0 to 4 giving 0, 5 to 6 giving 1, 7 to 10 giving 2, and 11 to 14 giving 3.
    /// Codes of 15 or more give -1, but the default -1 road gives 0 because it is below 5.
    /// </summary>
    public int roadTile
    {
        get
        {
            if (road < 5)
            {
                return 0;
            }
            else if (road >= 5 && road < 7)
            {
                return 1;
            }
            else if (road >= 7 && road < 11)
            {
                return 2;
            }
            else if (road >= 11 && road < 15)
            {
                return 3;
            }

            return -1;
        }
    }

    /// <summary>
    /// Codes 1 to 4 open one side, 5 to 6 a straight pair, 7 to 10 a corner, and 11 to 14 three
    /// sides, which are the same groups roadTile uses. Road 0 and any other code fall back to
    /// DirectionLeft alone.
    /// </summary>
    public int CellDirection
	{
		get
		{
			int DirAll = DirectionLeft;
			
			switch (road) {
				case 1:
				    DirAll = DirectionLeft;
                    break;
				case 2:
				    DirAll = DirectionUp;
                    break;
				case 3:
				    DirAll = DirectionRight;
                    break;
				case 4:
					DirAll = DirectionDown;
				    break;
				case 5:
				    DirAll = DirectionLeft | DirectionRight;
                    break;
				case 6:
				    DirAll = DirectionUp | DirectionDown;
                    break;
				case 7:
				    DirAll = DirectionLeft | DirectionUp;
                    break;
				case 8:
				    DirAll = DirectionUp | DirectionRight;
                    break;
				case 9:
				    DirAll = DirectionRight | DirectionDown;
                    break;
				case 10:
				    DirAll = DirectionLeft | DirectionDown;
                    break;
				case 11:
				    DirAll = DirectionLeft | DirectionUp | DirectionDown;
                    break;
				case 12:
				    DirAll = DirectionLeft | DirectionUp | DirectionRight;
                    break;
				case 13:
				    DirAll = DirectionUp | DirectionRight | DirectionDown;
                    break;
				case 14:
				    DirAll = DirectionLeft | DirectionRight | DirectionDown;
                    break;

			}
			return DirAll;
		}
	}

	/// <summary>
	/// True only for orthogonal neighbours whose own opening faces this cell, and this cell's
	/// openings are not checked. For example, with this at row 2, col 3 and cell at row 2, col 4,
	/// diffCol is -1, so cell must open left. A cell at a larger row index must open up.
	/// </summary>
	public bool IsNearCell(DungeonCell cell)
	{
		int diffCol = this.col - cell.col;
		int diffRow = this.row - cell.row;
		bool result = false;

		if (Math.Abs(diffCol) + Math.Abs(diffRow) == 1) {
			if (diffCol == -1) {
				result = (cell.CellDirection & DirectionLeft) > 0;
			}
			else if (diffCol == 1) {
				result = (cell.CellDirection & DirectionRight) > 0;
			}
			else if (diffRow == -1) {
				result = (cell.CellDirection & DirectionUp) > 0;
			}
			else if (diffRow == 1) {
				result = (cell.CellDirection & DirectionDown) > 0;
			}
		}
		return result;
	}
}

public class DungeonResultPumpkin: Model 
{
	public int pumpkin_type;
	public MonsterStats monster;
	public int crystal;
	public int seed;
	public int event_point;
}

/// <summary>
/// pumpkin_gachas is not initialised here and stays null unless the response sets it.
/// </summary>
public class DungeonResult : Model
{
    public MonsterStats[] monsters;
    public MonsterStats[] pumpkins;
    public DungeonResultPumpkin[] pumpkin_gachas;

    public int clear_level;
    public int open_level;

    public int previous_crystal;
    public int current_crystal;

    public int previous_seed;
    public int current_seed;

    public int dungeon_id;
    public int level;
    public int is_last_dungeon;
    public int previous_point;
    public int current_point;

    public DungeonResult()
    {
        monsters = new MonsterStats[] { };
        pumpkins = new MonsterStats[] { };
    }

    /// <summary>
    /// Gains are current minus previous; for example previous_seed 120 and current_seed 150 give
    /// 30. The result can be negative.
    /// </summary>
    public int Seed
    {
        get
        {
            return current_seed - previous_seed;
        }
    }

    public int Crystal
    {
        get
        {
            return current_crystal - previous_crystal;
        }
    }

    public int Point
    {
        get
        {
            return current_point - previous_point;
        }
    }
}

public class Friend : Model
{

    public int uid;
    public string name;
    public string avatar;
    public string monster_img;
    public MonsterStats monster;

    public int avatar_type;
    public string last_login;
    public int last_login_time_diff;

    public Friend()
    {


    }

}

public class FriendsHelpModel : Model
{
    public FriendHelp[] friends;
    public float hp_less;

}

public class FriendHelp : Model
{
    public int monster_id;
    public string friend_name;
    public string monster_name;
    public int size;

    public int avatar_type;
    public string avatar;
    public string last_login;

    public FriendHelp()
    {
    }

    /// <summary>
    /// monster_img becomes the decimal text of monster_id, so 27 gives "27". uid, monster and
    /// last_login_time_diff keep their defaults.
    /// </summary>
    public Friend ToFriend()
    {
        return new Friend
        {
            name = friend_name,
            monster_img = monster_id.ToString(),
            avatar = avatar,
            avatar_type = avatar_type,
            last_login = last_login
        };
    }
}

// Http Response Model
public class Stage : Model
{
    public int stage_id;
    public string name;
    public string stage_icon;
    public int status;
    public int star;
    public Friend[] friends;
    public Dungeon[] dungeons;

    /// <summary>
    /// LOCKED is zero, so it is the absence of the other bits rather than a bit of its own.
    /// </summary>
    public enum StateMask { 
        LOCKED = 0x00,
        CLEARED = 0x01,
        ACTIVE = 0x02,
        OPENED = 0x04,
        ENTER = 0x08,
        ALL = 0x0F
    };

    /// <summary>
    /// True when any bit of flag is set in status. IsActive(LOCKED) is therefore always false, and
    /// IsActive(ALL) is true if any of the four bits is set.
    /// </summary>
    public bool IsActive(StateMask flag)
    {
        return (status & (int)flag) != 0;
    }
}

public class StageMap : Model
{
	public int uid;
	public int current_stage;
	public int area_id;
	public string bg_image;
	public Stage[] stages;
	public MonsterStats[] monsters;

    public int page = 1; // client side

    /// <summary>
    /// Stays false until Validate runs, and is recomputed on each Validate call.
    /// </summary>
    private bool isClear;

    public GlobalStoryScene[] global_story;
    // used for next request
    public GlobalStory[] global_stories;
    public MonsterBase[] recover_monsters;
    public PvPArenaStageNode pvp_arena;

    public EventInfo event_info;

    public StageMap()
    {

    }

    /// <summary>
    /// Merges each incoming entry into the matching deck monster by user_monster_id. Entries with
    /// no match are only logged, never added, and the argument must not be null.
    /// </summary>
    public void UpdateMonsterStatus(MonsterStats[] monsters)
    {
        foreach (MonsterStats monsterItem in monsters)
        {
            MonsterStats monster = FindMonster(monsterItem.user_monster_id);
            if (monster != null)
            {
                monster.UpdateStatus(monsterItem);
            }
            else
            {
                Debug.Log(String.Format("Can not find monster {0} in Deck", monsterItem.user_monster_id));
            }
        }
    }

    public MonsterStats FindMonster(string user_monster_id)
    {
        MonsterStats findResult = null;
        if (monsters != null)
        {
            IEnumerable<MonsterStats> query = from x in monsters where x != null && x.user_monster_id == user_monster_id select x;
            if (query.Count() > 0)
            {
                findResult = query.FirstOrDefault();
            }
        }
        return findResult;
    }

    public bool IsClear
    {
        get
        {
            return isClear;
        }
    }

    /// <summary>
    /// The return value reflects only whether stages is present. For example, a page of 0 becomes
    /// 1. isClear ends true when stages is null, empty, or every non-null stage has the CLEARED
    /// bit, and null stages are skipped.
    /// </summary>
    public override bool Validate()
    {
        bool valid = true;
        if (page <= 1)
		{
			page = 1;
		}

        if (stages == null) {
            valid = false;
        }
        
        isClear = true;
        // check all stage is cleared
        if (stages != null) {
            foreach (Stage stage in stages) {
                if (stage != null && !stage.IsActive(Stage.StateMask.CLEARED)) {
                    isClear = false;
                    break;
                }
            }
        }

        return valid;
    }

    public GlobalStory FindGlobalStory(int placeId, int screenId)
    {
        GlobalStory globalStory = null;
        if (global_stories != null)
        {
            // Unlike Dungeon.GetGlobalStory, this ignores the situation and returns the first
            // story for the place and screen.
            IEnumerable<GlobalStory> query = from x in global_stories where x != null && x.place_id == placeId && x.screen_id == screenId select x;
            if (query.Count() > 0)
            {
                globalStory = query.FirstOrDefault();
            }

        }
        return globalStory;
    }


} // class StageMap

public class AnnouncementItem : Model
{
    public int news_id;
    public string title;
    public string content;
    public int if_read;
    public int date;
    public int show_popup;

    public AnnouncementItem()
    {


    }

}

public class Announcement : Model
{
    public List<AnnouncementItem> news;

    public Announcement()
    {

    }
}

public class BankingTransaction : Model
{
	public string transaction_id;
	public string sku_id;
	public bool success;
	public int error_code;
	public string error_msg;
}

public class BankingPurchasableItemCollection : Model
{
	public List<BankingPurchasableItem> purchasableItems;
}

public class BankingPurchasableItem : Model
{
	public string sku_id;
	public int coin_amount;
	public int crystal_amount;
}

public class ResourceItem : Model
{
	public string resource_id;
	public string url;
	public string function_id;
	
	/// <summary>
	/// Written by BundleItem.IsReady so that a resource follows the readiness of its bundle.
	/// </summary>
	private bool _isReady = false;

    private int _referentCount = 0;

    private string _bundleName;

	public bool IsReady
	{
		set
		{
			_isReady = value;
		}
		get
		{
			return _isReady;
		}
	}

	/// <summary>
	/// Key used in BundleItem.resources; for example function_id "f" and resource_id "r" give
	/// "f__r".
	/// </summary>
	public string UID
	{
		get
		{
            return function_id + "__" + resource_id;
		}
	}

	public int ReferentCount
	{
		get { return _referentCount; }
		set { _referentCount = value; }
	}

	public string BundleName
	{
		get { return _bundleName; }
		set { _bundleName = value; }
	}

    /// <summary>
    /// Compares UIDs only. This is an overload taking ResourceItem, not an override of
    /// object.Equals, so collections using default equality do not call it.
    /// </summary>
    public bool Equals(ResourceItem anotherItem)
    {
        return string.Equals(this.UID, anotherItem.UID);
    }
}

public class BundleItem : Model
{
	public int version;
	public string bundle_name;
	public string url;
	public int priority;
	/// <summary>
	/// Keyed by each ResourceItem's UID, as UpdateInfo and GetResourceItem assume.
	/// </summary>
	public Dictionary<string, ResourceItem> resources;

	[NonSerialized] private bool _isReady = false;

	/// <summary>
	/// Setting the value copies it into every current resource, so items added afterwards keep
	/// their own flag.
	/// </summary>
	public bool IsReady
	{
		set
		{
			_isReady = value;

			if (resources != null)
			{
				foreach (ResourceItem item in this.resources.Values)
				{
					item.IsReady = _isReady;
				}
			}
		}
		get
		{
			return _isReady;
		}
	}

	/// <summary>
	/// Stamps bundle_name into each resource so BundleList.IsResourceItemAvailable can find the
	/// owning bundle; resources must be non-null.
	/// </summary>
	public override void DeserializedPostProcess()
	{
		foreach (ResourceItem item in this.resources.Values)
		{
			item.BundleName = this.bundle_name.ToString();
		}
		base.DeserializedPostProcess();
	}

	/// <summary>
	/// Readiness is applied to the existing resources first, then newInfo's items replace or add
	/// entries by UID and carry their own IsReady. Resources present only locally stay, and
	/// priority and bundle_name are not copied. Merged items do not get BundleName set here.
	/// </summary>
	public void UpdateInfo(BundleItem newInfo)
	{
		this.url = newInfo.url;
		this.version = newInfo.version;
		this.IsReady = newInfo.IsReady;

		foreach (ResourceItem item in newInfo.resources.Values)
		{
			if (this.resources.ContainsKey(item.UID))
			{
				this.resources[item.UID] = item;
			}
			else
			{
				this.resources.Add(item.UID, item);
			}
		}
	}

	public enum LoadingStatus
	{
		Loading,
		Caching,
		Finished
	}

	[NonSerialized]
	public LoadingStatus Status;

	/// <summary>
	/// Returns the instance stored in this bundle under the argument's UID, not the argument
	/// itself.
	/// </summary>
	public ResourceItem GetResourceItem( ResourceItem item )
	{
		if ( this.resources.ContainsKey( item.UID ) )
        {
			return this.resources[item.UID];
		}
		return null;
	}

	/// <summary>
	/// Shallow copy that shares the same resources dictionary with the original. IsReady is
	/// assigned before resources in the initializer, so the setter sees null resources and skips
	/// propagation. priority and Status are not copied.
	/// </summary>
	public BundleItem Clone()
	{
		BundleItem clonedBI = new BundleItem
		{
			IsReady = this.IsReady,
            version = this.version,
            bundle_name = this.bundle_name,
			url = this.url,
			resources = this.resources
		};
		return clonedBI;
	}

}

public class BundleUpdateItem : Model
{
	public int version;
	public string bundle_name;
}

public class BundleList : Model
{
	public List<BundleItem> bundles;
	public string get_new = "true";

	/// <summary>
	/// Name index that must stay in step with bundles; AddNewBundle and DeserializedPostProcess are
	/// the only places that fill it.
	/// </summary>
	private Dictionary<String, BundleItem> bundleForName;

	public BundleList()
	{
		this.bundles = new List<BundleItem>();
		this.bundleForName = new Dictionary<String, BundleItem>();
	}

	/// <summary>
	/// Builds the name index, then lets each bundle stamp its resources. A duplicate bundle name
	/// throws on Add, and so does running this twice on the same list.
	/// </summary>
	public override void DeserializedPostProcess()
	{
		foreach (BundleItem item in this.bundles)
		{
			this.bundleForName.Add(item.bundle_name, item);
			item.DeserializedPostProcess();
		}
	}

	public BundleItem GetBundleForName( string name )
	{
		BundleItem item = null;
		if ( this.bundleForName.ContainsKey( name ) )
        {
			item = this.bundleForName[name];
        }
        return item;
	}

	/// <summary>
	/// Returns the first bundle in list order holding the item's UID, or null.
	/// </summary>
	public BundleItem GetBundleContainsResource( ResourceItem item )
	{
		BundleItem bundleItem = null;
		foreach (BundleItem bi in this.bundles)
		{
			if(bi.GetResourceItem(item) != null)
            {
				bundleItem = bi;
                break;
            }			
		}
		return bundleItem;
	}

	/// <summary>
	/// Stores the argument itself in both the list and the index, and returns a clone that shares
	/// its resources dictionary.
	/// </summary>
	public BundleItem AddNewBundle(BundleItem bi)
	{
		BundleItem clonedBI = bi.Clone();
		this.bundles.Add(bi);
		this.bundleForName.Add(bi.bundle_name, bi);
		return clonedBI;

	}

	/// <summary>
	/// Matches by bundle_name, updates the existing bundle in place or adds the new one, and
	/// discards the clone AddNewBundle returns.
	/// </summary>
	public void AddOrUpdateBundle(BundleItem newBundle)
	{
		BundleItem bi = this.GetBundleForName(newBundle.bundle_name);
		if(bi != null)
		{
			bi.UpdateInfo(newBundle);
		}
		else
		{
			this.AddNewBundle(newBundle);
		}
	}

	/// <summary>
	/// Searches bundles in list order and returns the first stored item with the same UID, or null.
	/// </summary>
	public ResourceItem GetResourceItem( ResourceItem item )
	{
		ResourceItem resourceItem = null;
		foreach (BundleItem bi in this.bundles)
		{
			resourceItem = bi.GetResourceItem(item);
			if(resourceItem != null)
            {
                break;
            }
		}
		return resourceItem;
	}

	/// <summary>
	/// Looks up the bundle by the item's BundleName rather than its UID, so the name must already
	/// be set, as DeserializedPostProcess does.
	/// </summary>
	public bool IsResourceItemAvailable( ResourceItem item )
	{
		BundleItem bundle = this.GetBundleForName(item.BundleName);
		return bundle !=null && bundle.IsReady;
	}
}

// Friends Data model

public class FriendModel : Model
{
    public int uid;
    public string uuid;
    public string avatar;
    public string nickname;

    public int friend_num;
    public int max_friend_num;
    public string last_login;
    // only for facebook friend
    public string facebook_id;
    public int avatar_type;

    /// <summary>
    /// Static caches shared by all instances, loaded from Resources on first access. If the load
    /// yields no Texture2D, the cache stays null and the load is tried again on the next access.
    /// </summary>
    private static Texture2D _defaultAvatarMonster;
    private static Texture2D _defaultAvatarFacebook;

    public FriendModel()
    {
    }

    /// <summary>
    /// Copies profile fields, sets last_login to an empty string, and leaves uuid and
    /// max_friend_num at their defaults.
    /// </summary>
    public FriendModel(ProfileModel profile)
    {
        uid = profile.uid;
        avatar = profile.avatar;
        nickname = profile.nickname;
        friend_num = profile.friend_num;
        last_login = String.Empty;
        facebook_id = profile.facebook_id;
        avatar_type = profile.avatar_type;
    }

    public static Texture2D DefaultAvatarMonster
    {
        get
        {
            if (_defaultAvatarMonster == null)
            {
                _defaultAvatarMonster = Resources.Load("Default/empty_avatar") as Texture2D;
            }
            return _defaultAvatarMonster;
        }
    }

    public static Texture2D DefaultAvatarFacebook
    {
        get
        {
            if (_defaultAvatarFacebook == null)
            {
                _defaultAvatarFacebook = Resources.Load("Default/ava_facebook") as Texture2D;
            }
            return _defaultAvatarFacebook;
        }
    }

}

// Http Response Model
public class FriendListModel : Model
{

    public int friends_max_num;
    public int friends_exceed_num;
    public int current_friends_num;

    public List<FriendModel> request_incoming;
    public List<FriendModel> request_outgoing;
    public List<FriendModel> friends;

    public GlobalStory[] global_stories;

    /// <summary>
    /// A null list counts as zero, as do the two request counts below.
    /// </summary>
    public int FriendNum
    {
        get
        {
            int count = 0;
            if (friends != null)
            {
                count = friends.Count;
            }
            return count;
        }
    }

    public int OutcomingNum
    {
        get
        {
            int count = 0;
            if (request_outgoing != null)
            {
                count = request_outgoing.Count;
            }
            return count;
        }

    }

    public int IncomingNum
    {
        get
        {
            int count = 0;
            if (request_incoming != null)
            {
                count = request_incoming.Count;
            }
            return count;
        }
    }

    /// <summary>
    /// Creates the list even when friend is null, then inserts a non-null friend at the front so
    /// the newest entry comes first; the two request adders below follow the same pattern.
    /// </summary>
    public void AddFriend(FriendModel friend)
    {
        if (friends == null)
        {
            friends = new List<FriendModel>();
        }

        if (friend != null)
        {
            friends.Insert(0, friend);
        }

    }

    public void AddFriendOutgoingRequest(FriendModel friend)
    {
        if (request_outgoing == null)
        {
            request_outgoing = new List<FriendModel>();
        }

        if (friend != null)
        {
            request_outgoing.Insert(0, friend);
        }
    }

    public void AddFriendIncomingRequest(FriendModel friend)
    {
        if (request_incoming == null)
        {
            request_incoming = new List<FriendModel>();
        }

        if (friend != null)
        {
            request_incoming.Insert(0, friend);
        }
    }

    /// <summary>
    /// Removal goes through List.Remove, which relies on the element type's Equals. It returns
    /// false for a null friend or a null or empty list, and the same holds for the outgoing and
    /// friend removals.
    /// </summary>
    public bool RemoveFriendIncomingRequest(FriendModel friend)
    {
        bool removed = false;
        if (friend != null && request_incoming != null && request_incoming.Count > 0)
        {
            removed = request_incoming.Remove(friend);
        }
        return removed;
    }

    public bool RemoveFriendOutgoingRequest(FriendModel friend)
    {
        bool removed = false;
        if (friend != null && request_outgoing != null && request_outgoing.Count > 0)
        {
            removed = request_outgoing.Remove(friend);
        }
        return removed;
    }

    /// <summary>
    /// Allowed only when the uid is neither in the outgoing requests nor already a friend; incoming
    /// requests are not checked.
    /// </summary>
    public bool ValidateFriendRequest(int friendUid)
    {
        return FindOutgoingFriend(friendUid) == null && FindFriend(friendUid) == null;
    }

    public bool ValidateAcceptFriendRequest(int friendUid)
    {
        return FindFriend(friendUid) == null;
    }

    /// <summary>
    /// Returns the first non-null entry with the uid, or null when the list is null or has no
    /// match; the three lookups below pass one of this model's lists.
    /// </summary>
    public FriendModel FindFriend(int friendUid, List<FriendModel> friendList)
    {
        FriendModel findResult = null;
        if (friendList != null)
        {
            IEnumerable<FriendModel> query = from x in friendList where x != null && x.uid == friendUid select x;
            if (query != null && query.Count() > 0)
            {
                findResult = query.FirstOrDefault();
            }
        }
        return findResult;
    }

    public bool RemoveFriend(FriendModel friend)
    {
        bool removed = false;
        if (friend != null && friends != null && friends.Count > 0)
        {
            removed = friends.Remove(friend);
        }
        return removed;
    }

    public FriendModel FindFriend(int uid)
    {
        return FindFriend(uid, friends);
    }

    public FriendModel FindIncommingFriend(int uid)
    {
        return FindFriend(uid, request_incoming);
    }

    public FriendModel FindOutgoingFriend(int uid)
    {
        return FindFriend(uid, request_outgoing);
    }


}

public class MonsterCollectionModel : Model
{
	public int total_monsters;
	public int total_active;
    public List<MonsterStats> monsters;
    public GlobalStory[] global_stories;

}

public class SkillCollectionModel : Model
{
	public int total_skills;
	public int total_active;
	public List<Skill> skills;
}

public class MonsterStatusModel : Model
{
    public MonsterBase[] monsters;
}
