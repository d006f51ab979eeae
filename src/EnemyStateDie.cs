/*
 * Die state for an enemy: on entry it either runs the death sequence (clearing status effects,
 * sound, controller notice, animation) or, if the enemy isn't dead, returns it to Wait.
 */
using UnityEngine;

[System.Serializable]
public class EnemyStateDie : FSMState<Enemy, Enemy.States> {
	public delegate void OnEnemyDie();
	public OnEnemyDie onEnemyDie;

	public override Enemy.States StateID {
		get {
			return Enemy.States.Die;
		}
	}

	public override void Enter() {
		if (entity.enemyComponent.IsDead) {
			CharacterAttack.RemoveAllStatusEffect(entity.enemyComponent);
			entity.BattleController.PlayDeadSound();
			entity.BattleController.EnemyDie();
			entity.DisplayDieAnimation();
		}
		else {
			entity.ChangeState(Enemy.States.Wait);
		}
	}
	public override void Execute() {
	}
	public override void Exit() {
	}
}
