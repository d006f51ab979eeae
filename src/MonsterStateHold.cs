/// <summary>
/// Class for monster state hold
/// </summary>
using System;
using UnityEngine;

[System.Serializable]
public class MonsterStateHold :FSMState<Monster,Monster.States> {
	
	public override Monster.States StateID {
		get{ return Monster.States.Hold;}
	}

	/// <summary>
	/// Hold is not left from inside this class; something outside it changes the state.
	/// </summary>
	public Monster.States nextState = Monster.States.Active;
	
	public override void Enter ()
	{
		// Queues the monster for its turn and stops its time counter, so the gauge cannot refill
		// while it waits.
		entity.BattleController.EnqueueMonster(entity);
		entity.DisableMonsterTimeCounter ();
	}

	public override void Execute ()
	{
	}

	public override void Exit ()
	{
	}
}
