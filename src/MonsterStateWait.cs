/// <summary>
/// Class for monster state wait
/// </summary>
using System;
using UnityEngine;

[System.Serializable]
public class MonsterStateWait :FSMState<Monster,Monster.States> {
	
	public override Monster.States StateID {
		get{ return Monster.States.Wait;}
	}
	
	public override void Enter ()
	{
		// Each entry restarts the time counter and the gauge, so every wait begins from empty.
		entity.EnableMonsterTimeCounter ();
		entity.ResetGaugeCountDownBar ();
		entity.DrawHP(true);
		entity.DrawSP(true);
	}

	public override void Execute ()
	{
		entity.countDown ();
		// The counter advances on every Execute. Once timeActiveCounter reaches MilisecondSpeed,
		// the gauge-full sound plays and the monster moves to Hold, so a larger MilisecondSpeed
		// means a longer wait.
		if (entity.timeActiveCounter >= entity.monsterComponent.MilisecondSpeed) {
			entity.BattleController.PlayGaugeFullSound();
			entity.ChangeState(Monster.States.Hold);
		}
	}

	public override void Exit ()
	{
	}
}
