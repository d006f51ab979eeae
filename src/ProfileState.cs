using System;

/// <summary>
/// A profile: the user's own, or another user's when the state that opens it hands over a uid
/// (as the profile's wall does). Reads the profile from `/profile` before the screen is shown.
/// </summary>
public class ProfileState : BaseState
{
	private static ProfileState _instance;
	public static ProfileState Instance {
		get {
			if (_instance == null) {
				_instance = new ProfileState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The state that opened the profile, where Back returns. Coming back from the profile's own
	/// wall keeps the state that opened the profile before it.
	/// </summary>
	public IState lastState;

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		if (State.lastState != PostState.Instance)
		{
			lastState = State.lastState;
		}
		int uid = (data is int) ? (int)data : UserData.Instance.User.uid;
		LoadProfile(uid, onCompleted);
	}

	/// <summary>
	/// The profile is asked for by its owner's uid, e.g. {"friend_uid":42}.
	/// </summary>
	private void LoadProfile(int uid, Action<bool> onCompleted)
	{
		string jsonData = "{\"friend_uid\":" + uid + "}";
		ServerApi.Instance.ReadObject<ServerApiResponse<ProfileModel>, ProfileModel>(ApiProfile.Profile, jsonData, (error) =>
		{
			ViewsManager.Instance.ShowApiError(error as ApiError, () => LoadProfile(uid, onCompleted));
		}, (response) =>
		{
			ViewsManager.Instance.ChangeView(this);
			((ProfileController)getController()).profileData = response as ProfileModel;
			ViewsManager.Instance.HideLoadingSpiner();
			onCompleted(true);
		});
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<ProfileController>();
	}
}
