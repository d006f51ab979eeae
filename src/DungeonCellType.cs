/// <summary>
/// Kinds of dungeon map cell that are not boxes. Their values share the key space of box ids
/// (which start at 1) in the map's box table, so they stay at or below 0.
/// </summary>
public enum DungeonCellType
{
	/// <summary>
	/// The door the run starts from: the player stands there while current_position is 0.
	/// </summary>
	ENTRANCE_DOOR = 0,
}
