/*
 * Init state resets the enemy's gauge and draws its HP/SP bar on entry, then switches straight to
 * Wait.
 */
using UnityEngine;

[System.Serializable]
public class EnemyStateInit : FSMState<Enemy, Enemy.States> {
	public Enemy.States nextState = Enemy.States.Wait;
	public override Enemy.States StateID {
		get {
			return Enemy.States.Init;
		}
	}
	
	public override void Enter() {
		entity.ResetGaugeCountDownBar();
		entity.DrawHPSPBar(true);
		entity.ChangeState(Enemy.States.Wait);
	}
	public override void Execute() {
		
	}
	public override void Exit() {
	}
}
