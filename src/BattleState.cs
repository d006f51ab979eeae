using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A battle: shows the battle screen, puts a Monster on it for each of the player's monsters and an
/// Enemy for each enemy of the BattleData the state that started it hands over, and lets their
/// state machines fight it out. The result goes back to that state: the dungeon's fight (its box
/// result), the PvP fight (its save) or the dojo. A lost battle (not in the dojo) offers first to
/// revive all monsters, which keeps the monsters' status as the revive left it and fights on.
/// </summary>
public class BattleState : BaseState
{
	private static BattleState _instance;
	public static BattleState instance {
		get {
			if (_instance == null) {
				_instance = new BattleState();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Seconds the battle's outcome stays on the screen before the result is handed back.
	/// </summary>
	private const float k_ResultTime = 2f;

	public MonsterStats[] monsterStatus;

	/// <summary>
	/// The state that started the battle, which gets its result.
	/// </summary>
	private IState caller;
	private BattleData battleData;
	/// <summary>
	/// Each monster's hp and sp when the battle began, by user_monster_id.
	/// </summary>
	private Dictionary<string, float[]> startStatus = new Dictionary<string, float[]>();

	public void StoreMonsterStatus(MonsterStats[] monsters)
	{
		monsterStatus = monsters;
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		caller = State.lastState;
		battleData = data as BattleData;
		monsterStatus = null;
		ViewsManager.Instance.ChangeView(this);
		BattleController controller = (BattleController)getController();
		controller.battleMode = caller == DojoState.Instance ? Battle.Modes.Dojo : Battle.Modes.Normal;
		controller.battleTrigger = Battle.BattleTrigger.None;
		controller.onBattleFinished = OnBattleFinished;
		startStatus.Clear();
		foreach (MonsterStats m in battleData.monsters) {
			if (m != null && m.user_monster_id != null)
				startStatus[m.user_monster_id] = new float[] { m.current_hp, m.current_sp };
		}
		controller.StartBattle(battleData.monsters, battleData.enemies);
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<BattleController>();
	}

	/// <summary>
	/// A lost battle outside the dojo may be fought on after reviving all monsters; otherwise the
	/// result is handed back after a moment.
	/// </summary>
	private void OnBattleFinished(BattleResult result)
	{
		BattleController controller = (BattleController)getController();
		if (result == BattleResult.LOSE && controller.battleMode != Battle.Modes.Dojo) {
			bool isPvP = caller == PvPState.Instance;
			// The revive posts the hp and sp of the deck it revives: they are the battle's.
			MonsterStats[] deck = isPvP ? PvPState.Instance.pvpData.deck : UserData.Instance.User.GetDeckMonsters();
			foreach (MonsterStats m in battleData.monsters) {
				MonsterStats d = m == null ? null : Array.Find(deck, x => x != null && x.user_monster_id == m.user_monster_id);
				if (d != null) {
					d.current_hp = m.current_hp;
					d.current_sp = m.current_sp;
				}
			}
			UserData.Instance.ReviveAllMonster((revived, monsters) => {
				if (!revived) {
					HandBack(result);
					return;
				}
				controller.ReviveAll(monsterStatus);
				// The server now holds the revived status: later changes count from it.
				foreach (MonsterStats m in battleData.monsters) {
					if (m != null && m.user_monster_id != null)
						startStatus[m.user_monster_id] = new float[] { m.current_hp, m.current_sp };
				}
			}, isPvP);
			return;
		}
		controller.waitSomeTimeThenCallback(() => HandBack(result), k_ResultTime);
	}

	/// <summary>
	/// The dojo gets its monsters back as they were; a dungeon fight reports its box with the
	/// monsters' hp and sp changes; a PvP fight saves the monsters' hp and sp.
	/// </summary>
	private void HandBack(BattleResult result)
	{
		foreach (MonsterStats m in battleData.monsters) {
			if (m != null)
				m.ResetStatusEffect();
		}
		if (caller == DungeonState.instance) {
			DungeonState.instance.OnFightFinished(result, Diffs());
		} else if (caller == PvPState.Instance) {
			PvPState.Instance.SaveFight(result == BattleResult.WIN, battleData.monsters);
		} else {
			foreach (MonsterStats m in battleData.monsters) {
				float[] start;
				if (m != null && m.user_monster_id != null && startStatus.TryGetValue(m.user_monster_id, out start)) {
					m.current_hp = start[0];
					m.current_sp = start[1];
				}
			}
			State.setState(caller);
		}
	}

	private MonsterDiff[] Diffs()
	{
		List<MonsterDiff> diffs = new List<MonsterDiff>();
		foreach (MonsterStats m in battleData.monsters) {
			float[] start;
			if (m == null || m.user_monster_id == null || !startStatus.TryGetValue(m.user_monster_id, out start))
				continue;
			MonsterDiff diff = new MonsterDiff();
			diff.user_monster_id = m.user_monster_id;
			diff.diff_hp = (int)(m.current_hp - start[0]);
			diff.diff_sp = (int)(m.current_sp - start[1]);
			diff.if_died = m.IsDead;
			diffs.Add(diff);
		}
		return diffs.ToArray();
	}
}
