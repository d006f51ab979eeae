using System;

/// <summary>
/// What most states share: a child of NullState that can always be entered, needs no cleanup and
/// hands the next state no data. Each state sets up its own screen and names its controller.
/// </summary>
public abstract class BaseState : IState
{
	private StateNode parentNode = new StateNode(NullState.instance);

	public virtual StateNode getStateParentNode()
	{
		return parentNode;
	}

	public virtual bool canEnter()
	{
		return true;
	}

	public abstract void setup(Action<bool> onCompleted, object data = null);

	public virtual bool cleanup()
	{
		return true;
	}

	public virtual object getData(IState nextStage)
	{
		return null;
	}

	public abstract GUIController getController();
}
