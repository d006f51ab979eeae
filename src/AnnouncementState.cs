using System;

/// <summary>
/// The announcement list, entered from the home menu with the announcements to show; its Back posts the
/// read ones and returns to the home menu.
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
		AnnouncementController controller = (AnnouncementController)getController();
		controller.anouncementModel = announcement ?? UserData.Instance.announcement;
		controller.Init();
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<AnnouncementController>();
	}
}
