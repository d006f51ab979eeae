using System;
using System.Collections.Generic;

/// <summary>
/// A dungeon run: reads the dungeon (`/adventure/dungeon`), the one chosen on the stage map or the
/// run in progress, shows its map and reports what is done in it: a box opened
/// (`/adventure/dungeon/explore`), the exit reached (`/adventure/dungeon/clear`, then the result),
/// the door taken (`/adventure/dungeon/escape`); a fight goes to the battle.
/// </summary>
public class DungeonState : BaseState
{
	private static DungeonState _instance;
	public static DungeonState instance {
		get {
			if (_instance == null) {
				_instance = new DungeonState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The dungeon being run, as the server sent it; null until one is loaded.
	/// </summary>
	public Dungeon CurrentDungeon { get; set; }

	/// <summary>
	/// The result of the box finished last (a pumpkin taken, a fight over), which the map reads
	/// once the box is done.
	/// </summary>
	public DungeonBoxResult BoxResult { get; set; }

	/// <summary>
	/// The fight being started, handed to the battle on the switch.
	/// </summary>
	private BattleData battleData;
	/// <summary>
	/// The box whose monsters are being fought.
	/// </summary>
	private DungeonBox fightBox;
	/// <summary>
	/// Set when the dungeon is shown again after a fight: the map then finishes that box.
	/// </summary>
	private bool isBackFromFight;

	/// <summary>
	/// Logs a maze event under its position, named as the position is (MAZE_MAP_PUMPKIN is
	/// "maze_map_pumpkin"), with the dungeon being run.
	/// </summary>
	public void LogMazeEvent(AnalyticPositionConstant position)
	{
		Dictionary<string, object> properties = null;
		if (CurrentDungeon != null)
		{
			properties = new Dictionary<string, object>();
			properties.Add("area_id", CurrentDungeon.area_id);
			properties.Add("stage_id", CurrentDungeon.stage_id);
			properties.Add("dungeon_id", CurrentDungeon.dungeon_id);
			properties.Add("level", CurrentDungeon.level);
		}
		TrackEvent.Intance.LogEvent(position.ToString().ToLower(), position, properties);
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ApiDungeonData request = new ApiDungeonData();
		Dungeon chosen = data as Dungeon;
		if (chosen != null) {
			request.dungeon_id = chosen.dungeon_id;
			request.level = StageState.instance.dungeonLevel;
		} else if (UserData.Instance.User.current_dungeon != null) {
			request.dungeon_id = UserData.Instance.User.current_dungeon.dungeon_id;
			request.level = UserData.Instance.User.current_dungeon.level;
		}
		ServerApi.Instance.ReadObject<ServerApiResponse<Dungeon>, Dungeon>(ServerApi.GetApiUrl(ServerApiType.AdventureDungeon), request, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => setup(onCompleted, data), () => State.setState(MainMenuState.Instance));
		}, (response) => {
			CurrentDungeon = response as Dungeon;
			UserData.Instance.User.current_dungeon = CurrentDungeon;
			ViewsManager.Instance.ChangeView(this);
			DungeonController controller = (DungeonController)getController();
			controller.finishedBoxCallback = OnFinishedBox;
			controller.fightCallback = OnFight;
			controller.finishedDungeonCallback = OnFinishedDungeon;
			controller.exitCallback = OnExit;
			controller.completeCallback = OnComplete;
			controller.SetupMap(CurrentDungeon);
			controller.CheckTutorial((success) => {
				controller.OnEvent(DungeonController.DungeonEvent.DUNGEON_LOAD);
				if (isBackFromFight) {
					isBackFromFight = false;
					controller.OnEvent(DungeonController.DungeonEvent.BOX_FINISHING);
				}
				ViewsManager.Instance.HideLoadingSpiner();
				onCompleted(true);
			});
		});
	}

	/// <summary>
	/// Reports a finished box (a pumpkin taken, a fight over); an error offers a retry.
	/// </summary>
	public void OnFinishedBox(DungeonBoxResult result)
	{
		BoxResult = result;
		ServerApi.Instance.ReadObject<ServerApiResponse<Dungeon>, Dungeon>(ServerApi.GetApiUrl(ServerApiType.DungeonExplore), result, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => OnFinishedBox(result));
		}, null);
	}

	/// <summary>
	/// The deck's monsters in the dungeon fight the box's monsters.
	/// </summary>
	private void OnFight(DungeonBox box)
	{
		fightBox = box;
		battleData = new BattleData();
		battleData.monsters = CurrentDungeon.my_monsters;
		battleData.enemies = box.monsters;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(BattleState.instance);
	}

	/// <summary>
	/// The battle is over: the fight's box is reported with the result and the monsters' hp and sp
	/// changes (a won fight clears it), and the dungeon shows again.
	/// </summary>
	public void OnFightFinished(BattleResult result, MonsterDiff[] monsters)
	{
		DungeonBoxResult boxResult = new DungeonBoxResult();
		boxResult.dungeon_id = CurrentDungeon.dungeon_id;
		boxResult.level = CurrentDungeon.level;
		boxResult.box_id = fightBox.box_id;
		boxResult.boxType = fightBox.type;
		boxResult.result = (int)result;
		boxResult.monsters = monsters;
		BoxResult = boxResult;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<Dungeon>, Dungeon>(ServerApi.GetApiUrl(ServerApiType.DungeonExplore), boxResult, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => OnFightFinished(result, monsters));
		}, (response) => {
			foreach (MonsterStats m in CurrentDungeon.my_monsters) {
				MonsterStats mine = m == null ? null : UserData.Instance.User.getMonsterByID(m.user_monster_id);
				if (mine != null) {
					mine.current_hp = m.current_hp;
					mine.current_sp = m.current_sp;
				}
			}
			isBackFromFight = true;
			State.setState(this);
		});
	}

	/// <summary>
	/// The exit is reached: the dungeon is cleared and its result shown.
	/// </summary>
	private void OnFinishedDungeon(Dungeon dungeon)
	{
		ApiDungeonFinished request = new ApiDungeonFinished();
		request.dungeon_id = dungeon.dungeon_id;
		request.level = dungeon.level;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<DungeonResult>, DungeonResult>(ServerApi.GetApiUrl(ServerApiType.DungeonClear), request, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => OnFinishedDungeon(dungeon));
		}, (response) => {
			ViewsManager.Instance.HideLoadingSpiner();
			UserData.Instance.User.current_dungeon = null;
			((DungeonController)getController()).ShowComplete(response as DungeonResult);
		});
	}

	/// <summary>
	/// The door is taken: the run ends and the stage map shows again.
	/// </summary>
	private void OnExit(Dungeon dungeon)
	{
		ApiDungeonEscape request = new ApiDungeonEscape();
		request.dungeon_id = dungeon.dungeon_id;
		request.level = dungeon.level;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ServerApi.GetApiUrl(ServerApiType.DungeonEscape), request, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => OnExit(dungeon));
		}, (response) => {
			UserData.Instance.User.current_dungeon = null;
			BackToStage(dungeon);
		});
	}

	/// <summary>
	/// The result has been shown: back to the stage map.
	/// </summary>
	private void OnComplete(Dungeon dungeon)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		BackToStage(dungeon);
	}

	private void BackToStage(Dungeon dungeon)
	{
		CurrentDungeon = null;
		StageState.instance.areaId = dungeon.area_id;
		State.setState(StageState.instance);
	}

	public override object getData(IState nextStage)
	{
		return nextStage == BattleState.instance ? battleData : null;
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<DungeonController>();
	}
}
