using UnityEngine;

/// <summary>
/// The first scene's boot behaviour. It holds the scene's managers, logs in, brings in the user
/// and opens the start page; the start page and the home menu route on through it.
/// </summary>
public class GameFlowBehaviour : MonoBehaviour
{
	public SessionManager sessionManager;
	public ViewsManager viewsManager;
	public SoundManager soundManager;

	void Start()
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		Login();
	}

	void Login()
	{
		SessionManager.Instance.StartLogin(delegate(bool success, string message) {
			if (success) {
				PrepareUser();
			}
			else {
				ViewsManager.Instance.ShowNetworkError(Login, null, message);
			}
		});
	}

	/// <summary>
	/// An unknown user is created as a guest, a guest is registered; then the announcements and the
	/// user are fetched.
	/// </summary>
	void PrepareUser()
	{
		switch (UserData.Instance.CurrentUserStatus) {
		case UserData.UserStatus.Unknown:
			UserData.Instance.InitUserData(delegate(bool success) { PrepareUser(); });
			break;
		case UserData.UserStatus.Initizaled:
			UserData.Instance.RegisterUser(delegate(bool success) { PrepareUser(); });
			break;
		default:
			UserData.Instance.FetchAnnouncement(delegate(bool success) { FetchUser(); });
			break;
		}
	}

	void FetchUser()
	{
		UserData.Instance.FetchUserData(delegate(bool success) {
			if (success) {
				// At once, so the login bonus check after this listener sees the start page and holds the bonus for home.
				State.setState(StartState.instance, null, false, true);
			}
			else {
				ViewsManager.Instance.ShowNetworkError(FetchUser);
			}
		});
	}

	public static void RouteDefaultFlow()
	{
		State.setState(MainMenuState.Instance);
	}

	/// <summary>
	/// Goes to the screen of the tutorial's current place; the menu steps and places without a
	/// screen of their own go to the home menu. The screens read the steps' stories from the user's
	/// tutorial data, so the current place is loaded into it first when it does not hold it yet.
	/// </summary>
	public static void RouteTutorialFlow()
	{
		TutorialModel tutorial = UserData.Instance.User.tutorial_data;
		if (tutorial.place != null && tutorial.place.place_id == tutorial.current_place_id) {
			RouteTutorialPlace();
			return;
		}
		ApiTutorialMark placeParam = new ApiTutorialMark();
		placeParam.place_id = tutorial.current_place_id;
		ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place, placeParam,
		delegate(object error) {
			ViewsManager.Instance.ShowApiError(error as ApiError, RouteTutorialFlow, null);
		},
		delegate(object response) {
			tutorial.place = (response as TutorialModel).place;
			RouteTutorialPlace();
		}, RequestType.POST);
	}

	static void RouteTutorialPlace()
	{
		GUIController.Place place = UserData.Instance.TutorialPlace;
		IState state = State.GetState(place);
		if (place == GUIController.Place.STAGE_MAP) {
			state = StageState.instance;
		}
		else if (place == GUIController.Place.DUNGEON) {
			state = DungeonState.instance;
		}
		else if (state == NullState.instance) {
			state = MainMenuState.Instance;
		}
		State.setState(state);
	}
}
