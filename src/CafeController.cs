using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The cafe: the player's friends, the friend requests received and sent, the invitation code entry
/// and the search for a player by uid. A tapped row offers what can be done with that player.
/// </summary>
public class CafeController : GUIController
{
	/// <summary>
	/// ApiCafe.respond_type values of /friend/respond.
	/// </summary>
	public const int RESPOND_ACCEPT = 1;
	public const int RESPOND_DECLINE = 0;

	public UIButton buttonBack;
	public UIButton buttonInvite;
	public UIInput inputSearch;
	public UILabel labelFriendNum;
	public UIGrid gridIncoming;
	public UIGrid gridOutgoing;
	public UIGrid gridFriends;
	public FriendView prefabFriendView;

	void Start()
	{
		UIEventListener.Get(buttonBack.gameObject).onClick = OnButtonBackClick;
		UIEventListener.Get(buttonInvite.gameObject).onClick = OnButtonInviteClick;
		inputSearch.onSubmit = OnSearchSubmit;
	}

	/// <summary>
	/// Lays out the three lists, one row a player, each row named after the player's uid.
	/// </summary>
	public void ShowFriends(FriendListModel friendList)
	{
		labelFriendNum.text = friendList.current_friends_num + "/" + friendList.friends_max_num;
		ShowRows(gridIncoming, friendList.request_incoming, OnIncomingClick);
		ShowRows(gridOutgoing, friendList.request_outgoing, OnOutgoingClick);
		ShowRows(gridFriends, friendList.friends, OnFriendClick);
	}

	private void ShowRows(UIGrid grid, List<FriendModel> friends, Action<FriendModel> onClick)
	{
		GUIHelper.DestroyChild(grid.gameObject);
		if (friends != null) {
			foreach (FriendModel friend in friends) {
				FriendModel rowFriend = friend;
				GameObject row = Instantiate(prefabFriendView.gameObject) as GameObject;
				row.name = friend.uid.ToString();
				row.transform.parent = grid.transform;
				row.transform.localScale = Vector3.one;
				FriendView view = row.GetComponent<FriendView>();
				view.ShowFriend(friend);
				GUIHelper.SetUserAvatar(view.avatar, friend.avatar_type, friend.avatar);
				UIEventListener.Get(row).onClick = go => onClick(rowFriend);
			}
		}
		grid.repositionNow = true;
	}

	private void OnButtonBackClick(GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(MainMenuState.Instance);
	}

	/// <summary>
	/// An accepted code makes a friend, so the lists are read again when the popup closes on it.
	/// </summary>
	private void OnButtonInviteClick(GameObject go)
	{
		InvitePopup invitePopup = ViewsManager.Instance.GetController<InvitePopup>(GUIType.POPUP);
		invitePopup.GetComponent<Popup>().OnHide = popup => {
			if (invitePopup.IsValidateFriend) {
				Reload();
			}
		};
		invitePopup.Show();
	}

	/// <summary>
	/// The typed uid is looked up; a player found opens its profile, where a request can be sent.
	/// </summary>
	private void OnSearchSubmit(string text)
	{
		int uid;
		if (!int.TryParse(text.Trim(), out uid)) {
			return;
		}
		ApiCafe body = new ApiCafe();
		body.friend_uids.Add(uid);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<FriendModel>, FriendModel>(ApiCafe.SearchFriends, body, error => {
			ViewsManager.Instance.HideLoadingSpiner();
			ViewsManager.Instance.ShowApiError(error as ApiError);
		}, response => {
			CafeState.Instance.ShowProfile((response as FriendModel).uid);
		});
	}

	private void OnIncomingClick(FriendModel friend)
	{
		MessageBox.Show("Friend Request", friend.nickname + " wants to be your friend.", "Accept", "Decline", true,
			() => Send(ApiCafe.RespondFriends, friend, RESPOND_ACCEPT),
			() => Send(ApiCafe.RespondFriends, friend, RESPOND_DECLINE));
	}

	private void OnOutgoingClick(FriendModel friend)
	{
		MessageBox.Show("Friend Request", "Your request to " + friend.nickname + " is waiting.", "Withdraw", "Close", true,
			() => Send(ApiCafe.CancelFriends, friend, 0));
	}

	private void OnFriendClick(FriendModel friend)
	{
		MessageBox.Show(friend.nickname, friend.last_login, "Profile", "Remove", true,
			() => CafeState.Instance.ShowProfile(friend.uid),
			() => Send(ApiCafe.RemoveFriends, friend, 0));
	}

	/// <summary>
	/// Posts one friend's uid to a friend path, then shows the lists again.
	/// </summary>
	private void Send(string api, FriendModel friend, int respondType)
	{
		ApiCafe body = new ApiCafe();
		body.respond_type = respondType;
		body.friend_uids.Add(friend.uid);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<FriendListModel>, FriendListModel>(api, body, error => {
			ViewsManager.Instance.HideLoadingSpiner();
			ViewsManager.Instance.ShowApiError(error as ApiError);
		}, response => Reload());
	}

	private void Reload()
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		CafeState.Instance.LoadFriends(friendList => {
			ShowFriends(friendList);
			ViewsManager.Instance.HideLoadingSpiner();
		});
	}
}
