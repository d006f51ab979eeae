/// <summary>
/// PvP routes held as compile-time constants for the top page, deck and arena changes, refresh,
/// battle registration, saving, escape and leaderboard.
/// </summary>
public class ApiPVP  {

public const string MAIN_PAGE = "/pvp/top" ;
public const string CHANGE_DECK = "/pvp/change_deck";
public const string REGISTER_ARENA  = "/pvp/change_arena";
public const string REFRESH = "/pvp/refresh";
public const string FIGHT = "/pvp/register_battle";
public const string SAVE_RESULT = "/pvp/save";
public const string ESCAPE = "/pvp/escape";
public const string LEADER_BOARD = "/pvp/leaderboard";	
}
