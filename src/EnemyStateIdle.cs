/*
 * Idle state for an enemy; its entry, per-tick and exit hooks all do nothing.
 */
using UnityEngine;

[System.Serializable]
public class EnemyStateIdle : FSMState<Enemy, Enemy.States> {
	
	public override Enemy.States StateID {
		get {
			return Enemy.States.Idle;
		}
	}
	
	public override void Enter() {
	}
	public override void Execute() {
	}
	public override void Exit() {
	}
}
