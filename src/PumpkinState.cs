using System;

/// <summary>
/// The pumpkin patch. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class PumpkinState : BaseState
{
	private static PumpkinState _instance;
	public static PumpkinState Instance {
		get {
			if (_instance == null) {
				_instance = new PumpkinState();
			}
			return _instance;
		}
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
