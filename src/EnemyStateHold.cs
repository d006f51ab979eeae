/*
 * Hold state queues the enemy with the battle controller on entry, then on each tick sends it to
 * Die once it is dead.
 */
using UnityEngine;

[System.Serializable]
public class EnemyStateHold : FSMState<Enemy, Enemy.States> {

	public override Enemy.States StateID {
		get {
			return Enemy.States.Hold;
		}
	}
	
	public override void Enter() {
		entity.BattleController.EnqueueEnemy(entity);
	}
	public override void Execute() {
		if (entity.enemyComponent.IsDead) {
			entity.ChangeState(Enemy.States.Die);
		}
	}
	public override void Exit() {
	}
}
