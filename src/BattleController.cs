using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle screen's turn keeper. Monsters and enemies fill their gauges on their own (Monster,
/// Enemy) and queue here when full. One monster at a time is the active one, waiting for the
/// player's command; one enemy at a time attacks, and while it does (lockedMonsterAttackTurn) no
/// queued monster is made active and no other enemy starts. The battle is won when every enemy is
/// dead and lost when every monster is; battleResult then holds the outcome and the loops stop.
/// </summary>
public class BattleController : GUIController
{
	/// <summary>
	/// Seconds the active monster waits for the player's command before its turn is suspended.
	/// </summary>
	private const float k_SuspendTime = 10f;
	/// <summary>
	/// Seconds before an active monster uses its skill by itself (the Settings' auto skill).
	/// </summary>
	private const float k_AutoCommandTime = 0.5f;
	/// <summary>
	/// A drawn gesture commands a skill when both measures pick that skill's gesture within these scores (the
	/// recognizer's squared error on strokes scaled to a unit size, and its mean angle in degrees).
	/// </summary>
	private const float k_SquaredErrorThreshold = 0.05f;
	private const float k_AngularThreshold = 30f;

	public Monster[] monsterComponents;
	public Enemy[] enemyComponents;
	public Battle.Modes battleMode;
	public Battle.BattleTrigger battleTrigger;
	public GameObject EffectsHolder;
	public UILabel globalMessage;
	public UILabel cutInLabel;
	public GestureRecognitonClass gestureAlias = new GestureRecognitonClass();
	/// <summary>
	/// The player's monsters and the enemies are put under these.
	/// </summary>
	public GameObject monstersHolder;
	public GameObject enemiesHolder;
	/// <summary>
	/// The battle field: a tap on it commands the active monster's physical attack, a stroke drawn on it the skill
	/// whose gesture it matches.
	/// </summary>
	public OnHoldDetection tapArea;
	/// <summary>
	/// Called once when the battle is won or lost.
	/// </summary>
	public Action<BattleResult> onBattleFinished;

	/// <summary>
	/// True from the moment the active monster leaves Active until its attack is over: no gesture
	/// is recognized meanwhile.
	/// </summary>
	public bool deactiveRecognizeSkill;
	/// <summary>
	/// True while an enemy attacks.
	/// </summary>
	public bool lockedMonsterAttackTurn;
	/// <summary>
	/// 0 while the battle runs, then WIN or LOSE.
	/// </summary>
	public BattleResult battleResult;

	private Queue<Monster> monsterQueue = new Queue<Monster>();
	private Queue<Enemy> enemyQueue = new Queue<Enemy>();
	private Skill currentActiveSkill;
	private int comboCounter;
	private int correctGestures;

	/// <summary>
	/// The active monster's object; null while no monster is active.
	/// </summary>
	public GameObject currentActiveMonster { get; private set; }

	public int MonstersNumber { get { return monsterComponents.Count (m => m != null); } }
	public int EnemiesNumber { get { return enemyComponents.Count (e => e != null); } }

	/// <summary>
	/// Monsters still standing (MonstersNumber when none is dead); CurrentEnemyNumber alike.
	/// </summary>
	public int CurrentMonsterNumber ()
	{
		return monsterComponents.Count (m => m != null && !m.monsterComponent.IsDead);
	}

	public int CurrentEnemyNumber ()
	{
		return enemyComponents.Count (e => e != null && !e.enemyComponent.IsDead);
	}

	/// <summary>
	/// Puts a Monster for each of the player's monsters and an Enemy for each enemy on the screen
	/// (those of an earlier battle go); their state machines start on the next frame.
	/// </summary>
	public void StartBattle (MonsterStats[] monsters, MonsterStats[] enemies)
	{
		foreach (GameObject holder in new GameObject[] { monstersHolder, enemiesHolder }) {
			foreach (Transform child in holder.transform.Cast<Transform> ().ToArray ())
				Destroy (child.gameObject);
		}
		CancelInvoke ();
		monsterQueue.Clear ();
		enemyQueue.Clear ();
		currentActiveMonster = null;
		currentActiveSkill = null;
		battleResult = 0;
		lockedMonsterAttackTurn = false;
		deactiveRecognizeSkill = false;
		comboCounter = 0;
		correctGestures = 0;
		NGUITools.SetActive (globalMessage.gameObject, false);
		tapArea.onClick = (go) => CommandActiveMonster (null);
		UIEventListener.Get (tapArea.gameObject).onDrag = (go, delta) => DrawGesture (delta);
		gestureAlias.ResetGesture ();

		monsterComponents = monsters.Where (m => m != null).Select ((m, i) => {
			Monster monster = AddCharacter<Monster> (monstersHolder, "Monster" + i, m);
			monster.monsterComponent = m;
			monster.BattleController = this;
			return monster;
		}).ToArray ();
		enemyComponents = enemies.Where (e => e != null).Select ((e, i) => {
			Enemy enemy = AddCharacter<Enemy> (enemiesHolder, "Enemy" + i, e);
			enemy.enemyComponent = e;
			enemy.monstersComponent = monsterComponents;
			enemy.BattleController = this;
			return enemy;
		}).ToArray ();
	}

	private T AddCharacter<T> (GameObject holder, string name, MonsterStats stats) where T : Component
	{
		GameObject go = new GameObject (name);
		go.transform.parent = holder.transform;
		go.transform.localScale = Vector3.one;
		stats.parent = go;
		return go.AddComponent<T> ();
	}

	/// <summary>
	/// The player's command for the active monster: the skill its gesture chose, or null for a
	/// physical attack. Ignored while no monster waits for a command.
	/// </summary>
	public void CommandActiveMonster (Skill skill)
	{
		if (currentActiveMonster == null || deactiveRecognizeSkill)
			return;
		Monster monster = currentActiveMonster.GetComponent<Monster> ();
		if (monster.CurrentState != Monster.States.Active)
			return;
		currentActiveSkill = skill;
		monster.ChangeState (Monster.States.Attack);
	}

	/// <summary>
	/// A drag on the battle field draws the active monster's gesture where the pointer goes (from the press point on).
	/// </summary>
	void DrawGesture (Vector2 delta)
	{
		if (currentActiveMonster == null || deactiveRecognizeSkill)
			return;
		if (gestureAlias.points.Count == 0)
			gestureAlias.AddPoint ((Vector2)Input.mousePosition - delta);
		gestureAlias.AddPoint (Input.mousePosition);
	}

	/// <summary>
	/// When the pointer goes up, a stroke drawn is scored against the gestures of the skills the active monster's SP
	/// affords: the skill both measures pick within their thresholds is commanded; a stroke matching none is a miss
	/// (no skill).
	/// </summary>
	void Update ()
	{
		if (!Input.GetMouseButtonUp (0) || gestureAlias.points.Count == 0 || currentActiveMonster == null)
			return;
		MonsterStats stats = currentActiveMonster.GetComponent<Monster> ().monsterComponent;
		Skill[] skills = stats.skills.Where (s => s != null && (stats.ActiveSkillsFlag () & s.flag) != 0).ToArray ();
		GestureRecognitonClass[] references = skills.Select (s => GestureRecognitonClass.Load (s.SkillHint)).ToArray ();
		GestureRecognitionResults results = gestureAlias.Recognize (references);
		gestureAlias.ResetGesture ();
		Skill skill = null;
		if (results.squaredError.reference != null && results.squaredError.reference == results.absError.reference
			&& results.squaredError.score < k_SquaredErrorThreshold && results.absError.score < k_AngularThreshold)
			skill = skills [Array.IndexOf (references, results.squaredError.reference)];
		CommandActiveMonster (skill);
	}

	/// <summary>
	/// With the Settings' auto skill the active monster uses the first skill its SP affords, or
	/// attacks physically.
	/// </summary>
	void AutoCommand ()
	{
		if (currentActiveMonster == null)
			return;
		MonsterStats stats = currentActiveMonster.GetComponent<Monster> ().monsterComponent;
		CommandActiveMonster (stats.skills.FirstOrDefault (s => s != null && s.sp <= stats.current_sp));
	}

	/// <summary>
	/// After a revive the monsters take the revived status (by user_monster_id); the dead ones
	/// that got hp back rise, and the battle goes on.
	/// </summary>
	public void ReviveAll (MonsterStats[] status)
	{
		foreach (Monster monster in monsterComponents) {
			MonsterStats s = status == null ? null : status.FirstOrDefault (x => x != null && x.user_monster_id == monster.monsterComponent.user_monster_id);
			if (s == null)
				continue;
			bool wasDead = monster.monsterComponent.IsDead;
			monster.monsterComponent.current_hp = s.current_hp;
			monster.monsterComponent.current_sp = s.current_sp;
			if (wasDead && !monster.monsterComponent.IsDead)
				monster.Revive ();
		}
		battleResult = 0;
		lockedMonsterAttackTurn = false;
		enemyQueue.Clear ();
		NGUITools.SetActive (globalMessage.gameObject, false);
		foreach (Enemy enemy in enemyComponents.Where (e => !e.enemyComponent.IsDead))
			enemy.ChangeState (Enemy.States.Wait);
	}

	public void waitSomeTimeThenCallback (Action callback, float seconds)
	{
		SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback (callback, seconds);
	}

	/// <summary>
	/// A monster whose gauge is full waits here for its turn.
	/// </summary>
	public void EnqueueMonster (Monster monster)
	{
		monsterQueue.Enqueue (monster);
		ActivateNextMonster ();
	}

	/// <summary>
	/// Ends the active monster's turn: it goes back to waiting (a dead one stays dead) and the next
	/// queued monster becomes active.
	/// </summary>
	public void SetDeactiveMonster ()
	{
		if (currentActiveMonster == null)
			return;
		Monster monster = currentActiveMonster.GetComponent<Monster> ();
		currentActiveMonster = null;
		if (!monster.monsterComponent.IsDead)
			monster.ChangeState (Monster.States.Wait);
		ActivateNextMonster ();
	}

	/// <summary>
	/// The skill the player chose for the active monster (the battle screen's command sets it);
	/// null for a physical attack.
	/// </summary>
	public Skill GetCurrentActiveSkill ()
	{
		return currentActiveSkill;
	}

	public void DeactiveSuspendedCountDown ()
	{
		CancelInvoke ("SetDeactiveMonster");
	}

	private void ActivateNextMonster ()
	{
		while (battleResult == 0 && currentActiveMonster == null && !lockedMonsterAttackTurn && monsterQueue.Count > 0) {
			Monster monster = monsterQueue.Dequeue ();
			if (monster.monsterComponent.IsDead)
				continue;
			currentActiveMonster = monster.gameObject;
			currentActiveSkill = null;
			deactiveRecognizeSkill = false;
			if (battleMode == Battle.Modes.Tutorial && battleTrigger == Battle.BattleTrigger.ThreeTimesCorrectGesture)
				SetGlobalMessage (true, LocalizationText.GetText ("BATTLE_TUTORIAL_INPUT_GESTURE"));
			Invoke ("SetDeactiveMonster", k_SuspendTime);
			monster.ChangeState (Monster.States.Active);
			if (Setting.Instance.ChooseSkillAuto)
				Invoke ("AutoCommand", k_AutoCommandTime);
		}
	}

	/// <summary>
	/// An enemy whose gauge is full attacks as soon as no other enemy is attacking.
	/// </summary>
	public void EnqueueEnemy (Enemy enemy)
	{
		enemyQueue.Enqueue (enemy);
		StartNextEnemyAttack ();
	}

	/// <summary>
	/// The attacking enemy is done: a queued monster becomes active first (an enemy whose gauge
	/// refilled during its own turn must not lock the monsters out), then the next queued enemy attacks.
	/// </summary>
	public void CurrentEnemyAttackFinished ()
	{
		lockedMonsterAttackTurn = false;
		ActivateNextMonster ();
		StartNextEnemyAttack ();
	}

	private void StartNextEnemyAttack ()
	{
		while (battleResult == 0 && !lockedMonsterAttackTurn && enemyQueue.Count > 0) {
			Enemy enemy = enemyQueue.Dequeue ();
			if (enemy.enemyComponent.IsDead)
				continue;
			lockedMonsterAttackTurn = true;
			enemy.ChangeState (Enemy.States.Attack);
		}
	}

	/// <summary>
	/// Counts an attack into the combo and returns the hits before it, so a first attack has no
	/// combo bonus.
	/// </summary>
	public int SetComboCounter ()
	{
		return comboCounter++;
	}

	public void ResetComboCounter ()
	{
		comboCounter = 0;
	}

	/// <summary>
	/// skillId is the skill used, 0 for a physical attack, -1 for an attack the player did not
	/// choose. In the tutorial's gesture step, three skill attacks move the tutorial on.
	/// </summary>
	public void MonsterDidAttack (int skillId)
	{
		if (battleMode == Battle.Modes.Tutorial && battleTrigger == Battle.BattleTrigger.ThreeTimesCorrectGesture
			&& skillId > 0 && ++correctGestures == 3)
			EnterNextTutorialStep ();
	}

	/// <summary>
	/// The tutorial's steps come in the order of Battle.BattleTrigger; after the last one the battle
	/// plays on freely.
	/// </summary>
	public void EnterNextTutorialStep ()
	{
		battleTrigger = battleTrigger == Battle.BattleTrigger.EnemyAttack ? Battle.BattleTrigger.None : battleTrigger + 1;
	}

	public void SetGlobalMessage (bool show, string message)
	{
		globalMessage.text = message;
		NGUITools.SetActive (globalMessage.gameObject, show);
	}

	/// <summary>
	/// The active monster's cut-in: the chosen skill's name, or the monster's, for a second.
	/// </summary>
	public void DisplayCutInAnimation ()
	{
		ShowCutIn (currentActiveMonster.GetComponent<Monster> ().monsterComponent, currentActiveSkill);
	}

	public void DisplayCutInAnimationEnemy (Enemy enemy, Skill skill)
	{
		ShowCutIn (enemy.enemyComponent, skill);
	}

	private void ShowCutIn (MonsterStats actor, Skill skill)
	{
		cutInLabel.text = skill != null ? skill.name : actor.name;
		NGUITools.SetActive (cutInLabel.gameObject, true);
		CancelInvoke ("HideCutIn");
		Invoke ("HideCutIn", 1f);
	}

	void HideCutIn ()
	{
		NGUITools.SetActive (cutInLabel.gameObject, false);
	}

	/// <summary>
	/// With no monster left standing the battle is lost; with no enemy (EnemyDie) it is won.
	/// </summary>
	public void MonsterDie ()
	{
		if (CurrentMonsterNumber () == 0)
			FinishBattle (BattleResult.LOSE);
	}

	public void EnemyDie ()
	{
		if (CurrentEnemyNumber () == 0)
			FinishBattle (BattleResult.WIN);
	}

	/// <summary>
	/// Sets the result and stops every character's loop; no turn starts after this.
	/// </summary>
	private void FinishBattle (BattleResult result)
	{
		battleResult = result;
		DeactiveSuspendedCountDown ();
		foreach (Monster monster in monsterComponents.Where (m => m != null))
			monster.stopGameLoop = true;
		foreach (Enemy enemy in enemyComponents.Where (e => e != null))
			enemy.ChangeState (Enemy.States.Idle);
		SetGlobalMessage (true, result.ToString ());
		if (onBattleFinished != null)
			onBattleFinished (result);
	}

	/// <summary>
	/// Battle sounds: the named clips under Sounds/SE/, or SoundManager's own where it has one.
	/// </summary>
	public void PlaySkillSound (int attribute) { SoundManager.Instance.Play ("skill" + attribute); }
	public void PlayStatusUp () { SoundManager.Instance.Play ("statusup"); }
	public void PlayReviveSound () { SoundManager.Instance.Play (SoundManager.Instance.Revive); }
	public void PlayRecoverSound () { SoundManager.Instance.Play (SoundManager.Instance.Recover); }
	public void PlayDeadSound () { SoundManager.Instance.Play ("dead"); }
	public void PlayReceiveDamageSound () { SoundManager.Instance.Play ("damage"); }
	public void PlayGaugeFullSound () { SoundManager.Instance.Play ("gaugefull"); }
}
