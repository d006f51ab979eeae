using System;
using System.Collections.Generic;

/// <summary>
/// The fright club (PvP). Holds the arena and the player's PvP page data, and makes every fright club
/// call of the screens: the page (`/pvp/top`), registration, deck change, new opponents, and the
/// fight, which it hands to the battle.
/// </summary>
public class PvPState : BaseState
{
	private static PvPState _instance;
	public static PvPState Instance {
		get {
			if (_instance == null) {
				_instance = new PvPState();
			}
			return _instance;
		}
	}

	public int arena_id;
	public PvPMainPageModel pvpData;

	/// <summary>
	/// Set when the club was entered from the stage map's arena node; leaving then goes back there.
	/// </summary>
	public bool isComeFromAdventure;

	/// <summary>
	/// Both decks of the fight StartFight registered, handed to the battle by getData.
	/// </summary>
	private PvPFightModel fightData;

	/// <summary>
	/// Copies the hp and sp of revived monsters onto the PvP deck, matched by user_monster_id.
	/// </summary>
	public void SyncReviveMonsters(MonsterStats[] monsters)
	{
		foreach (MonsterStats revived in monsters) {
			foreach (MonsterStats m in pvpData.deck) {
				if (m != null && m.user_monster_id == revived.user_monster_id) {
					m.current_hp = revived.current_hp;
					m.current_sp = revived.current_sp;
				}
			}
		}
	}

	/// <summary>
	/// Reads the page first, so the main page shows it when it starts; an error offers a retry.
	/// </summary>
	public override void setup(Action<bool> onCompleted, object data = null)
	{
		LoadPvPData(() => {
			ViewsManager.Instance.ChangeView(this);
			ViewsManager.Instance.HideLoadingSpiner();
			onCompleted(true);
		}, (error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, () => setup(onCompleted, data));
		});
	}

	/// <summary>
	/// The battle gets the registered fight: the player's PvP deck against the opponent's.
	/// </summary>
	public override object getData(IState nextStage)
	{
		if (nextStage == BattleState.instance && fightData != null) {
			BattleData battle = new BattleData();
			battle.monsters = fightData.deck;
			battle.enemies = fightData.opponent_deck;
			return battle;
		}
		return null;
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<PvpMainPageController>();
	}

	/// <summary>
	/// Reads the arena's page (`/pvp/top`) into pvpData.
	/// </summary>
	public void LoadPvPData(Action onSuccess, HttpRequest.OnFailure onFailure)
	{
		Request(ApiPVP.MAIN_PAGE, ArenaParams(), onSuccess, onFailure);
	}

	/// <summary>
	/// Asks for a new list of opponents (`/pvp/refresh`); the reply is the page.
	/// </summary>
	public void RefreshOpponents(Action onSuccess, HttpRequest.OnFailure onFailure)
	{
		Request(ApiPVP.REFRESH, ArenaParams(), onSuccess, onFailure);
	}

	/// <summary>
	/// Registers the player in the arena (`/pvp/change_arena`) and shows the page again. An error is
	/// shown here, since the caller's handlers only close the spinner.
	/// </summary>
	public void RegisterArena(Action onSuccess, Action onFailure)
	{
		Request(ApiPVP.REGISTER_ARENA, ArenaParams(), () => {
			((PvpMainPageController)getController()).ShowPvPMainPage();
			onSuccess();
		}, (error) => {
			onFailure();
			ViewsManager.Instance.ShowApiError(error as ApiError);
		});
	}

	/// <summary>
	/// Makes the user's deck at deckIndex the PvP deck (`/pvp/change_deck`); an error offers a retry.
	/// </summary>
	public void ChangeDeck(int deckIndex)
	{
		Dictionary<string, int> param = ArenaParams();
		param.Add("deck_id", deckIndex);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		Request(ApiPVP.CHANGE_DECK, param, () => {
			ViewsManager.Instance.HideLoadingSpiner();
		}, (error) => {
			ViewsManager.Instance.HideLoadingSpiner();
			ViewsManager.Instance.ShowApiError(error as ApiError, () => ChangeDeck(deckIndex));
		});
	}

	/// <summary>
	/// Registers a fight against the listed opponent (`/pvp/register_battle`) and keeps both decks
	/// for the battle; DoFight starts it.
	/// </summary>
	public void StartFight(int opponentIndex, Action onSuccess, HttpRequest.OnFailure onFailure)
	{
		Dictionary<string, int> param = ArenaParams();
		param.Add("uid", pvpData.opponents[opponentIndex].uid);
		ServerApi.Instance.ReadObject<ServerApiResponse<PvPFightModel>, PvPFightModel>(ApiPVP.FIGHT,
			JsonFx.Json.JsonWriter.Serialize(param), onFailure, (response) => {
				fightData = response as PvPFightModel;
				onSuccess();
			}, RequestType.POST);
	}

	/// <summary>
	/// Goes to the battle registered by StartFight.
	/// </summary>
	public void DoFight()
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(BattleState.instance);
	}

	/// <summary>
	/// The battle is over: saves the fight (`/pvp/save`) with the monsters' hp and sp and shows the
	/// club again; an error offers a retry.
	/// </summary>
	public void SaveFight(bool isWin, MonsterStats[] monsters)
	{
		List<Dictionary<string, object>> status = new List<Dictionary<string, object>>();
		foreach (MonsterStats m in monsters) {
			if (m == null)
				continue;
			Dictionary<string, object> s = new Dictionary<string, object>();
			s.Add("user_monster_id", m.user_monster_id);
			s.Add("current_hp", m.current_hp);
			s.Add("current_sp", m.current_sp);
			status.Add(s);
		}
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("arena_id", arena_id);
		param.Add("is_win", isWin);
		param.Add("monsters", status);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<PvPMainPageModel>, PvPMainPageModel>(ApiPVP.SAVE_RESULT,
			JsonFx.Json.JsonWriter.Serialize(param), (error) => {
				ViewsManager.Instance.ShowApiError(error as ApiError, () => SaveFight(isWin, monsters));
			}, (response) => {
				pvpData = response as PvPMainPageModel;
				fightData = null;
				State.setState(this);
			}, RequestType.POST);
	}

	/// <summary>
	/// Leaves the club for the stage map it was entered from, or for the home village.
	/// </summary>
	public void ExitPvP()
	{
		IState target = isComeFromAdventure ? (IState)StageState.instance : MainMenuState.Instance;
		isComeFromAdventure = false;
		State.setState(target);
	}

	/// <summary>
	/// The club's tutorial story is over: marks the user's current step of the PvP tutorial and goes
	/// home, where the tutorial goes on.
	/// </summary>
	public void OnPlayGlobalStoryFinished(GlobalStory story)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		UserData.Instance.MarkTutorialStep((int)GUIController.Place.PVP, UserData.Instance.User.tutorial_data.current_step_id, (success) => {
			isComeFromAdventure = false;
			State.setState(MainMenuState.Instance);
		});
	}

	private Dictionary<string, int> ArenaParams()
	{
		Dictionary<string, int> param = new Dictionary<string, int>();
		param.Add("arena_id", arena_id);
		return param;
	}

	/// <summary>
	/// Posts a fright club call whose reply is the page, and keeps it as pvpData; its arena becomes
	/// the one later calls name (entering from home names the user's arena, 0 before registering).
	/// </summary>
	private void Request(string api, Dictionary<string, int> param, Action onSuccess, HttpRequest.OnFailure onFailure)
	{
		ServerApi.Instance.ReadObject<ServerApiResponse<PvPMainPageModel>, PvPMainPageModel>(api,
			JsonFx.Json.JsonWriter.Serialize(param), onFailure, (response) => {
				pvpData = response as PvPMainPageModel;
				if (pvpData.arena != null) {
					arena_id = pvpData.arena.arena_id;
				}
				onSuccess();
			}, RequestType.POST);
	}
}
