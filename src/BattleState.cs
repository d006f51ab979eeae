using System;

/// <summary>
/// A battle. Keeps the monsters' status as a revive left it. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class BattleState : BaseState
{
	private static BattleState _instance;
	public static BattleState instance {
		get {
			if (_instance == null) {
				_instance = new BattleState();
			}
			return _instance;
		}
	}

	public MonsterStats[] monsterStatus;

	public void StoreMonsterStatus(MonsterStats[] monsters)
	{
		monsterStatus = monsters;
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
