/// <summary>
/// Class for monster state die
/// </summary>
using System;
using UnityEngine;

[System.Serializable]
public class MonsterStateDie :FSMState<Monster,Monster.States> {
	
	public override Monster.States StateID {
		get{ return Monster.States.Die;}
	}
	
	public override void Enter ()
	{
		// The two monsters are matched by comparing their stats objects with Equals. If the dying
		// monster holds the active turn, that turn is ended first.
		if(entity.BattleController.currentActiveMonster != null
		   && entity.BattleController.currentActiveMonster.GetComponent<Monster>().monsterComponent.Equals(entity.monsterComponent)) {
			entity.BattleController.SetDeactiveMonster();
		}
		
		if(entity.monsterComponent.IsDead) {
			// Stops the monster's loop, strips all its status effects, then plays the death
			// animation and notifies the controller.
			entity.stopGameLoop = true;
			CharacterAttack.RemoveAllStatusEffect(entity.monsterComponent);
			entity.DisplayDieAnimation();
			// The death sound is skipped when IsOneTimeFull returns true.
			if(!entity.IsOneTimeFull()) {
				entity.BattleController.PlayDeadSound();
			}
			entity.BattleController.MonsterDie();
		} else {
			// A monster that is not dead goes straight back to Wait.
			entity.ChangeState(Monster.States.Wait);
		}
	}

	public override void Execute ()
	{
	}

	public override void Exit ()
	{
	}
}
