/// <summary>
/// String constants naming analytic events, grouped by game area: tutorials, area and maze maps,
/// maze battles, the main-screen features, and the event versions of the map and battle names;
/// AnalyticSave holds a list of strings.
/// </summary>
public class AnalyticEventName
{

    /// <summary>
    /// Generic markers; STOP's value is "end", not "stop".
    /// </summary>
    public const string START = "start";
    public const string STOP = "end";

    #region Tutorials
    /// <summary>
    /// Capitalisation varies across these values (Tutorial_1, Tutorial_2 and Tutorial_4 start upper
    /// case, the others lower case); each string is used exactly as written, so editing its case
    /// changes the event string.
    /// </summary>
    public const string TUTORIAL_1_CONVERSATION = "Tutorial_1_conversation";
    public const string TUTORIAL_2_ESCAPE_START = "Tutorial_2_escape_start";
    public const string TUTORIAL_2_ESCAPE_END = "Tutorial_2_escape_end";
    public const string TUTORIAL_3_CONVERSATION = "tutorial_3_conversation";
    public const string TUTORIAL_4_ELDER_BATTLE_START = "Tutorial_4_elder_battle_start";
    public const string TUTORIAL_4_ELDER_BATTLE_END = "Tutorial_4_elder_battle_end";
    public const string TUTORIAL_5_CONVERSATION = "tutorial_5_conversation";
    public const string TUTORIAL_6_MONSTER_BATTLE_START = "tutorial_6_monster_battle_start";
    public const string TUTORIAL_6_MONSTER_BATTLE_END = "tutorial_6_monster_battle_end";
    public const string TUTORIAL_7_CONVERSATION = "tutorial_7_conversation";
    #endregion

    #region AreaMap
    /// <summary>
    /// Region and area screens, their recovery events, and the maze lifecycle from start through
    /// pumpkin, escape and end.
    /// </summary>
    public const string REGION_MAP = "region_map";
    public const string AREA_MAP = "area_map";
    public const string AREA_MAP_RECOVER = "area_map_recover";
    public const string MAZE_MAP_START = "maze_map_start";
    public const string MAZE_MAP_BEFORE_RECOVER = "maze_map_before_recover";
    public const string MAZE_MAP_RECOVER = "maze_map_recover";
    public const string AREA_MAP_BEFORE_RECOVER = "area_map_before_recover";
    public const string MAZE_MAP_PUMPKIN = "maze_map_pumpkin";
    public const string MAZE_MAP_ESCAPE = "maze_map_escape";
    public const string MAZE_MAP_END = "maze_map_end"; //  use when user die
    #endregion

    #region Maze Battle
    /// <summary>
    /// Battle start, revive and end inside a maze, paired with the EVENT_MAZE_BATTLE names below.
    /// </summary>
    public const string MAZE_BATTLE_START = "maze_battle_start";
    public const string MAZE_BATTLE_REVIVE = "maze_battle_revive";
    public const string MAZE_BATTLE_END = "maze_battle_end";
    #endregion

    #region MyTop
    /// <summary>
    /// Each MyTop feature has a base screen name plus suffixed constants for actions inside it,
    /// e.g. PUMPKIN_PATCH with _PLANT, _DIARY and _COLLECT.
    /// </summary>
    public const string MAIN = "main";
    public const string PUMPKIN_PATCH = "pumpkin_patch";
    public const string PUMPKIN_PATCH_PLANT = "pumpkin_patch_plant";
    public const string PUMPKIN_PATCH_DIARY = "pumpkin_patch_diary";
    public const string PUMPKIN_PATCH_COLLECT = "pumpkin_patch_collect";

    public const string FARMERS_MARKET = "farmers_market";
    public const string FARMERS_MARKET_POSTER = "farmers_market_poster";
    public const string FARMERS_MARKET_BUY = "farmers_market_buy";

    /// <summary>
    /// The value does not follow the constant name: it is "last_three_gacha_users", so searching
    /// event data for "breaking_news" finds nothing.
    /// </summary>
    public const string FARMERS_BREAKING_NEWS = "last_three_gacha_users";

    /// <summary>
    /// Fright club screen with leaderboard, reward, recovery and battle start/end events.
    /// </summary>
    public const string FRIGHT_CLUB = "fright_club";
    public const string FRIGHT_CLUB_LEADER_BOARD = "fright_club_leader_board";
    public const string FRIGHT_CLUB_REWARD = "fright_club_reward";
    public const string FRIGHT_CLUB_RECOVER = "fright_club_recover";
    public const string FRIGHT_CLUB_BATTLE_START = "fright_club_battle_start";
    public const string FRIGHT_CLUB_BATTLE_END = "fright_club_battle_end";

    public const string DOJO = "dojo";
    public const string DOJO_BATTLE_START = "dojo_battle_start";
    public const string DOJO_BATTLE_END = "dojo_battle_end";

    public const string CAFE = "cafe";
    public const string CAFE_SEARCH = "cafe_search";

    /// <summary>
    /// Invitation and friend-request actions share the cafe prefix.
    /// </summary>
    public const string CAFE_INVITATION_SEND = "cafe_invitation_send";
    public const string CAFE_INVITATION_CODE_INPUT = "cafe_invitation_code_input";
    public const string CAFE_FRIEND_REQUEST = "cafe_friend_request";

	public const string MY_TEAM = "my_team";
	
	public const string MY_TEAM_CHANGE = "my_team_change";
	
	public const string MY_TEAM_RECOVER = "my_team_recover";
	
    /// <summary>
    /// Monster mix actions: enhance, inherit, limit break and sell.
    /// </summary>
    public const string MONSTER_MIX = "monster_mix";
    public const string MONSTER_MIX_ENHANCE = "monster_mix_enhance";
    public const string MONSTER_MIX_INHERIT = "monster_mix_inherit";
    public const string MONSTER_MIX_LIMIT_BREAK = "monster_mix_limit_break";
    public const string MONSTER_MIX_SELL = "monster_mix_sell";

	public const string PROFILE = "profile";

	public const string PROFILE_CHAT = "profile_chat";
	public const string PROFILE_CHAT_POST = "profile_chat_post";

	public const string COLLECTION = "collection";

    public const string COLLECTION_SKILL = "collection_skill";

	public const string GIFT = "gift";

	public const string NEWS = "news";

	public const string BANK = "bank";
	public const string BANK_BUY = "bank_buy";

	public const string HELP = "help";

	public const string SETTING = "setting";

	public const string SETTING_CHANGE = "setting_change";
    #endregion

    #region EVENT
    /// <summary>
    /// Mirrors the AreaMap and Maze Battle names with an "event_" prefix, except that there is no
    /// event counterpart of REGION_MAP, AREA_MAP_BEFORE_RECOVER or MAZE_MAP_BEFORE_RECOVER.
    /// </summary>
    public const string EVENT_AREA_MAP = "event_area_map";
    public const string EVENT_AREA_MAP_RECOVER = "event_area_map_recover";
    public const string EVENT_MAZE_MAP_START = "event_maze_map_start";
    public const string EVENT_MAZE_MAP_RECOVER = "event_maze_map_recover";
    public const string EVENT_MAZE_MAP_PUMPKIN = "event_maze_map_pumpkin";
    public const string EVENT_MAZE_MAP_ESCAPE = "event_maze_map_escape";
    public const string EVENT_MAZE_MAP_END = "event_maze_map_end"; //  use when user die

    public const string EVENT_MAZE_BATTLE_START = "event_maze_battle_start";
    public const string EVENT_MAZE_BATTLE_REVIVE = "event_maze_battle_revive";
    public const string EVENT_MAZE_BATTLE_END = "event_maze_battle_end";

    #endregion
}

/// <summary>
/// A list of strings under the field name data; nothing in this class fills or reads it.
/// </summary>
public class AnalyticSave
{
    public System.Collections.Generic.List<string> data;
}
