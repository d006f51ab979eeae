using System;

/// <summary>
/// The home village. Binds the menu's buttons, fetches the notices, runs the menu tutorial when the user
/// is in it, then shows the player's status (badges, notice popups, login bonus) and the PvP countdown.
/// </summary>
public class MainMenuState : BaseState
{
	private static MainMenuState _instance;
	public static MainMenuState Instance {
		get {
			if (_instance == null) {
				_instance = new MainMenuState();
			}
			return _instance;
		}
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ViewsManager.Instance.ChangeView(this);
		HomeMenu menu = (HomeMenu)getController();
		menu.BindEventListener();
		menu.curDeck = UserData.Instance.User.CurrentDeck;
		menu.curMonsterIndex = 0;
		menu.enableSwap = !UserData.Instance.IsTutorial;

		HttpRequest.OnSuccess onReady = delegate(object response) {
			menu.DisplayPlayerStatus();
			if (menu.TutorialMode <= 0)
			{
				menu.StartPvPCountDown();
			}
			ViewsManager.Instance.HideLoadingSpiner();
			onCompleted(true);
		};
		// The notices are fetched again (served from the cache unless a popup or a read list made it
		// stale) so the badge and the popups show what the server holds.
		UserData.Instance.FetchAnnouncement(delegate(bool success) {
			if (UserData.Instance.IsTutorial)
			{
				menu.CheckTutorial(onReady);
			}
			else
			{
				onReady(null);
			}
		});
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<HomeMenu>();
	}
}
