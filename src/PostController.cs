/*
 * Shows the wall posts of one profile as a scrolling list and lets the current user add a post or
 * delete a post they are allowed to remove. The class is the list's data source: the row count,
 * row size and row views all come from profileModel.feeds. Focus callbacks from the list set
 * selectedItem and enable the delete button through CheckCommentOwner. Posting and deleting go
 * through ServerApi as POST requests. On success, the callbacks edit profileModel.feeds locally
 * and call listPost.OnDataSourceChanged, so the list redraws without reloading.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PostController : GUIController, IListViewDataBinding {

	public ProfileModel profileModel;
	//ผู้ใช้งาน
	private int uid = 0;
	//ตัวเปิดเข้าที่เลือก
	private int selectedItem = -1;	
	//ปุ่ม
	public GameObject buttonBack;
	public GameObject buttonHelp;
	public GameObject buttonDelete;
	public GameObject buttonComment;
	public ListView listPost;
	public GameObject postElementPrefab;
	public ProfileInputStatusPopup prefabProfileInputStatusPopup;
	private ProfileInputStatusPopup popupInput;
	public ConfirmRemovePopup prefabConfirmRemovePopup;
	private ConfirmRemovePopup popupDeleteConfirm;

	void Update ()
	{
	}

	// Use this for initialization
	void Start () {
		uid = UserData.Instance.User.uid;
		UIEventListener.Get(buttonBack).onClick = OnButtonBackClick;
		UIEventListener.Get(buttonHelp).onClick = OnButtonHelpClick;
		UIEventListener.Get(buttonDelete).onClick = OnButtonDeleteClick;
		UIEventListener.Get(buttonComment).onClick = OnButtonCommentClick;
		listPost.SetDataSource(this);
		//ปิดการใช้งาน ของ delete
		GUIHelper.EnableWidgetButton(buttonDelete.gameObject, false, false);
		
		TrackEvent.Intance.LogEvent ("profile_chat", AnalyticPositionConstant.PROFILE_CHAT, null);
	}
	
	//ผู้ใช้งาน
	private void OnButtonBackClick(GameObject go)
	{
		//กลับไปหน้า Profile
		if(profileModel.uid == uid){
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			ViewsManager.Instance.ShowOverlayBackground(false, true);
			//กลับไปหน้า Profile
			PostState.Instance.GoToProfile();
		}
		else{
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			//กลับไปหน้า Profile
			PostState.Instance.GoToProfile(profileModel.uid);
		}
	}

	private void OnButtonHelpClick(GameObject go)
	{
		GUIHelper.ShowHelp("the_lodge_profile", null);
	}

	private void OnButtonDeleteClick(GameObject go)
	{
		// A new popup is created on each click. The listener delegates receive the popup's buttons
		// and wire their clicks: Remove calls _DeleteComment and Quit only hides the popup.
		popupDeleteConfirm = PopupManager.Instance.CreatePopup<ConfirmRemovePopup>(prefabConfirmRemovePopup);
		popupDeleteConfirm.btnRemoveListener = delegate(GameObject button) {UIEventListener.Get(button).onClick =  remove =>{_DeleteComment();};};
		popupDeleteConfirm.btnQuitListener = delegate(GameObject button) {UIEventListener.Get(button).onClick =  quit =>{popupDeleteConfirm.Hide();};};
		popupDeleteConfirm.Show();
	}

	private void OnButtonCommentClick(GameObject go)
	{
		popupInput = PopupManager.Instance.CreatePopup<ProfileInputStatusPopup>(prefabProfileInputStatusPopup);
		// Enter calls _WriteNewComment, which reads its text from the popupInput field, so that
		// field must still hold this popup when Enter is pressed.
		popupInput.btnEnterListener = delegate(UIButton button) {UIEventListener.Get(button.gameObject).onClick =  enter =>{_WriteNewComment();};};
		popupInput.Show();
	}

	//แสดงหน้าข้อความ coment
	private void _WriteNewComment()
	{
		//ปิดหน้าต่าง PopUp
		popupInput.Hide();
		// The popup is hidden and its text cleared before the emptiness check, so an empty comment
		// just closes the popup without sending a request.
		string comment = popupInput.statusText.text;
		popupInput.statusText.text = string.Empty;
		if(!string.IsNullOrEmpty(comment)){
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			Feeds feed = new Feeds();
			feed.comment = comment;
			// friend_uid is the profile being viewed, so the post goes to that profile's wall even
			// when it belongs to someone else.
			feed.friend_uid = profileModel.uid;
			ServerApi.Instance.ReadObject<ServerApiResponse<Feeds>, Feeds> (ApiProfile.Wall, feed, 
			(response) => { // OnFailure
				ViewsManager.Instance.HideLoadingSpiner(false);
				ApiError apiError = (ApiError)response;
				//แสดงข้อผิดผลาด
				MessageBox.Show("OOPS", apiError.message, string.Empty, "OK",
				false, delegate() { 
				},
				delegate() { 
				});
			},
			(response) => { // OnSuccess
				// When the list already holds the maximum number of posts, the entry at index 29
				// is removed on the server and then locally. deletedFeed is held by reference and
				// removed with Remove. The new post inserted at index 0 below shifts every index
				// by one, but this does not change which object is removed.
				if(profileModel.feeds.Count == ConfigCode.TOTAL_POST_AVAILABLE){
					Feeds deletedFeed = profileModel.feeds[29];
					ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ApiProfile.RemoveWall, deletedFeed, (delete) => { // OnFailure
						// Do nothing.
					}, (delete) => { // OnSuccess
						profileModel.feeds.Remove(deletedFeed);
						listPost.OnDataSourceChanged();
					}, RequestType.POST);
				}			
				ViewsManager.Instance.HideLoadingSpiner(false);
				profileModel.feeds.Insert(0, response as Feeds);
				//OnDataSourceChanged listview
				listPost.OnDataSourceChanged();
				TrackEvent.Intance.LogEvent ("profile_chat_post", AnalyticPositionConstant.PROFILE_CHAT_POST,
					new Dictionary<string, object> () {
					{"target_uid", profileModel.uid}
				}
				);
			}, RequestType.POST
			);
		}
	}

	private void _DeleteComment() {
		popupDeleteConfirm.Hide();
		// selectedItem is -1 when no owned post is focused or when focus was lost.
		if ( selectedItem == -1 ) {
			return;
		}
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		Feeds feed = new Feeds();
		// selectedFeed is captured now, so the success callback removes this exact object even if
		// the list or selectedItem changes while the request is pending.
		Feeds selectedFeed = profileModel.feeds[selectedItem];
		feed.user_wall_id = selectedFeed.user_wall_id;
		// The request carries only the wall entry id and the current user's uid.
		feed.uid = UserData.Instance.User.uid;

		ServerApi.Instance.ReadObject<ServerApiResponse<object>, object> (ApiProfile.RemoveWall, feed, 
		(response) => { // OnFailure
			ViewsManager.Instance.HideLoadingSpiner(false);
			ApiError apiError = response as ApiError;
			//แสดงแจ้งเตือน
			MessageBox.Show("OOPS", LocalizationText.GetText(apiError.message), string.Empty, "OK",
			false, delegate() { 
			},
			delegate() { 
			});
		},
		(response) => { // OnSuccess
			ViewsManager.Instance.HideLoadingSpiner(false);
			//comment เลือก
			profileModel.feeds.Remove(selectedFeed);
			//OnDataSourceChanged listview
			listPost.OnDataSourceChanged();
			//รีเซต ตำแหน่ง ค่า comment
			selectedItem = -1;
			//ปิดปุ่มDELETE
			GUIHelper.EnableWidgetButton(buttonDelete.gameObject, false, false);
		}, RequestType.POST
		);
	}
	
	#region IListViewDataBinding
	
	public void OnItemClicked(int position)
	{
	}
	
	public void OnSelectedItem(int position)
	{
	}

	public void OnHoldItem(int position)
	{
		// Returns while an input popup is already open, so repeated holds don't stack popups.
		if(popupInput != null && popupInput.gameObject.activeSelf){
			return;
		}
		// Reuses the post popup as a viewer for the full comment text, since rows show at most 60
		// characters. Enter and Cancel are hidden and only OK is shown.
		popupInput = PopupManager.Instance.CreatePopup<ProfileInputStatusPopup>(prefabProfileInputStatusPopup);
		popupInput.animationType = Popup.AnimationType.ScaleAlpha;
		//ปิดใช้งาน
		popupInput.statusText.enabled = false;
		popupInput.statusText.text = profileModel.feeds[position].comment;
		popupInput.buttonEnterText.gameObject.SetActive(false);
		popupInput.buttonCancel.gameObject.SetActive(false);
		popupInput.buttonOk.gameObject.SetActive(true);
		popupInput.Show();
	}
	
	public int GetNumberItem()
	{
		return (profileModel.feeds.Count);
	}
	
	public float GetItemWidth()
	{
		// Every row has this fixed size: 565 wide and 190 high.
		return 565f;
	}

	public float GetItemHeight()
	{
		return 190f;
	}
	
	public GameObject GetItemView(int position, GameObject convertView)
	{
		// convertView is a recycled row when the list passes one. Only when it is null is a new
		// row built from postElementPrefab, copying the prefab's scale and position.
		if (convertView == null)
		{
			convertView = Instantiate(postElementPrefab) as GameObject;
			convertView.transform.localScale = postElementPrefab.transform.localScale;
			convertView.transform.localPosition = postElementPrefab.transform.localPosition;
		}
		// Every call, for a new or a recycled row, refills the row with the feed at position.
		convertView.GetComponent<PostElementController>().ShowData(profileModel.feeds[position]);
		//ลบออก
		Destroy(convertView.GetComponent<UIPanel>());
		return convertView;
	}
	
	public void OnFocus(int position)
	{
		// GetViewRow can return null for a position without a view, and then nothing changes.
		GameObject elementView = listPost.GetViewRow(position);
		if(elementView != null){
			elementView.GetComponent<PostElementController>().SetActive(true);
			// The row is highlighted first; CheckCommentOwner may then set selectedItem and enable
			// delete.
			CheckCommentOwner (position);
		}
	}
	
	public void OnLostFocus(int position)
	{
		GameObject elementView = listPost.GetViewRow(position);
		if(elementView != null){
			elementView.GetComponent<PostElementController>().SetActive(false);
			// Losing focus clears the selection and disables delete, whoever owns the post.
			selectedItem = -1;
			GUIHelper.EnableWidgetButton(buttonDelete.gameObject, false, false);
		}
	}
	#endregion

	//เช็ค เอา comment
	private void CheckCommentOwner(int position)
	{
		int uid_comment = profileModel.feeds[position].comment_uid;
		// The profile owner (friend_status MySelf) may delete any post on their wall. Anyone else
		// may delete only posts whose comment_uid is their own uid. If neither holds, selectedItem
		// and the button are left unchanged.
		if(profileModel.friend_status == (int)ConfigCode.FriendStatus.MySelf || uid_comment  == UserData.Instance.User.uid ){
			selectedItem = position;
			GUIHelper.EnableWidgetButton(buttonDelete.gameObject, true, false);
		}
	}
}
