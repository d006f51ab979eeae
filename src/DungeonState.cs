using System;
using System.Collections.Generic;

/// <summary>
/// A dungeon run. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class DungeonState : BaseState
{
	private static DungeonState _instance;
	public static DungeonState instance {
		get {
			if (_instance == null) {
				_instance = new DungeonState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The dungeon being run, as the server sent it; null until one is loaded.
	/// </summary>
	public Dungeon CurrentDungeon { get; set; }

	/// <summary>
	/// The result of the box finished last (a pumpkin taken, a fight over), which the map reads
	/// once the box is done.
	/// </summary>
	public DungeonBoxResult BoxResult { get; set; }

	/// <summary>
	/// Logs a maze event under its position, named as the position is (MAZE_MAP_PUMPKIN is
	/// "maze_map_pumpkin"), with the dungeon being run.
	/// </summary>
	public void LogMazeEvent(AnalyticPositionConstant position)
	{
		Dictionary<string, object> properties = null;
		if (CurrentDungeon != null)
		{
			properties = new Dictionary<string, object>();
			properties.Add("area_id", CurrentDungeon.area_id);
			properties.Add("stage_id", CurrentDungeon.stage_id);
			properties.Add("dungeon_id", CurrentDungeon.dungeon_id);
			properties.Add("level", CurrentDungeon.level);
		}
		TrackEvent.Intance.LogEvent(position.ToString().ToLower(), position, properties);
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ViewsManager.Instance.ChangeView(this);
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return null;
	}
}
