using System;

/// <summary>
/// The stage map of an area. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class StageState : BaseState
{
	private static StageState _instance;
	public static StageState instance {
		get {
			if (_instance == null) {
				_instance = new StageState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The level (difficulty) chosen on the stage map for the dungeon about to be entered, as
	/// DungeonStatus numbers it: 1 easy, 2 normal, 3 difficult.
	/// </summary>
	public int dungeonLevel;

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
