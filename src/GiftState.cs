using System;

/// <summary>
/// The lodge's gift box. Reads the gifts from `/post_box/gift` into the user's gift list before
/// the screen is shown, since the screen reads that list as it starts.
/// </summary>
public class GiftState : BaseState
{
	private static GiftState _instance;
	public static GiftState Instance {
		get {
			if (_instance == null) {
				_instance = new GiftState();
			}
			return _instance;
		}
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ServerApi.Instance.ReadObject<ServerApiResponse<GiftList>, GiftList>(ApiPostBox.ApiGift, string.Empty, (error) =>
		{
			ViewsManager.Instance.ShowApiError(error as ApiError, () => setup(onCompleted, data));
		}, (response) =>
		{
			UserData.Instance.User.giftList = response as GiftList;
			ViewsManager.Instance.ChangeView(this);
			((GiftController)getController()).Init();
			ViewsManager.Instance.HideLoadingSpiner();
			onCompleted(true);
		});
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<GiftController>();
	}
}
