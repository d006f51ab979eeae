/// <summary>
/// The lodge: team, news, gifts, mixing, profile and collection. Its screen wires its own buttons,
/// badges and tutorial when it starts.
/// </summary>
public class LodgeState : BaseState
{
	private static LodgeState _instance;
	public static LodgeState Instance {
		get {
			if (_instance == null) {
				_instance = new LodgeState();
			}
			return _instance;
		}
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<LodgeController>();
	}
}
