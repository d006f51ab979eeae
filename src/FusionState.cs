using System;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// The mixing screen (Fusion): page 0 mixes monsters, page 1 sells them. Loads the mix data, and
/// the place data while the mix tutorial runs, then starts the screen.
/// </summary>
public class FusionState : BaseState
{
	private const int PLACE_ID = (int)GUIController.Place.MIX;

	private static FusionState _instance;
	public static FusionState Instance {
		get {
			if (_instance == null) {
				_instance = new FusionState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The page the screen opens on: 0 mix, 1 sell. Kept between visits.
	/// </summary>
	public int selectedPage = 0;

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ViewsManager.Instance.ChangeView(this);
		LoadData((Fusion)getController(), onCompleted);
	}

	/// <summary>
	/// Reads `/mix` into fusionData. While the mix tutorial runs (mixing unlocked, place 3 not
	/// complete), the tutorial place is read too and its place data stands for the mix data, as the
	/// screen's own tutorial reloads do.
	/// </summary>
	private void LoadData(Fusion fusion, Action<bool> onCompleted)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("data", new ApiFusion().ToString());
		ServerApi.Instance.ReadObject<ServerApiResponse<FusionModel>, FusionModel>(ApiFusion.Api, (error) =>
		{
			ViewsManager.Instance.ShowApiError(error as ApiError, () => LoadData(fusion, onCompleted));
		}, (response) =>
		{
			fusion.fusionData = response as FusionModel;
			UserData user = UserData.Instance;
			if (user.IsTutorial && user.unlockedStatus != null && user.unlockedStatus.mix > 0 && !user.IsCompleteTutorial(PLACE_ID))
			{
				fusion.GetTutorialData((res) =>
				{
					fusion.tutorial_data = res as TutorialModel;
					if (fusion.tutorial_data.place != null)
					{
						fusion.fusionData = JsonReader.Deserialize<FusionModel>(fusion.tutorial_data.place.place_data);
					}
					Show(fusion, onCompleted);
				});
			}
			else
			{
				Show(fusion, onCompleted);
			}
		}, param);
	}

	private void Show(Fusion fusion, Action<bool> onCompleted)
	{
		fusion.InitData();
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<Fusion>();
	}
}
