using System;

/// <summary>
/// The adventure: the area map, entered from the home menu. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class AdventureState : IState
{
	private static AdventureState _instance;
	public static AdventureState instance {
		get {
			if (_instance == null) {
				_instance = new AdventureState();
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
