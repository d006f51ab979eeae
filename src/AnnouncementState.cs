using System;

/// <summary>
/// The announcement list, entered from the home menu with the announcements to show. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class AnnouncementState : IState
{
	private static AnnouncementState _instance;
	public static AnnouncementState Instance {
		get {
			if (_instance == null) {
				_instance = new AnnouncementState();
			}
			return _instance;
		}
	}

	private StateNode parentNode = new StateNode(NullState.instance);

	public Announcement announcement;

	public void SetData(Announcement data)
	{
		announcement = data;
	}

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
