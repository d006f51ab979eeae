using System;

/// <summary>
/// The announcement list, entered from the home menu with the announcements to show. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class AnnouncementState : BaseState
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

	public Announcement announcement;

	public void SetData(Announcement data)
	{
		announcement = data;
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
