using System;

/// <summary>
/// What most states share: a child of NullState that can always be entered, needs no cleanup and
/// hands the next state no data, and shows its screen. Each state names its controller.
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

	/// <summary>
	/// Shows the state's screen, which loads what it needs itself.
	/// </summary>
	public virtual void setup(Action<bool> onCompleted, object data = null)
	{
		ViewsManager.Instance.ChangeView(this);
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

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
