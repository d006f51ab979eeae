using System;

/// <summary>
/// The adventure, entered from the home menu: reads the adventure (`/adventure`, its areas) and
/// hands it on to the area map.
/// </summary>
public class AdventureState : BaseState
{
	private static AdventureState _instance;
	public static AdventureState instance {
		get {
			if (_instance == null) {
				_instance = new AdventureState();
			}
			return _instance;
		}
	}

	private AdventureModel adventure;

	/// <summary>
	/// Reads the adventure, then goes on to the area map with it; an error offers a retry.
	/// </summary>
	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ServerApi.Instance.ReadObject<ServerApiResponse<AdventureModel>, AdventureModel>(ServerApi.GetApiUrl(ServerApiType.Adventure), (Model)null, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => setup(onCompleted, data));
		}, (response) => {
			adventure = response as AdventureModel;
			ViewsManager.Instance.ChangeView(this);
			onCompleted(true);
			State.setState(AreaState.instance);
		});
	}

	public override object getData(IState nextStage)
	{
		return nextStage == AreaState.instance ? adventure : null;
	}

	public override GUIController getController()
	{
		return null;
	}
}
