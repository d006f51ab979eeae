/*
 * Active state for a player monster. Each tick it sends a dead monster to Die. On exit it shuts
 * gesture input down: it hides the tutorial gesture prompt when that trigger is active, stops the
 * suspended countdown, blocks skill recognition and resets the gesture recognizer.
 */
using UnityEngine;

[System.Serializable]
public class MonsterStateActive : FSMState<Monster, Monster.States> {
	public Monster.States attackState = Monster.States.Attack;
	
	public override Monster.States StateID {
		get {
			return Monster.States.Active;
		}
	}
	
	public override void Enter() {
	}
	public override void Execute() {
		if (entity.monsterComponent.IsDead) {
			entity.ChangeState(Monster.States.Die);
			return;
		}
	}
	public override void Exit() {
		if (entity.BattleController.battleMode == Battle.Modes.Tutorial 
		    && entity.BattleController.battleTrigger == Battle.BattleTrigger.ThreeTimesCorrectGesture) {
			entity.BattleController.SetGlobalMessage(false, LocalizationText.GetText("BATTLE_TUTORIAL_INPUT_GESTURE"));
		}
		// disable suspend
		entity.BattleController.DeactiveSuspendedCountDown();
		entity.BattleController.deactiveRecognizeSkill = true;
		entity.BattleController.gestureAlias.ResetGesture();
	}
}
