using System;

/// <summary>
/// The pumpkin patch. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class PumpkinState : IState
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
