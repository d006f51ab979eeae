using System;

/// <summary>
/// The empty root of every state chain: the current state before the first switch and after the
/// app closes. It shows no screen.
/// </summary>
public class NullState : IState
{
	private static NullState _instance;
	public static NullState instance {
		get {
			if (_instance == null) {
				_instance = new NullState();
			}
			return _instance;
		}
	}

	private StateNode parentNode = new StateNode(null);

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
