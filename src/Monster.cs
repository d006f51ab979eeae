using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player monster on the battle screen: its stats (monsterComponent), its HP, SP and gauge bars
/// and its state machine. The battle sets monsterComponent and BattleController before Start; from
/// Start the monster runs Init, Wait (the gauge fills in MilisecondSpeed seconds), Hold (queued),
/// Active (the player's command), Attack and back to Wait, or Die.
/// </summary>
public class Monster : MonoBehaviour
{
	public enum States
	{
		Init = 0,
		Wait = 1,
		Hold = 2,
		Active = 3,
		Attack = 4,
		Attacked = 5,
		Die = 6,
		Idle = 7,
	}

	public MonsterStats monsterComponent;
	public BattleController BattleController;
	public Common tools = new Common();

	public UISlider hpBar;
	public UISlider spBar;
	public UISlider gaugeBar;
	public UILabel textLabel;

	public float timeActiveCounter;
	public bool stopGameLoop;

	private bool isTimeCounterEnabled = true;
	private bool isOneTimeFull;
	private float hpTarget = 1f;
	private float spTarget = 1f;
	private float poisonRate;
	private Dictionary<States, FSMState<Monster, States>> states = new Dictionary<States, FSMState<Monster, States>>();
	private FSMState<Monster, States> currentState;

	/// <summary>
	/// The state the monster is in.
	/// </summary>
	public States CurrentState { get { return currentState.StateID; } }

	void Awake ()
	{
		FSMState<Monster, States>[] all = { new MonsterStateInit (), new MonsterStateWait (), new MonsterStateHold (),
			new MonsterStateActive (), new MonsterStateAttack (), new MonsterStateDie (), new MonsterStateIdle () };
		foreach (FSMState<Monster, States> state in all) {
			state.RegisterState (this);
			states [state.StateID] = state;
		}
	}

	void Start ()
	{
		ChangeState (States.Init);
	}

	void Update ()
	{
		hpBar.sliderValue = Mathf.Lerp (hpBar.sliderValue, hpTarget, Time.deltaTime * 5f);
		spBar.sliderValue = Mathf.Lerp (spBar.sliderValue, spTarget, Time.deltaTime * 5f);
		if (stopGameLoop || currentState == null)
			return;
		monsterComponent.StatusEffectTimerUpdate ();
		currentState.Execute ();
	}

	/// <summary>
	/// Exits the current state and enters the new one; a state may change state again in its Enter.
	/// </summary>
	public void ChangeState (States state)
	{
		if (currentState != null)
			currentState.Exit ();
		currentState = states [state];
		currentState.Enter ();
	}

	/// <summary>
	/// Fills the gauge by the frame's time, slowed by speed_eff; a frozen, stunned, sleeping,
	/// petrified, charmed or paralyzed monster's gauge stands still.
	/// </summary>
	public void countDown ()
	{
		if (isTimeCounterEnabled && !CharacterAttack.MonsterContainFreezeStatusEffect (monsterComponent))
			timeActiveCounter += Time.deltaTime * monsterComponent.speed_eff;
		gaugeBar.sliderValue = timeActiveCounter / monsterComponent.MilisecondSpeed;
	}

	public void ResetGaugeCountDownBar ()
	{
		timeActiveCounter = 0;
		gaugeBar.sliderValue = 0;
	}

	public void EnableMonsterTimeCounter ()
	{
		isTimeCounterEnabled = true;
	}

	public void DisableMonsterTimeCounter ()
	{
		isTimeCounterEnabled = false;
	}

	/// <summary>
	/// The bar eases to the HP left over a few frames, or jumps there when immediately.
	/// </summary>
	public void DrawHP (bool immediately = false)
	{
		hpTarget = monsterComponent.HPPercent;
		if (immediately)
			hpBar.sliderValue = hpTarget;
	}

	public void DrawSP (bool immediately = false)
	{
		spTarget = monsterComponent.SPPercent;
		if (immediately)
			spBar.sliderValue = spTarget;
	}

	public void DecreaseSP (int amount)
	{
		monsterComponent.decreaseSP (amount);
		DrawSP ();
	}

	public bool CanbeAttack ()
	{
		return !monsterComponent.IsDead && (monsterComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_INVINSIBLE)) == 0;
	}

	/// <summary>
	/// Takes an enemy's hit: the skill's status effect lands first with its se_probability (so a
	/// one-time effect such as burn counts in this hit only), then skill damage, or the physical
	/// line with no skill. A hit wakes the monster from sleep, stun, charm and chaos.
	/// </summary>
	public void BeingAttack (MonsterStats attacker, Skill skill)
	{
		if (!CanbeAttack ())
			return;
		if (skill != null && skill.status_effect != null && skill.status_effect.status_effect_id > 0
			&& CharacterAttack.IsCanActiveStatusEffect (skill.se_probability)) {
			CharacterAttack.SetStatusEffect (monsterComponent, skill, tools, true);
			if (skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_POISION)
				SetActivePoison (true, 3f);
		}
		int damage = skill == null ? CharacterAttack.CalculatePhysicalDamage (attacker, monsterComponent, 0)
			: CharacterAttack.CalculateStatusEffectDamage (attacker, monsterComponent, skill, 0);
		if (skill != null && skill.status_effect != null)
			CharacterAttack.RemoveOneTimeStatusEffect (monsterComponent, skill, tools);
		CharacterAttack.RemoveConfuseStatusEffect (monsterComponent, tools);
		TakeDamage (damage);
	}

	/// <summary>
	/// While poisoned the monster loses rate percent of its max HP each second.
	/// </summary>
	public void SetActivePoison (bool active, float rate)
	{
		poisonRate = rate;
		CancelInvoke ("PoisonDamage");
		if (active)
			InvokeRepeating ("PoisonDamage", 1f, 1f);
	}

	void PoisonDamage ()
	{
		if (!monsterComponent.IsDead)
			TakeDamage ((int)(monsterComponent.hp * poisonRate / 100f));
	}

	private void TakeDamage (int damage)
	{
		isOneTimeFull = monsterComponent.IsFullHp && damage >= monsterComponent.current_hp;
		monsterComponent.decreaseHP (damage);
		DrawHP ();
		ShowText (damage.ToString (), Color.red);
		if (monsterComponent.IsDead && currentState.StateID != States.Die)
			ChangeState (States.Die);
	}

	/// <summary>
	/// True when the last hit took the monster from full HP to death at one time.
	/// </summary>
	public bool IsOneTimeFull ()
	{
		return isOneTimeFull;
	}

	/// <summary>
	/// The caster of a sacrifice skill dies once it has revived an ally.
	/// </summary>
	public void WillDie ()
	{
		monsterComponent.current_hp = 0;
		DrawHP ();
		ChangeState (States.Die);
	}

	/// <summary>
	/// Back from death (its HP is already restored): it shows again and starts its turns anew.
	/// </summary>
	public void Revive ()
	{
		stopGameLoop = false;
		isOneTimeFull = false;
		TweenAlpha.Begin (gameObject, 0.5f, 1f);
		ChangeState (States.Init);
	}

	public void DisplayDieAnimation ()
	{
		CancelInvoke ("PoisonDamage");
		TweenAlpha.Begin (gameObject, 1f, 0f);
	}

	public void DisplayCureTextAnimation (int curedHP)
	{
		ShowText ("+" + curedHP, new Color (0f, 1f, 0f, 1f));
	}

	public void DisplayMissAnimation ()
	{
		ShowText ("Miss", Color.white);
	}

	private void ShowText (string text, Color color)
	{
		textLabel.text = text;
		textLabel.color = color;
		NGUITools.SetActive (textLabel.gameObject, true);
		CancelInvoke ("HideText");
		Invoke ("HideText", 1f);
	}

	void HideText ()
	{
		NGUITools.SetActive (textLabel.gameObject, false);
	}
}
