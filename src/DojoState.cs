/// <summary>
/// The dojo: practice battles. Shows the dojo screen, which reads the player's monsters itself, and
/// starts the practice battle it asks for.
/// </summary>
public class DojoState : BaseState
{
	private static DojoState _instance;
	public static DojoState Instance {
		get {
			if (_instance == null) {
				_instance = new DojoState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The practice battle being started, handed to the battle on the switch.
	/// </summary>
	private BattleData battleData;

	/// <summary>
	/// Starts a practice battle with the chosen monsters against the dojo's enemies.
	/// </summary>
	public void GotoBattle(BattleData data)
	{
		battleData = data;
		State.setState(BattleState.instance);
	}

	public override object getData(IState nextStage)
	{
		return nextStage == BattleState.instance ? battleData : null;
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<DojoController>();
	}
}
