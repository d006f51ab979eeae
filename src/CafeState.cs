using System;

/// <summary>
/// The cafe: friends and invitations. Reads the friend list from `/friends` before the screen is
/// shown, and hands the uid of the player whose profile is opened from here to the profile.
/// </summary>
public class CafeState : BaseState
{
	private static CafeState _instance;
	public static CafeState Instance {
		get {
			if (_instance == null) {
				_instance = new CafeState();
			}
			return _instance;
		}
	}

	private int profileUid;

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		LoadFriends(friendList => {
			ViewsManager.Instance.ChangeView(this);
			((CafeController)getController()).ShowFriends(friendList);
			ViewsManager.Instance.HideLoadingSpiner();
			onCompleted(true);
		});
	}

	/// <summary>
	/// Reads the friend list and keeps it, where the profile records the requests it sends.
	/// </summary>
	public void LoadFriends(Action<FriendListModel> onLoaded)
	{
		ServerApi.Instance.ReadObject<ServerApiResponse<FriendListModel>, FriendListModel>(ApiCafe.GetFriendList, new ApiCafe(), error => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => LoadFriends(onLoaded));
		}, response => {
			FriendListModel friendList = response as FriendListModel;
			friendList.save(string.Empty);
			UserData.Instance.numberFriendRequest = friendList.IncomingNum;
			onLoaded(friendList);
		});
	}

	/// <summary>
	/// Opens the profile of the player with this uid; Back there returns to the cafe.
	/// </summary>
	public void ShowProfile(int uid)
	{
		profileUid = uid;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(ProfileState.Instance);
	}

	public override object getData(IState nextStage)
	{
		return nextStage == ProfileState.Instance ? (object)profileUid : null;
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<CafeController>();
	}
}
