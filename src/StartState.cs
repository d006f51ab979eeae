using System;

/// <summary>
/// The start page, entered once the user is logged in and fetched: Start, and Settings for users
/// who logged in before.
/// </summary>
public class StartState : IState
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

	private StateNode parentNode = new StateNode(NullState.instance);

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
		((StartPageController)getController()).ShowGUI(true);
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
		return ViewsManager.Instance.GetController<StartPageController>();
	}
}
