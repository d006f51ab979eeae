using System;

/// <summary>
/// The lodge's collection book. Reads the monster and skill collections from the server before the
/// screen is shown, then hands both to the screen's list, which opens on the monsters.
/// </summary>
public class CollectionState : BaseState
{
	private static CollectionState _instance;
	public static CollectionState Instance {
		get {
			if (_instance == null) {
				_instance = new CollectionState();
			}
			return _instance;
		}
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ServerApi.Instance.ReadObject<ServerApiResponse<MonsterCollectionModel>, MonsterCollectionModel>(ApiMonsterCollection.Api, string.Empty, (error) =>
		{
			ViewsManager.Instance.ShowApiError(error as ApiError, () => setup(onCompleted, data));
		}, (monsters) =>
		{
			LoadSkills(monsters as MonsterCollectionModel, onCompleted);
		});
	}

	private void LoadSkills(MonsterCollectionModel monsters, Action<bool> onCompleted)
	{
		ServerApi.Instance.ReadObject<ServerApiResponse<SkillCollectionModel>, SkillCollectionModel>(ApiSkillCollection.Api, string.Empty, (error) =>
		{
			ViewsManager.Instance.ShowApiError(error as ApiError, () => LoadSkills(monsters, onCompleted));
		}, (skills) =>
		{
			ViewsManager.Instance.ChangeView(this);
			CollectionSelectMonserController list = ((CollectionController)getController()).collectionSelectMonserController;
			list.monsterCollectionModel = monsters;
			list.skillCollectionModel = skills as SkillCollectionModel;
			list.onSelectSkill = list.ReloadData;
			list.Init();
			ViewsManager.Instance.HideLoadingSpiner();
			onCompleted(true);
		});
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<CollectionController>();
	}
}
