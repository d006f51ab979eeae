/// <summary>
/// What sets a story off. Each value is the place id the story is filed under
/// (GlobalStory.place_id, numbered as GUIController.Place).
/// </summary>
public enum TriggerEvent
{
	/// <summary>
	/// Entering a box of a dungeon map: an adventure story.
	/// </summary>
	ADVENTURE_ENTER_BOX = 2,
}
