using System;

/// <summary>
/// The pumpkin patch, from the home screen's Pumpkin button: shows its screen on the garden page,
/// which reads the garden from the server and hides the spinner when it has it.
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
		ViewsManager.Instance.GetController<PumpkinController>().ShowGarden();
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<PumpkinController>();
	}
}
