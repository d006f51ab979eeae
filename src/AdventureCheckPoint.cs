/// <summary>
/// Named adventure checkpoints with fixed, non-contiguous integer values from 3 to 22.
/// </summary>
public enum AdventureCheckPoint
{
  stage_map = 3,
  node_hint = 4,
  dungeon_hint = 5,
  start_dungeon = 6,
  recover = 16,
  finish_dungeon = 19,
  back_menu = 20,
  open_pumpkin_path = 21,
  end = 22,
}
