/*
 * Wait state resets the gauge and redraws the HP/SP bar on entry; each tick it advances the
 * countdown toward the enemy's speed.
 */
using UnityEngine;

[System.Serializable]
public class EnemyStateWait : FSMState<Enemy, Enemy.States> {

	public override Enemy.States StateID {
		get {
			return Enemy.States.Wait;
		}
	}
	
	public override void Enter() {
		entity.ResetGaugeCountDownBar();
		entity.DrawHPSPBar(true);
	}
	public override void Execute() {
		entity.countDown();
		if (entity.timeActiveCounter >= entity.enemyComponent.MilisecondSpeed) {
            // Both checks must pass to move to Hold; otherwise the enemy stays in Wait and the
            // check repeats on the next tick.
            if (entity.CanEnterStateAttack() && CharacterAttack.IsHasMonsterForAttack(entity.monstersComponent)) {
				entity.ChangeState(Enemy.States.Hold);
			}
		}
	}
	public override void Exit() {
	}
}
