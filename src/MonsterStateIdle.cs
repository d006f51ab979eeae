/// <summary>
/// Class for monster state idle
/// </summary>
using System;
using UnityEngine;

[System.Serializable]
public class MonsterStateIdle :FSMState<Monster,Monster.States> {
	
	public override Monster.States StateID {
		get{ return Monster.States.Idle;}
	}

	public override void Enter ()
	{
	}

	public override void Execute ()
	{
	}

	public override void Exit ()
	{
	}
}
