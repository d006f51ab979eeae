using System;

/// <summary>
/// The fright club (PvP). Holds the arena and the player's PvP page data. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class PvPState : IState
{
	private static PvPState _instance;
	public static PvPState Instance {
		get {
			if (_instance == null) {
				_instance = new PvPState();
			}
			return _instance;
		}
	}

	private StateNode parentNode = new StateNode(NullState.instance);

	public int arena_id;
	public PvPMainPageModel pvpData;

	/// <summary>
	/// Copies the hp and sp of revived monsters onto the PvP deck, matched by user_monster_id.
	/// </summary>
	public void SyncReviveMonsters(MonsterStats[] monsters)
	{
		foreach (MonsterStats revived in monsters) {
			foreach (MonsterStats m in pvpData.deck) {
				if (m != null && m.user_monster_id == revived.user_monster_id) {
					m.current_hp = revived.current_hp;
					m.current_sp = revived.current_sp;
				}
			}
		}
	}

	public StateNode getStateParentNode()
	{
		return parentNode;
	}

	public bool canEnter()
	{
		return true;
	}

	public void setup(Action<bool> onCompleted, object data = null)
	{
		ViewsManager.Instance.ChangeView(this);
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

	public bool cleanup()
	{
		return true;
	}

	public object getData(IState nextStage)
	{
		return null;
	}

	public GUIController getController()
	{
		return null;
	}
}
