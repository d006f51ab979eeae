/*
 * Shows one friend row: the name and last-login text, plus the avatar when given a Friend.
 */
using UnityEngine;

public class FriendView : MonoBehaviour
{
    public UITexture avatar;
    public UILabel username;
	public UILabel lastLogin;

	public GestureComponent gestureComponent;
	public GameObject selectBox;

	void Start () 
	{

	}

	/// <summary>
	/// This overload leaves the avatar untouched.
	/// </summary>
	public void ShowFriend(FriendModel friend) 
	{	
		username.text = friend.nickname;
		lastLogin.text = friend.last_login;
	}
	
	public void ShowFriend(Friend f)
	{
		username.text = f.name;
		lastLogin.text = f.last_login;
		GUIHelper.SetUserAvatar(avatar, f);
    }

	private void OnHold() 
	{

	}

	private void OnSwipe(SwipeComponent.SwipeDirection dir)
	{

	}
}
