using System;

/// <summary>
/// The area map, where an area is chosen. Shows the areas handed on by the adventure, or reads them
/// (`/adventure/area`) when entered from elsewhere (back from a stage map).
/// </summary>
public class AreaState : BaseState
{
	private static AreaState _instance;
	public static AreaState instance {
		get {
			if (_instance == null) {
				_instance = new AreaState();
			}
			return _instance;
		}
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		AreaResponse areas = data as AreaResponse;
		if (areas != null) {
			Show(areas, onCompleted);
			return;
		}
		ServerApi.Instance.ReadObject<ServerApiResponse<AreaResponse>, AreaResponse>(ServerApi.GetApiUrl(ServerApiType.AdventureArea), (Model)null, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => setup(onCompleted, data));
		}, (response) => {
			Show(response as AreaResponse, onCompleted);
		});
	}

	private void Show(AreaResponse areas, Action<bool> onCompleted)
	{
		ViewsManager.Instance.ChangeView(this);
		((AreaController)getController()).Display(areas);
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<AreaController>();
	}
}
