/// <summary>
/// Ten identifiers numbered 0 to 9 by order, so inserting one shifts later values.
/// </summary>
public enum ServerApiType 
{ 
	Adventure = 0,
	AdventureArea,
	AdventureStage,
	AdventureDungeon,
	DungeonExplore,
	DungeonEscape,
	DungeonClear,
	DungeonAwakenSkill,
	EventInfo,
	EventReward,
}
