using System;

/// <summary>
/// A profile's wall. Shows the profile handed over in profileData, and goes back to a profile
/// by its owner's uid.
/// </summary>
public class PostState : BaseState
{
	private static PostState _instance;
	public static PostState Instance {
		get {
			if (_instance == null) {
				_instance = new PostState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The profile whose wall is shown; set by the profile screen as it opens the wall.
	/// </summary>
	public ProfileModel profileData;

	/// <summary>
	/// The uid of the profile to go back to, handed to ProfileState through getData.
	/// </summary>
	private int profileUid;

	/// <summary>
	/// Goes back to the user's own profile.
	/// </summary>
	public void GoToProfile()
	{
		GoToProfile(UserData.Instance.User.uid);
	}

	/// <summary>
	/// Goes back to the profile of the given user.
	/// </summary>
	public void GoToProfile(int uid)
	{
		profileUid = uid;
		State.setState(ProfileState.Instance);
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ViewsManager.Instance.ChangeView(this);
		((PostController)getController()).profileModel = profileData;
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

	public override object getData(IState nextStage)
	{
		if (nextStage == ProfileState.Instance)
		{
			return profileUid;
		}
		return null;
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<PostController>();
	}
}
