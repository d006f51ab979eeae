/// <summary>
/// Class for monster state attack
/// </summary>
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a monster's turn. Enter picks one of three paths: a confused attack, a forced auto-attack
/// under berserk or reverse, or the normal path with or without a skill. Every path ends by
/// scheduling SetDeactiveMonster on a delay, so the turn stays open while the animations play.
/// </summary>
[System.Serializable]
public class MonsterStateAttack : FSMState<Monster, Monster.States>
{
	public override Monster.States StateID
	{
		get
		{
			return Monster.States.Attack;
		}
	}

	public Monster.States nextState = Monster.States.Wait;

	/// <summary>
	/// Set in Enter and read by attackEnemy and by the delayed callbacks. The callbacks read this
	/// field rather than a copy, so they see whatever value it holds when they fire.
	/// </summary>
	Skill currentActiveSkill;

	public override void Enter ()
	{
		#region Monster Confuse
		// StatusEffectFlag is a bitmask with one bit per status effect id. A set chaos bit sends
		// the turn down the confused path.
		if ((entity.monsterComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHAOS)) != 0) {
			// A confused turn breaks the chain: the combo counter is reset here rather than
			// advanced by SetComboCounter.
			entity.BattleController.ResetComboCounter ();
			
			// Confused might attack ally
			if (CharacterAttack.AttackAllyByChaos (entity.monsterComponent, entity.BattleController.monsterComponents)) {
				
				// Reduce monster sp
				if (entity.BattleController.battleMode != Battle.Modes.Dojo) {
					// Outside Dojo battles the cost is 2% of sp, truncated toward zero: sp 250
					// costs 5, while sp 40 gives 0.8 and costs nothing.
					entity.DecreaseSP ((int)(0.02f * entity.monsterComponent.sp));
				}
			}

			// The confused and forced paths report -1, whereas the normal path reports the skill
			// id or 0.
			entity.BattleController.MonsterDidAttack (-1);
			// The return skips the rest of Enter, including the charge cleanup at the end, so a
			// charge survives a confused turn.
			entity.BattleController.waitSomeTimeThenCallback (delegate() {
				entity.BattleController.SetDeactiveMonster ();
			}, 1.5f);
			return;
		}
		#endregion
		
		#region Monster OHKO Status
		// The counter is advanced before any branch so that hits can be passed to attacks and
		// cures. The no-skill path later resets it and overrides hits with 0.
		int hits = entity.BattleController.SetComboCounter ();
		// Berserk or reverse takes control away from the player, and the monster attacks on its
		// own.
		if ((entity.monsterComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_BERSERK)) != 0
		    || (entity.monsterComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_REVERSE)) != 0) {
			entity.BattleController.DisplayCutInAnimation ();
			// Both timers start now. The attack resolves at 1.0 s after the cut-in and the turn
			// ends at 3.0 s, so the hit lands two seconds before deactivation.
			entity.BattleController.waitSomeTimeThenCallback (delegate() {
				if (CharacterAttack.AutoAttackEnemy (entity.monsterComponent, entity.BattleController.enemyComponents, hits)) {
					// Reduce monster sp
					if (entity.BattleController.battleMode != Battle.Modes.Dojo) {
						entity.DecreaseSP ((int)(0.02f * entity.monsterComponent.sp));
					}
				}

				entity.BattleController.MonsterDidAttack (-1);
			}, 1.0f);
			
			entity.BattleController.waitSomeTimeThenCallback (delegate() {
				entity.BattleController.SetDeactiveMonster ();
			}, 3.0f);
			
			return;
		}
		#endregion
		
		#region Monster Normal Skill
		// The delay before the turn ends depends on the branch: 3.0 s for a skill hit, 1.0 s for a
		// miss, 3.5 s for a non-damaging skill and 1.5 s without a skill.
		float waitTime = 1.5f;
		bool isChargeEffectAdded = false;
		// A null skill leads to the basic attack branch further down.
		currentActiveSkill = entity.BattleController.GetCurrentActiveSkill ();
		if (currentActiveSkill != null) {
			entity.BattleController.PlaySkillSound(currentActiveSkill.attribute);
			
			if (currentActiveSkill.type == Skill.SKILL_TYPE_PHYSICS || currentActiveSkill.type == Skill.SKILL_TYPE_MAGIC) {
				// attackEnemy already deducts the skill's SP on success, so this branch does no SP
				// handling of its own.
				if (attackEnemy (hits)) {
					waitTime = 3.0f;
				} else {
					entity.DisplayMissAnimation ();
					waitTime = 1.0f;
				}
			} // Not damaging skill
			else {
				// The effect resolves in a callback at 2.6 s, and the turn ends at 3.5 s after
				// that same moment.
				entity.BattleController.DisplayCutInAnimation ();
				waitTime = 3.5f;
				entity.BattleController.waitSomeTimeThenCallback (delegate() {
					// With no status effect the callback does nothing at all, and no SP is
					// deducted, because the deduction sits inside this block.
					if (currentActiveSkill.status_effect != null) {
						StatusEffect status_effect = currentActiveSkill.status_effect;

						// Stays true unless some target is actually affected. Several cases use it
						// to fall back to acting on the caster.
						bool isMiss = true;

						switch (status_effect.status_effect_id) {
						
						case CharacterAttack.STATUS_EFFECT_SACRIFICE: // Revive dead allies
							// The scan for dead allies runs only when CurrentMonsterNumber differs
							// from MonstersNumber.
							if (entity.BattleController.CurrentMonsterNumber() != entity.BattleController.MonstersNumber) {
								for (int i = 0; i < entity.BattleController.monsterComponents.Length; i++) {
									if (entity.BattleController.monsterComponents [i] != null) {
										Monster monster = entity.BattleController.monsterComponents [i];
										MonsterStats monsterMap = monster.monsterComponent;
										
										if (monsterMap.IsDead) {
											// Revive can fail. Only a successful revive clears
											// isMiss and restores the ally's turn through
											// monster.Revive.
											bool revived = CharacterAttack.Revive(monsterMap, currentActiveSkill);
											
											if(revived) {
												isMiss = false;
												
												// Turn get back
												monster.Revive();
												
												// A throwaway Skill carrying only the revive id,
												// built so the revive animation plays on the revived
												// ally. It is not applied as an effect.
												Skill reviveSkill = new Skill();
												reviveSkill.status_effect = new StatusEffect();
												reviveSkill.status_effect.status_effect_id = CharacterAttack.STATUS_EFFECT_REVIVE;
												entity.tools.DisplayStatusEffectAnimation(monsterMap, reviveSkill, true);
											}
										} 
									}
								}
							}
							
							// The caster shows the sacrifice animation in every case. WillDie is
							// called on it only if at least one ally came back.
							entity.tools.DisplayStatusEffectAnimation (entity.monsterComponent, currentActiveSkill, true);
							
							if (!isMiss) {
								entity.WillDie ();
							}
							
							break;
						
						case CharacterAttack.STATUS_EFFECT_BERSERK:
						case CharacterAttack.STATUS_EFFECT_CHARGE:
							// Current skill is Charges Next Damning Skill by 1.5, current effect will add to the next turn
							if(status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_CHARGE) {									
								if((entity.monsterComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHARGE)) != 0) {
									Common.DestroyStatusEffect(entity.monsterComponent, CharacterAttack.STATUS_EFFECT_CHARGE);
									if(entity.monsterComponent.status_effect.ContainsKey(CharacterAttack.STATUS_EFFECT_CHARGE)) {
										entity.monsterComponent.status_effect.Remove(CharacterAttack.STATUS_EFFECT_CHARGE);
									}

									// Timer entries are keyed by the id's string form, while
									// status_effect is keyed by the integer id.
									MonsterStats.EffectTimer statusEffectTimer = entity.monsterComponent.status_effect_timer[CharacterAttack.STATUS_EFFECT_CHARGE.ToString()];
									if(statusEffectTimer.skill != null) {
										entity.monsterComponent.RemoveStatusEffect(statusEffectTimer.skill.status_effect, statusEffectTimer.skill.attribute);
									}
								}
								
								isChargeEffectAdded = true;
							}
							
							// Berserk and charge are applied to the caster only.
							CharacterAttack.SetStatusEffect(entity.monsterComponent, currentActiveSkill, entity.tools, true, true);
							break;
							
						case CharacterAttack.STATUS_EFFECT_REVIVE: // Revive one ally
						// Case 24 shares the revive handling.
						case 24: // Revive allies status effect
							entity.BattleController.PlayReviveSound();
							if (entity.BattleController.CurrentMonsterNumber() != entity.BattleController.MonstersNumber) {
								// Range 1 revives one dead ally chosen at random. Any other range
								// tries every dead ally.
								if (currentActiveSkill.range == 1) {
									// Revive one dead ally by random
									Monster monster = CharacterAttack.ChoseRandomDeathMonster (entity.BattleController.monsterComponents);
									if (monster != null) {
										bool revived = CharacterAttack.Revive(monster.monsterComponent, currentActiveSkill);
										
										if(revived) {
											isMiss = false;
											
											// Turn get back
											monster.Revive();
											// The animation object is destroyed after 0.5 s, and
											// only then is the effect applied. The revived monster
											// is captured by the callback.
											GameObject anim = entity.tools.DisplayStatusEffectAnimation(monster.monsterComponent, currentActiveSkill.status_effect.status_effect_id, currentActiveSkill.attribute, true);
											entity.BattleController.waitSomeTimeThenCallback(delegate() {
												UnityEngine.Object.Destroy (anim);
												CharacterAttack.SetStatusEffect(monster.monsterComponent, currentActiveSkill, entity.tools, true, true);
											}, 0.5f);
										}
									}
								} else {
									for (int i = 0; i < entity.BattleController.monsterComponents.Length; i++) {
										if (entity.BattleController.monsterComponents [i] != null) {
											Monster monster = entity.BattleController.monsterComponents [i];
											MonsterStats monsterMap = monster.monsterComponent;
											
											if (monsterMap.IsDead) {
												bool revived = CharacterAttack.Revive(monsterMap, currentActiveSkill);
												
												if(revived) {
													isMiss = false;
													
													// Turn get back
													monster.Revive();
													
													CharacterAttack.SetStatusEffect(monsterMap, currentActiveSkill, entity.tools, true, true);
												}
											} 
										}
									}
								}
							}
							
							// When no one is revived, including when no ally is dead, the effect
							// animation plays on the caster and is removed after 1 s.
							if (isMiss) {
								GameObject anim = entity.tools.DisplayStatusEffectAnimation (entity.monsterComponent, currentActiveSkill, true);
								entity.BattleController.waitSomeTimeThenCallback(delegate() {
									UnityEngine.Object.Destroy (anim);
								}, 1.0f);
							}
							break;
						
						case CharacterAttack.STATUS_EFFECT_CURE: // Recover by status effect
							entity.BattleController.PlayRecoverSound();
							
							// Range 1 heals the living ally with the lowest current/max HP ratio
							// among those below full. For example, 30/100 = 0.30 beats 50/120 ≈
							// 0.42. The comparison is strict, so on a tie the earlier index wins.
							if (currentActiveSkill.range == 1) {
								// Recuit one
								MonsterStats needCure = null;
								Monster needCureMonster = null;
								for (int i = 0; i < entity.BattleController.monsterComponents.Length; i++) {
									if (entity.BattleController.monsterComponents [i] != null) {
										MonsterStats monsterMap = entity.BattleController.monsterComponents [i].monsterComponent;
										
										if (monsterMap.IsDead) {
											continue;
										}
										
										// Any injured ally clears isMiss here, even if Cure later
										// returns 0.
										if (monsterMap.current_hp < monsterMap.hp) {
											isMiss = false;
											
											if (needCure == null) {
												needCure = entity.BattleController.monsterComponents [i].monsterComponent;
												needCureMonster = entity.BattleController.monsterComponents [i];
											} else {
												// Multiplying by 1.0f forces float division;
												// otherwise an integer ratio would drop to 0 below
												// full HP.
												float currentHPIndex = 1.0f * needCure.current_hp / needCure.hp;
												float comparedHPIndex = 1.0f * monsterMap.current_hp / monsterMap.hp;
												
												if (comparedHPIndex < currentHPIndex) {
													needCure = monsterMap;
													needCureMonster = entity.BattleController.monsterComponents [i];
												}
											}
										}
									}
								}
								
								if (needCure != null) {
									// Effect get cure after charge
									entity.tools.DisplayStatusEffectAnimation (needCure, currentActiveSkill, true);
									// HP is redrawn and the heal text is shown only when Cure
									// returns a positive amount.
									int curedHP = CharacterAttack.Cure (entity.monsterComponent, needCure, currentActiveSkill, hits);
									if (curedHP > 0) {
										needCureMonster.DrawHP ();
										needCureMonster.DisplayCureTextAnimation (curedHP);
									}
								}
								
							} else {
								// All allies
								Monster needCureMonster = null;
								for (int i = 0; i < entity.BattleController.monsterComponents.Length; i++) {
									if (entity.BattleController.monsterComponents [i] != null) {
										MonsterStats monsterMap = entity.BattleController.monsterComponents [i].monsterComponent;
										
										// Assigned before the dead check, so it always matches
										// index i when used below.
										needCureMonster = entity.BattleController.monsterComponents [i];
										if (monsterMap.IsDead) {
											continue;
										}

										if (monsterMap.current_hp < monsterMap.hp) {
											int curedHP = CharacterAttack.Cure (entity.monsterComponent, monsterMap, currentActiveSkill, hits);
											if (curedHP > 0) {
												// In the all-allies branch, only a positive heal
												// counts as a hit.
												isMiss = false;
												
												// Effect get cure after charge
												entity.tools.DisplayStatusEffectAnimation (monsterMap, currentActiveSkill, true);
												
												needCureMonster.DrawHP ();
												needCureMonster.DisplayCureTextAnimation (curedHP);
											}
										}
									}
								}
							}
							
							// If no ally was healed, the caster cures itself.
							if (isMiss) {
								// Effect get cure after charge
								entity.tools.DisplayStatusEffectAnimation (entity.monsterComponent, currentActiveSkill, true);
								int curedHP = CharacterAttack.Cure (entity.monsterComponent, entity.monsterComponent, currentActiveSkill, hits);
								if (curedHP > 0) {
									entity.DrawHP ();
									entity.DisplayCureTextAnimation (curedHP);
								}
							}
							break;
							
						case CharacterAttack.STATUS_EFFECT_INVINSIBLE:
							CharacterAttack.SetStatusEffect(entity.monsterComponent, currentActiveSkill, entity.tools, true, true);
							break;
						
						case CharacterAttack.STATUS_EFFECT_EMPOWER1:
						case CharacterAttack.STATUS_EFFECT_EMPOWER2:
						case CharacterAttack.STATUS_EFFECT_EMPOWER3:
							// Range 1 empowers only the caster. Any other range plays the
							// status-up sound and empowers every ally whose current_hp is above 0.
							if (currentActiveSkill.range == 1) {
								CharacterAttack.SetStatusEffect(entity.monsterComponent, currentActiveSkill, entity.tools, true, true);
							} else {
								entity.BattleController.PlayStatusUp();
								for (int i = 0; i < entity.BattleController.monsterComponents.Length; i++) {
									if (entity.BattleController.monsterComponents [i] != null) {
										MonsterStats monsterMap = entity.BattleController.monsterComponents [i].monsterComponent;
										
										if (monsterMap.current_hp > 0) {
											CharacterAttack.SetStatusEffect(monsterMap, currentActiveSkill, entity.tools, true, true);	
										}
									}
								}
							}
							
							break;
						
						case CharacterAttack.STATUS_EFFECT_CANCEL: // Resill - remove all bad status effect
							if(currentActiveSkill.range == 1) {
								MonsterStats cleanseTarget = null;
								for (int i = 0; i < entity.BattleController.monsterComponents.Length; i++) {
									if (entity.BattleController.monsterComponents [i] != null) {
										MonsterStats monsterMap = entity.BattleController.monsterComponents [i].monsterComponent;
										
										// The caster and dead allies are skipped, so a cleanse
										// targets other allies first.
										if (monsterMap.IsDead || entity.BattleController.monsterComponents [i] == entity) {
											continue;
										}
										
										// Only allies holding a bad status effect are candidates.
										// Among several, the HP comparison below picks one.
										bool needCure = CharacterAttack.MonsterContainBadStatusEffect(monsterMap);
										
										if(needCure) {
											isMiss = false;
											
											if(cleanseTarget == null) {
												cleanseTarget = monsterMap;
											} else {
												float currentHPIndex = cleanseTarget.current_hp / cleanseTarget.hp;
												float comparedHPIndex = monsterMap.current_hp / monsterMap.hp;
												
												if (comparedHPIndex < currentHPIndex) {
													cleanseTarget = monsterMap;
												}
											}
										}
									}
								}
								
								// With no candidate, the caster cleanses itself instead.
								if(isMiss) {
									CharacterAttack.RemoveAllBadStatusEffect(entity.monsterComponent, entity.tools);
									entity.tools.DisplayStatusEffectAnimation (entity.monsterComponent, currentActiveSkill, true);
								} else {
									CharacterAttack.RemoveAllBadStatusEffect(cleanseTarget, entity.tools);
									entity.tools.DisplayStatusEffectAnimation (cleanseTarget, currentActiveSkill, true);
								}
							} else {
								// Every living ally other than the caster is cleansed whether or
								// not it has a bad effect. isMiss clears as soon as one such ally
								// exists.
								for (int i = 0; i < entity.BattleController.monsterComponents.Length; i++) {
									if (entity.BattleController.monsterComponents [i] != null) {
										MonsterStats monsterMap = entity.BattleController.monsterComponents [i].monsterComponent;
										
										if (monsterMap.IsDead || entity.BattleController.monsterComponents [i] == entity) {
											continue;
										}
										
										CharacterAttack.RemoveAllBadStatusEffect(monsterMap, entity.tools);
										entity.tools.DisplayStatusEffectAnimation (monsterMap, currentActiveSkill, true);
										
										isMiss = false;
									}
								}

								if(isMiss) {
									CharacterAttack.RemoveAllBadStatusEffect(entity.monsterComponent, entity.tools);
									entity.tools.DisplayStatusEffectAnimation (entity.monsterComponent, currentActiveSkill, true);
								}
							}
							
							break;
						}

						// Reduce monster sp
						if (entity.BattleController.battleMode != Battle.Modes.Dojo) {
							// Runs at 2.6 s after whichever case ran, including an id matching no
							// case. It charges the skill's full SP cost outside Dojo.
							entity.DecreaseSP (currentActiveSkill.sp);
						}
					}
				}, 2.6f);
			}
			
		} // Not have learn skill or meet school
		else {
			// The basic attack is not a combo hit: the counter is reset and hits is forced to 0.
			entity.BattleController.ResetComboCounter ();
			
			hits = 0;
			Enemy[] filteredEnemies = CharacterAttack.FilterEnemyTarget (entity.BattleController.enemyComponents);
			// With no valid target there is no animation and no SP cost, but the turn still waits
			// 1.5 s.
			if (filteredEnemies.Length > 0) {
				Enemy target = CharacterAttack.MonsterSelectEnemyToAttack(entity.monsterComponent, filteredEnemies, null);
				
				entity.tools.DisplaySkillAnimationOnEnemy (entity.BattleController.EffectsHolder, null, target.enemyComponent);
				
				// The larger of the physical and magical values is kept. The animation receives a
				// quarter of it, using integer division: 120 and 80 give 120, then 30.
				int damage = Mathf.Max(
					CharacterAttack.PhysicalDamageMissGesture (entity.monsterComponent, target.enemyComponent, hits),
					CharacterAttack.MagicalDamageMissGesture (entity.monsterComponent, target.enemyComponent, hits));
				
				entity.BattleController.waitSomeTimeThenCallback (delegate() {
					// A landed basic attack also removes confusion from the target.
					CharacterAttack.RemoveConfuseStatusEffect(target.enemyComponent, target.tools);
					target.DisplayAttackedAnimation (damage / 4);
				}, 1.0f);
				
				// Reduce monster sp
				if (entity.BattleController.battleMode != Battle.Modes.Dojo) {
					entity.DecreaseSP ((int)(0.02f * entity.monsterComponent.sp));
				}
			}

			waitTime = 1.5f;
		}
		
		// A charge is consumed by any turn that reaches this point, unless this turn just applied
		// it. The confused and forced paths return earlier and keep it.
		if(!isChargeEffectAdded && (entity.monsterComponent.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHARGE)) != 0) {
			Common.DestroyStatusEffect(entity.monsterComponent, CharacterAttack.STATUS_EFFECT_CHARGE);

			if(entity.monsterComponent.status_effect.ContainsKey(CharacterAttack.STATUS_EFFECT_CHARGE)) {
				entity.monsterComponent.status_effect.Remove(CharacterAttack.STATUS_EFFECT_CHARGE);
			}
			
			MonsterStats.EffectTimer statusEffectTimer = entity.monsterComponent.status_effect_timer[CharacterAttack.STATUS_EFFECT_CHARGE.ToString()];
			if(statusEffectTimer.skill != null) {
				entity.monsterComponent.RemoveStatusEffect(statusEffectTimer.skill.status_effect, statusEffectTimer.skill.attribute);	
			}
		}
		
		// Callback action after attack
		entity.BattleController.MonsterDidAttack (currentActiveSkill == null ? 0 : currentActiveSkill.skill_id);
		entity.BattleController.waitSomeTimeThenCallback (delegate() {
			entity.BattleController.SetDeactiveMonster ();
		}, waitTime);
		
		#endregion
	}

	/// <summary>
	/// Execute runs each tick of the state. If the monster dies while in this state, the turn is
	/// ended from here.
	/// </summary>
	public override void Execute ()
	{
		// If skeleton attack and was died after enemy counter.
		if(entity.monsterComponent.IsDead) {
			entity.BattleController.SetDeactiveMonster ();
		}
	}

	public override void Exit ()
	{
		// Clears deactiveRecognizeSkill whenever the attack state is left.
		entity.BattleController.deactiveRecognizeSkill = false;
	}

	/// <summary>
	/// Returns what AttackEnemyBySkill returns and deducts the skill's SP only on success outside
	/// Dojo. It expects currentActiveSkill to be non-null.
	/// </summary>
	public bool attackEnemy (int combo)
	{
		if (CharacterAttack.AttackEnemyBySkill (entity.monsterComponent,
			            currentActiveSkill,
			            entity.BattleController.enemyComponents,
			            combo,
			            entity.tools,
			            entity.BattleController.EffectsHolder)) {
			if (entity.BattleController.battleMode != Battle.Modes.Dojo) {
				entity.DecreaseSP (currentActiveSkill.sp);
			}
			return true;
		} else {
			return false;
		}
	}
}
