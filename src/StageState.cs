using System;

/// <summary>
/// The stage map of an area: reads the area's stages (`/adventure/stage`) and has the stage map
/// draw them. Entered from the area map with the area chosen there, or from elsewhere (back from a
/// dungeon or the fright club, the tutorial) with the area entered last.
/// </summary>
public class StageState : BaseState
{
	private static StageState _instance;
	public static StageState instance {
		get {
			if (_instance == null) {
				_instance = new StageState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The area whose stages are shown; 0 asks the server for the area entered last.
	/// </summary>
	public int areaId;

	/// <summary>
	/// The level (difficulty) chosen on the stage map for the dungeon about to be entered, as
	/// DungeonStatus numbers it: 1 easy, 2 normal, 3 difficult.
	/// </summary>
	public int dungeonLevel;

	/// <summary>
	/// The stage map as read last.
	/// </summary>
	public StageMap stageMap;

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ApiStageData request = new ApiStageData();
		request.area_id = areaId;
		ServerApi.Instance.ReadObject<ServerApiResponse<StageMap>, StageMap>(ServerApi.GetApiUrl(ServerApiType.AdventureStage), request, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => setup(onCompleted, data), () => State.setState(MainMenuState.Instance));
		}, (response) => {
			stageMap = response as StageMap;
			areaId = stageMap.area_id;
			ViewsManager.Instance.ChangeView(this);
			((StageMapController)getController()).LoadMap(stageMap, (success) => {
				ViewsManager.Instance.HideLoadingSpiner();
				((StageMapController)getController()).CheckAndDisplayCandyNewsFirstTime();
				onCompleted(success);
			});
		});
	}

	/// <summary>
	/// Closes the team popup the stage map opened, which outlives the stage map.
	/// </summary>
	public override bool cleanup()
	{
		ViewsManager.Instance.GetController<AdvMainPopup>().HidePopup();
		return true;
	}

	/// <summary>
	/// Hands the dungeon chosen on the map on to the dungeon.
	/// </summary>
	public override object getData(IState nextStage)
	{
		return nextStage == DungeonState.instance ? ((StageMapController)getController()).CurrentDungeon : null;
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<StageMapController>();
	}
}
