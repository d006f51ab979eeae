/// <summary>
/// Class for monster state init
/// </summary>
using System;
using UnityEngine;

[System.Serializable]
public class MonsterStateInit :FSMState<Monster,Monster.States> {
	
	public override Monster.States StateID {
		get{ return Monster.States.Init;}
	}

	/// <summary>
	/// Read only by Enter, which switches to this state straight away.
	/// </summary>
	public Monster.States nextState = Monster.States.Wait;
	
	public override void Enter ()
	{
		// Resets the gauge and redraws the HP and SP bars before handing off to nextState, which
		// is Wait by default.
		entity.ResetGaugeCountDownBar ();
		entity.DrawHP (true);
		entity.DrawSP (true);
		
		entity.ChangeState(nextState);
	}

	public override void Execute ()
	{
	}

	public override void Exit ()
	{
	}
}
