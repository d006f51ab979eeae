/*
 * Runs an enemy's attack turn as one state of its state machine. Enter picks a skill (or none
 * under chaos, berserk or reverse), shows the cut-in, and schedules attackMonster and the switch
 * back to Wait through the battle controller's timed callbacks. attackMonster plays a lunge tween
 * and then does one of four things: it hits player monsters, turns on the enemy's own side under
 * chaos, makes a plain attack, or applies a support skill's status effect to the enemy or its
 * allies. The usedSkill field carries the choice from Enter to attackMonster, so it must be set
 * before attackMonster runs.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnemyStateAttack : FSMState<Enemy, Enemy.States> {
	public Enemy.States waitState = Enemy.States.Wait;
	/// <summary>
	/// Skill picked in Enter and read later by attackMonster; null sends attackMonster to the chaos
	/// branch or the plain-attack branch.
	/// </summary>
	private Skill usedSkill = null;
    
	public override Enemy.States StateID {
		get {
			return Enemy.States.Attack;
		}
	}
	
	public override void Enter() {
		// Marks the enemy active for the whole turn; Exit clears it again.
		entity.actived = true;
		// With the chaos flag set, no skill is chosen and the turn unlocks and ends after 1 second.
		if ((entity.enemyComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHAOS)) != 0) {
			usedSkill = null;
			attackMonster();
			// Unlike the normal path, this one also clears the controller's
			// lockedMonsterAttackTurn flag before returning to Wait and reporting that the turn is
			// over.
			entity.BattleController.waitSomeTimeThenCallback( () => {
                entity.BattleController.lockedMonsterAttackTurn = false;
				entity.ChangeState(Enemy.States.Wait);
                entity.BattleController.CurrentEnemyAttackFinished();
			}, 1f);
		}
		else {
			// These two flags clear the skill, so attackMonster makes a plain attack on one monster.
			if ((entity.enemyComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_BERSERK)) != 0
                    || (entity.enemyComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_REVERSE)) != 0) { // hiệu ứng cưỡng bức hoặc hiệu ứng ra đòn trước
				usedSkill = null;
			}
			else {
				// Otherwise CharacterAttack picks one of the enemy's skills at random.
				usedSkill = CharacterAttack.ChoseRandomSkill(entity.enemyComponent.skills);
			}

            // The cut-in is shown with whatever was chosen, including a null skill.
            entity.BattleController.DisplayCutInAnimationEnemy(entity, usedSkill);
		
			// Timeline from the cut-in: the hit and the switch to Wait fire at 1.5 s, and the
			// controller hears that the turn is over a second later, at 2.5 s.
			entity.BattleController.waitSomeTimeThenCallback( () => {
				attackMonster();
				entity.ChangeState(Enemy.States.Wait);
			}, 1.5f);
			entity.BattleController.waitSomeTimeThenCallback( () => {
				entity.BattleController.CurrentEnemyAttackFinished();
			}, 2.5f);
		}
	}
	public override void Execute() {
	}
	public override void Exit() {
        // Pairs with Enter, which set actived.
        entity.actived = false;
	}
    
	/// <summary>
	/// Carries out the hit chosen in Enter. It always plays the lunge tween, then runs exactly one
	/// of four branches: tutorial, chaos, plain attack or skill.
	/// </summary>
	public void attackMonster() {
		// The flash is skipped while the enemy is under chaos.
		if ((entity.enemyComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHAOS)) == 0) {
            entity.tools.DisplayFlashAnimation();
		}

        // Scales the enemy to 1.25 × 0.85 ≈ 1.06 in x and y over 0.25 s; when the tween ends,
        // iTween sends MoveBack to the enemy's own GameObject.
        iTween.ScaleTo(entity.gameObject, iTween.Hash(
            "scale", new Vector3(1.25f*0.85f, 1.25f*0.85f, 1f),
            "time", 0.25f, "onComplete", "MoveBack",
            "onCompleteTarget", entity.gameObject
            ));

		// Turotial battle
		if (entity.BattleController.battleMode == Battle.Modes.Tutorial && entity.BattleController.battleTrigger == Battle.BattleTrigger.EnemyAttack) {
            entity.BattleController.PlayReceiveDamageSound();
			// In this tutorial step every monster is hit with the chosen skill, without the
			// CanbeAttack filtering used below.
			foreach (Monster m in entity.monstersComponent) {
				m.BeingAttack(entity.enemyComponent, usedSkill);
			}
			// next step delay 2s
			entity.BattleController.waitSomeTimeThenCallback(() => {
                entity.BattleController.EnterNextTutorialStep();
			}, 2f);
		}
		else if ((entity.enemyComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHAOS)) != 0) {
			// Chaos turns the hit on the enemy's own side, passing all enemy components.
			CharacterAttack.EnemyAttackAllyByChaos(entity.enemyComponent, entity.BattleController.enemyComponents);
		}
		else if (usedSkill == null) {
			// With no skill chosen, the plain-attack routine does its own targeting over the
			// monsters.
			CharacterAttack.EnemyAttackMonsterBySpecialEffect(entity.enemyComponent, entity.monstersComponent);
		}
		else {
			// Only case 27 sets this, so that the charge-removal step after the switch keeps the
			// charge that was just applied.
			bool isChargeEffectAdded = false; // dung de tinh trailing skill
			entity.BattleController.PlaySkillSound(usedSkill.attribute);
			if (usedSkill.type == Skill.SKILL_TYPE_PHYSICS || usedSkill.type == Skill.SKILL_TYPE_MAGIC) {
				List<Monster> monsters = new List<Monster>();
				// Only monsters that have stats and report CanbeAttack become candidates.
				for (int i = 0; i < entity.monstersComponent.Length; i++) {
					if (entity.monstersComponent[i].monsterComponent != null && 
                        entity.monstersComponent[i].CanbeAttack())
                    {
						monsters.Add(entity.monstersComponent[i]);
					}
				}
				if (usedSkill.range == 1) {
					if (monsters.Count > 0) {
						int count = monsters.Count;
						Monster monster = monsters[Random.Range(0, count)];
						// Loop to check
						for (int i = count - 1; i >= 0; i--) {
							MonsterStats ms = monsters[i].monsterComponent;
							if ((ms.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_STUN)) != 0 || (ms.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_SLEEP)) != 0
                                || (ms.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHARM)) != 0 || (ms.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHAOS)) != 0
                            ) {
								monsters.RemoveAt(i);
							}
						}
						// If every candidate was dropped, the first random pick from the full list
						// stands. For example, with 3 candidates of which 2 are stunned, the list
						// shrinks to 1 and that monster is hit.
						if (monsters.Count > 0) {
							monster = monsters[Random.Range(0, monsters.Count)];
						}
						monster.BeingAttack(entity.enemyComponent, usedSkill);
					}
				}
				else {
					// Any range other than 1 hits every candidate.
					foreach (Monster monster in monsters) {
						monster.BeingAttack(entity.enemyComponent, usedSkill);
					}
				}
			}
			else {
				// Other skills act only through their status effect; one without an effect does
				// nothing here beyond the sound and the tween.
				if (usedSkill.status_effect != null) {
					StatusEffect statusEffect = usedSkill.status_effect;
					// status ve ban than
					switch (statusEffect.status_effect_id) {
						// Runs only when CurrentEnemyNumber differs from EnemiesNumber. Each dead
						// enemy that Revive accepts is brought back. Its animation is driven by a
						// throwaway Skill that carries only the revive effect id.
						case 25: { // initialize_tolerance
                            bool foundReviveMonster = false;
							if (entity.BattleController.CurrentEnemyNumber() != entity.BattleController.EnemiesNumber) {
								if (entity.BattleController.enemyComponents.Length > 0) {
									for (int i = 0; i < entity.BattleController.enemyComponents.Length; i++) {
										if (entity.BattleController.enemyComponents[i] != null) {
											Enemy ui_MonsterComp = entity.BattleController.enemyComponents[i];
											MonsterStats monster = entity.BattleController.enemyComponents[i].enemyComponent;
											if (monster.IsDead) {
												bool isRevive = CharacterAttack.Revive(monster, usedSkill);
												if (isRevive) {
													foundReviveMonster = true;
													ui_MonsterComp.Revive();
                                                    Skill reviveAnimSkill = new Skill();
                                                    reviveAnimSkill.status_effect = new StatusEffect();
                                                    reviveAnimSkill.status_effect.status_effect_id = CharacterAttack.STATUS_EFFECT_REVIVE;
                                                    entity.tools.DisplayStatusEffectAnimation(monster, reviveAnimSkill);
                                                }
											}
										}
									}
								}
							}
                            entity.tools.DisplayStatusEffectAnimation(entity.enemyComponent, usedSkill);
                            // The caster's HP is set to 0 only when at least one ally came back.
                            if (foundReviveMonster) {
                                entity.enemyComponent.current_hp = 0;
                            }
							break;
						} case 27:
                        case 15: { // remove_all_status_effect
                            // For 27, an existing charge is removed first: its visual, its list
                            // entry and the stat change held by its timer's skill. The new charge
                            // then replaces it instead of stacking, and the flag shields it from
                            // the removal after the switch.
                            if (statusEffect.status_effect_id == 27) {
                                if ((entity.enemyComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHARGE)) != 0) {
                                    // remove status effect
                                    Common.DestroyStatusEffect(entity.enemyComponent, 27);
                                    entity.enemyComponent.status_effect.Remove(27);
                                    if (entity.enemyComponent.status_effect_timer["27"].skill != null) {
                                        entity.enemyComponent.RemoveStatusEffect(entity.enemyComponent.status_effect_timer["27"].skill.status_effect,
                                                                                 entity.enemyComponent.status_effect_timer["27"].skill.attribute);
                                    }
                                }
                                isChargeEffectAdded = true;
                            }
							CharacterAttack.SetStatusEffect(entity.enemyComponent, usedSkill, entity.tools);
							break;
						} case 17: case 24: { // chain_restore_hp, resurrection_1
							// Same count check as case 25. Range 1 tries one randomly chosen
							// enemy, and any other range tries every dead enemy. A revived enemy
							// also gets the skill's status effect. If nobody came back, the
							// animation plays on the caster and is destroyed after 1 s.
							if (entity.BattleController.CurrentEnemyNumber() != entity.BattleController.EnemiesNumber) {
								entity.BattleController.PlayReviveSound();
								if (usedSkill.range == 1) {
									// one way
									bool noneRevived = true;
									Enemy otherEnemy = CharacterAttack.ChoseRandomEnemy(entity.BattleController.enemyComponents);
									if (otherEnemy != null) {
										bool isRevive = CharacterAttack.Revive(otherEnemy.enemyComponent, usedSkill);
										if (isRevive) {
											noneRevived = false;
											otherEnemy.Revive();
											CharacterAttack.SetStatusEffect(otherEnemy.enemyComponent, usedSkill, entity.tools);
										}
									}
									if (noneRevived) {
										// Animation 
										GameObject anim = entity.tools.DisplayStatusEffectAnimation(entity.enemyComponent, usedSkill);
										entity.BattleController.waitSomeTimeThenCallback(() => {
											Object.Destroy(anim);
										}, 1f);
										
									}
								}
								else {
									// group
									bool noneRevived = true;
									if (entity.BattleController.enemyComponents.Length > 0) {
										for (int i = 0; i < entity.BattleController.enemyComponents.Length; i++) {
											if (entity.BattleController.enemyComponents[i] != null) {
												Enemy ui_MonsterComp = entity.BattleController.enemyComponents[i];
												MonsterStats monster = entity.BattleController.enemyComponents[i].enemyComponent;
												if (monster.IsDead) {
													bool isRevive = CharacterAttack.Revive(monster, usedSkill);
													if (isRevive) {
														noneRevived = false;
														ui_MonsterComp.Revive();
														CharacterAttack.SetStatusEffect(monster, usedSkill, entity.tools);
													}
												}
											}
										}
									}
									if (noneRevived) {
										// Animation
										GameObject anim = entity.tools.DisplayStatusEffectAnimation(entity.enemyComponent, usedSkill);
										entity.BattleController.waitSomeTimeThenCallback(() => {
											Object.Destroy(anim);
										}, 1f);
									}
								}
							}
							break;
						} case 16: { // restore_hp
							entity.BattleController.PlayRecoverSound();
							// Range 1 heals the living ally below max HP with the lowest
							// current/max ratio. The first wounded ally found is kept unless a
							// later one has a strictly lower ratio, so ties go to the lower index.
							// If no ally is wounded, the caster heals itself.
							if (usedSkill.range == 1) {
								MonsterStats lowHpMonster = null;
								Enemy lowHpEnemy = null;
								if (entity.BattleController.enemyComponents.Length > 0) {
									for (int i = 0; i < entity.BattleController.enemyComponents.Length; i++) {
										if (entity.BattleController.enemyComponents[i] != null) {
											MonsterStats otherMonster = entity.BattleController.enemyComponents[i].enemyComponent;
											if (otherMonster.IsDead) continue;
											if (otherMonster.current_hp < otherMonster.hp) {
												if (lowHpMonster == null) {
													lowHpMonster = otherMonster;
													lowHpEnemy = entity.BattleController.enemyComponents[i];
												}
												else {
													float lowHpPercent = lowHpMonster.current_hp / lowHpMonster.hp;
													float otherHpPercent = otherMonster.current_hp / otherMonster.hp;
													if (otherHpPercent < lowHpPercent) {
														lowHpMonster = otherMonster;
														lowHpEnemy = entity.BattleController.enemyComponents[i];
													}
												}
											}
										}
									}
								}
								if (lowHpMonster == null) {
									lowHpMonster = entity.enemyComponent;
									lowHpEnemy = entity;
								}
								entity.tools.DisplayStatusEffectAnimation(lowHpMonster, usedSkill);
								int cureHp = CharacterAttack.Cure(entity.enemyComponent, lowHpMonster, usedSkill);
								// Cure returns the amount healed; the bar and the text appear only
								// when it is positive.
								if (cureHp > 0) {
									lowHpEnemy.DrawHPSPBar(true);
									lowHpEnemy.DisplayCureTextAnimation(cureHp);
								}
							}
							else {
								// Group mode cures each living wounded ally separately; the caster
								// cures itself only if no one gained HP.
								bool noAllyCured = true;
								Enemy cureMonster = null;
								if (entity.BattleController.enemyComponents.Length > 0) {
									for (int i = 0; i < entity.BattleController.enemyComponents.Length; i++) {
										if (entity.BattleController.enemyComponents[i] != null) {
											MonsterStats otherMonster = entity.BattleController.enemyComponents[i].enemyComponent;
											cureMonster = entity.BattleController.enemyComponents[i];
											if (otherMonster.IsDead) continue;
											if (otherMonster.current_hp < otherMonster.hp) {
												int cureHp = CharacterAttack.Cure(entity.enemyComponent, otherMonster, usedSkill);
												if (cureHp > 0) {
													noAllyCured = false;
													entity.tools.DisplayStatusEffectAnimation(otherMonster, usedSkill);
													cureMonster.DrawHPSPBar(true);
													cureMonster.DisplayCureTextAnimation(cureHp);
												}
											}
										}
									}
								}
								if (noAllyCured) {
                                    entity.tools.DisplayStatusEffectAnimation(entity.enemyComponent, usedSkill);
									int cureHp = CharacterAttack.Cure(entity.enemyComponent, entity.enemyComponent, usedSkill);
									if (cureHp > 0) {
										entity.DrawHPSPBar(true);
										entity.DisplayCureTextAnimation(cureHp);
									}
								}
							}
							break;
						} case 18:{ // self_buff
							CharacterAttack.SetStatusEffect(entity.enemyComponent, usedSkill, entity.tools);
							break;
						} case 19: case 20: case 21: { // attack_buff, defense_buff, magic_defense_buff
							// Range 1 buffs only the caster. Otherwise every enemy with HP above 0
							// is buffed, and the status-up sound plays once when the array is
							// non-empty.
							if (usedSkill.range == 1) {
								CharacterAttack.SetStatusEffect(entity.enemyComponent, usedSkill, entity.tools);
							}
							else {
								if (entity.BattleController.enemyComponents.Length > 0) {
                                    entity.BattleController.PlayStatusUp();
									for (int i = 0; i < entity.BattleController.enemyComponents.Length; i++) {
										if (entity.BattleController.enemyComponents[i] != null) {
											MonsterStats monster = entity.BattleController.enemyComponents[i].enemyComponent;
											if (monster.current_hp > 0) {
												CharacterAttack.SetStatusEffect(monster, usedSkill, entity.tools);
                                            }
										}
									}
								}
							}
							break;
						} case 26: { // remove_bad_effect
							// Range 1 cleanses the one living ally, other than the caster, that
							// has a bad effect and the lowest HP ratio. If no ally qualifies, the
							// caster cleanses itself, with the extra true argument passed to its
							// animation.
							if (usedSkill.range == 1) {
								// one way 
								MonsterStats lowHpMonster = null;
								if (entity.BattleController.enemyComponents.Length > 0) {
									for (int i = 0; i < entity.BattleController.enemyComponents.Length; i++) {
										if (entity.BattleController.enemyComponents[i] != null) {
											MonsterStats otherMonster = entity.BattleController.enemyComponents[i].enemyComponent;
											if (otherMonster.IsDead || entity.BattleController.enemyComponents[i] == entity) continue;
											if (CharacterAttack.MonsterContainBadStatusEffect(otherMonster)) {
												if (lowHpMonster == null) {
													lowHpMonster = otherMonster;
												}
												else {
													float lowHpPercent = lowHpMonster.current_hp / lowHpMonster.hp;
													float otherHpPercent = otherMonster.current_hp / otherMonster.hp;
													if (otherHpPercent < lowHpPercent) {
														lowHpMonster = otherMonster;
													}
												}
											}
										}
									}
								}
								if (lowHpMonster != null) {
									CharacterAttack.RemoveAllBadStatusEffect(lowHpMonster, entity.tools);
									entity.tools.DisplayStatusEffectAnimation(lowHpMonster, usedSkill);
								}
								else {
									CharacterAttack.RemoveAllBadStatusEffect(entity.enemyComponent, entity.tools);
									entity.tools.DisplayStatusEffectAnimation(entity.enemyComponent, usedSkill, true);
								}
							}
							else {
								// group
								bool noAllyCleansed = true;
								if (entity.BattleController.enemyComponents.Length > 0) {
									for (int i = 0; i < entity.BattleController.enemyComponents.Length; i++) {
										if (entity.BattleController.enemyComponents[i] != null) {
											MonsterStats otherMonster = entity.BattleController.enemyComponents[i].enemyComponent;
											if (otherMonster.IsDead || entity.BattleController.enemyComponents[i] == entity) continue;
											noAllyCleansed = false;
											CharacterAttack.RemoveAllBadStatusEffect(otherMonster, entity.tools);
											entity.tools.DisplayStatusEffectAnimation(otherMonster, usedSkill);
										}
									}
								}
								if (noAllyCleansed) {
									// remove for self
									CharacterAttack.RemoveAllBadStatusEffect(entity.enemyComponent, entity.tools);
									entity.tools.DisplayStatusEffectAnimation(entity.enemyComponent, usedSkill, true);
								}

							}
							break;
						}
					}
                    // remove status effect 1 turn
                    if (!isChargeEffectAdded && (entity.enemyComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHARGE)) != 0) {
                        // remove status effect
                        Common.DestroyStatusEffect(entity.enemyComponent, 27);
                        entity.enemyComponent.status_effect.Remove(27);
                        if (entity.enemyComponent.status_effect_timer["27"].skill != null) {
                            entity.enemyComponent.RemoveStatusEffect(entity.enemyComponent.status_effect_timer["27"].skill.status_effect,
                                                                     entity.enemyComponent.status_effect_timer["27"].skill.attribute);
                        }
                    }
				}
            }
		}
    }

	private enum MonsterStates {
		Init = 0,
		Wait = 1,
		Hold = 2,
		Active = 3,
		Attack = 4,
		Attacked = 5,
		Die = 6,
		Idle = 7,
	}
}
