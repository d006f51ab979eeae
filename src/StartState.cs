using System;

/// <summary>
/// The start page, entered once the user is logged in and fetched: Start, and Settings for users
/// who logged in before.
/// </summary>
public class StartState : BaseState
{
	private static StartState _instance;
	public static StartState instance {
		get {
			if (_instance == null) {
				_instance = new StartState();
			}
			return _instance;
		}
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ViewsManager.Instance.ChangeView(this);
		ViewsManager.Instance.HideLoadingSpiner();
		((StartPageController)getController()).ShowGUI(true);
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<StartPageController>();
	}
}
