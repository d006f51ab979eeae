/*
 * Shows the start page's start and settings buttons. Opening settings hides this page and
 * subscribes to SettingController.onHidden. When settings close, the handler unsubscribes and
 * shows the page again, so subscriptions never build up over repeated opens.
 */
using UnityEngine;
using Mobage;

public class StartPageController : GUIController {

	public UIBaseButton startGameButton;
	public UIBaseButton settingButton;

	private SettingController settingController;

	// Use this for initialization
	void Start () {
		startGameButton.Clicked += OnStartGameClicked;
		settingButton.Clicked += OnSettingClicked;
		// GUIType.NONE is passed as the lookup argument, and OnSettingClicked repeats the lookup
		// if this one returned null.
		settingController = ViewsManager.Instance.GetController<SettingController>(GUIType.NONE);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ShowGUI (bool show)
	{
		if (show) {
			// Event status is refreshed only when the page is being shown.
			EventManager.Instance.UpdateEventStatus(UserData.Instance.User.event_data);
		}
		startGameButton.gameObject.transform.parent.gameObject.SetActive(show);
		// The settings button appears only for a user who has logged in before, and buttons are
		// hidden by toggling their parent objects.
		settingButton.gameObject.transform.parent.gameObject.SetActive(show && SessionManager.Instance.HasLoggedInBefore);
	}

	// Event Handler
	void OnStartGameClicked(UIBaseButton button)
	{
		ViewsManager.Instance.ShowLoadingSpiner (true, true);

		if (UserData.Instance.IsTutorial)
		{
			// The tutorial path clears the loading screen before routing.
			ViewsManager.Instance.ClearLoadingScreen();
			GameFlowBehaviour.RouteTutorialFlow ();
		}
		else
		{
			GameFlowBehaviour.RouteDefaultFlow ();
		}
	}

	void OnSettingClicked(UIBaseButton button)
	{
		if (settingController == null)
		{
			settingController = ViewsManager.Instance.GetController<SettingController>(GUIType.NONE);
		}
		settingController.onHidden += OnSettingHidden;
		ShowGUI(false);
		settingController.Show();
	}

	private void OnSettingHidden(SettingController sc)
	{
		settingController.onHidden -= OnSettingHidden;
		ShowGUI(true);
	}
}
