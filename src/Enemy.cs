using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy on the battle screen: its stats (enemyComponent), the player monsters it attacks
/// (monstersComponent), its HP/SP and gauge bars and its state machine. The battle sets those and
/// BattleController before Start; from Start the enemy runs Init, Wait (the gauge fills in
/// MilisecondSpeed seconds), Hold (queued), Attack and back to Wait, or Die.
/// </summary>
public class Enemy : MonoBehaviour
{
	public enum States
	{
		Init = 0,
		Wait = 1,
		Hold = 2,
		Attack = 4,
		Die = 6,
		Idle = 7,
	}

	public MonsterStats enemyComponent;
	public Monster[] monstersComponent;
	public BattleController BattleController;
	public Common tools = new Common();

	public UISlider hpBar;
	public UISlider spBar;
	public UISlider gaugeBar;
	public UILabel textLabel;

	public float timeActiveCounter;
	public bool actived;

	private float hpTarget = 1f;
	private float spTarget = 1f;
	private float poisonRate;
	private Dictionary<States, FSMState<Enemy, States>> states = new Dictionary<States, FSMState<Enemy, States>>();
	private FSMState<Enemy, States> currentState;

	void Awake() {
		FSMState<Enemy, States>[] all = { new EnemyStateInit(), new EnemyStateWait(), new EnemyStateHold(),
			new EnemyStateAttack(), new EnemyStateDie(), new EnemyStateIdle() };
		foreach (FSMState<Enemy, States> state in all) {
			state.RegisterState(this);
			states[state.StateID] = state;
		}
	}

	void Start() {
		ChangeState(States.Init);
	}

	void Update() {
		hpBar.sliderValue = Mathf.Lerp(hpBar.sliderValue, hpTarget, Time.deltaTime * 5f);
		spBar.sliderValue = Mathf.Lerp(spBar.sliderValue, spTarget, Time.deltaTime * 5f);
		if (currentState == null)
			return;
		enemyComponent.StatusEffectTimerUpdate();
		currentState.Execute();
	}

	/// <summary>
	/// Exits the current state and enters the new one; a state may change state again in its Enter.
	/// </summary>
	public void ChangeState(States state) {
		if (currentState != null)
			currentState.Exit();
		currentState = states[state];
		currentState.Enter();
	}

	/// <summary>
	/// Fills the gauge by the frame's time, slowed by speed_eff.
	/// </summary>
	public void countDown() {
		timeActiveCounter += Time.deltaTime * enemyComponent.speed_eff;
		gaugeBar.sliderValue = timeActiveCounter / enemyComponent.MilisecondSpeed;
	}

	public void ResetGaugeCountDownBar() {
		timeActiveCounter = 0;
		gaugeBar.sliderValue = 0;
	}

	/// <summary>
	/// The bars ease to the HP and SP left over a few frames, or jump there when immediately.
	/// </summary>
	public void DrawHPSPBar(bool immediately) {
		hpTarget = enemyComponent.HPPercent;
		spTarget = enemyComponent.SPPercent;
		if (immediately) {
			hpBar.sliderValue = hpTarget;
			spBar.sliderValue = spTarget;
		}
	}

	/// <summary>
	/// A frozen, stunned, sleeping, petrified, charmed or paralyzed enemy cannot take its turn.
	/// </summary>
	public bool CanEnterStateAttack() {
		return !enemyComponent.IsDead && !CharacterAttack.MonsterContainFreezeStatusEffect(enemyComponent);
	}

	public bool CanbeAttack() {
		return !enemyComponent.IsDead && (enemyComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_INVINSIBLE)) == 0;
	}

	/// <summary>
	/// Takes a hit, alone or as one of a group (range skill, chaos): the skill's status effect
	/// lands first with its se_probability (so a one-time effect such as burn counts in this hit
	/// only), then skill damage, or the physical line with no skill. A hit wakes the enemy from
	/// sleep, stun, charm and chaos.
	/// </summary>
	public void BeingAttack(MonsterStats attacker, Skill skill, bool isGroupAttack) {
		if (!CanbeAttack())
			return;
		if (skill != null && skill.status_effect != null && skill.status_effect.status_effect_id > 0
			&& CharacterAttack.IsCanActiveStatusEffect(skill.se_probability)) {
			CharacterAttack.SetStatusEffect(enemyComponent, skill, tools);
			if (skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_POISION)
				SetActivePoison(true, 3f);
		}
		int damage = skill == null ? CharacterAttack.CalculatePhysicalDamage(attacker, enemyComponent, 0)
			: CharacterAttack.CalculateStatusEffectDamage(attacker, enemyComponent, skill, 0);
		if (skill != null && skill.status_effect != null)
			CharacterAttack.RemoveOneTimeStatusEffect(enemyComponent, skill, tools);
		CharacterAttack.RemoveConfuseStatusEffect(enemyComponent, tools);
		DisplayAttackedAnimation(damage);
	}

	/// <summary>
	/// Loses the damage, shows it, and dies at zero HP.
	/// </summary>
	public void DisplayAttackedAnimation(int damage) {
		enemyComponent.decreaseHP(damage);
		DrawHPSPBar(false);
		ShowText(damage.ToString(), Color.red);
		if (enemyComponent.IsDead && currentState.StateID != States.Die)
			ChangeState(States.Die);
	}

	/// <summary>
	/// While poisoned the enemy loses rate percent of its max HP each second.
	/// </summary>
	public void SetActivePoison(bool active, float rate) {
		poisonRate = rate;
		CancelInvoke("PoisonDamage");
		if (active)
			InvokeRepeating("PoisonDamage", 1f, 1f);
	}

	void PoisonDamage() {
		if (!enemyComponent.IsDead)
			DisplayAttackedAnimation((int)(enemyComponent.hp * poisonRate / 100f));
	}

	/// <summary>
	/// Back from death (its HP is already restored): it shows again and starts its turns anew.
	/// </summary>
	public void Revive() {
		TweenAlpha.Begin(gameObject, 0.5f, 1f);
		ChangeState(States.Init);
	}

	public void DisplayDieAnimation() {
		CancelInvoke("PoisonDamage");
		TweenAlpha.Begin(gameObject, 1f, 0f);
	}

	public void DisplayCureTextAnimation(int curedHP) {
		ShowText("+" + curedHP, new Color(0f, 1f, 0f, 1f));
	}

	/// <summary>
	/// iTween calls this when the attack pulse ends: back to the enemy's scale of 0.85.
	/// </summary>
	void MoveBack() {
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0.85f, 0.85f, 1f), "time", 0.25f));
	}

	private void ShowText(string text, Color color) {
		textLabel.text = text;
		textLabel.color = color;
		NGUITools.SetActive(textLabel.gameObject, true);
		CancelInvoke("HideText");
		Invoke("HideText", 1f);
	}

	void HideText() {
		NGUITools.SetActive(textLabel.gameObject, false);
	}
}
