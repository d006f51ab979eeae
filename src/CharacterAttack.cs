/*
 * Static battle helpers for damage, targeting and status effects. Each status effect is an integer
 * id from 1 to 27 and is held as the bit 1 << id in a MonsterStats StatusEffectFlag; groups of ids
 * are kept both as bit masks and as id arrays. Damage and cure formulas combine attack and defense
 * with the se_ multipliers, with 1.15 raised to the combo count, and with elemental tolerance from
 * GetTolerance. Targeting methods first drop null targets and those whose CanbeAttack is false,
 * then choose by priority or at random and call BeingAttack, sometimes after a 1.5-second delay.
 * SetStatusEffect and the removal methods keep three things in step: the flag bits, the
 * status_effect entries that hold effect objects, and the status_effect_timer entries keyed by the
 * id as a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterAttack
{
    private const int par1 = 1000;
    /// <summary>
    /// Damage is multiplied by 1.15 raised to the combo count; for example, combo 2 gives 1.15 *
    /// 1.15 = 1.3225 and combo 0 gives 1.
    /// </summary>
    private const float comboMultiplier = 1.15f;
    /// <summary>
    /// Every id is used as a shift count into a 32-bit int mask, so ids must stay below 31. Bit 0
    /// is never set by these constants.
    /// </summary>
    public const int STATUS_EFFECT_BURN = 1;
    public const int STATUS_EFFECT_SHOCK = 2;
    public const int STATUS_EFFECT_FOG = 3;
    public const int STATUS_EFFECT_BLIND = 4;
    public const int STATUS_EFFECT_POISION = 5;
    public const int STATUS_EFFECT_STUN = 6;
    public const int STATUS_EFFECT_SLEEP = 7;
    public const int STATUS_EFFECT_CHARM = 8;
    public const int STATUS_EFFECT_FREEZE = 9;
    public const int STATUS_EFFECT_PETRIFY = 10;
    public const int STATUS_EFFECT_SLOW = 11;
    public const int STATUS_EFFECT_PARALYZE = 12;
    public const int STATUS_EFFECT_DEATH = 13;
    public const int STATUS_EFFECT_CHAOS = 14;
    public const int STATUS_EFFECT_BERSERK = 15;
    public const int STATUS_EFFECT_CURE = 16;
    public const int STATUS_EFFECT_REVIVE = 17;
    public const int STATUS_EFFECT_INVINSIBLE = 18;
    public const int STATUS_EFFECT_EMPOWER1 = 19;
    public const int STATUS_EFFECT_EMPOWER2 = 20;
    public const int STATUS_EFFECT_EMPOWER3 = 21;
    public const int STATUS_EFFECT_EMPOWER4 = 22;
    public const int STATUS_EFFECT_SUCK = 23;
    public const int STATUS_EFFECT_REVERSE = 24;
    public const int STATUS_EFFECT_SACRIFICE = 25;
    public const int STATUS_EFFECT_CANCEL = 26;
    public const int STATUS_EFFECT_CHARGE = 27;

    public const int STATUS_EFFECT_COUNT = 27;

    /// <summary>
    /// Bit 21 is STATUS_EFFECT_EMPOWER3, so among these ids IsStatusEffectAttribute is true only
    /// for id 21. For that id, SetStatusEffect keys the effect by both id and skill attribute.
    /// </summary>
    private const int flagStatusEffectAttribute = (1 << 21);

    /// <summary>
    /// BURN, SHOCK and SUCK, the same ids as oneTimeIds; RemoveOneTimeStatusEffect clears only
    /// effects in this mask.
    /// </summary>
    private const int flagOneTime = (1 << STATUS_EFFECT_BURN) | (1 << STATUS_EFFECT_SHOCK) | (1 << STATUS_EFFECT_SUCK);

    /// <summary>
    /// Holds exactly the ids in badIds; MonsterContainBadStatusEffect tests this mask while
    /// RemoveAllBadStatusEffect walks the array, so both must change together.
    /// </summary>
    private const int flagBad = (1 << STATUS_EFFECT_FOG) | (1 << STATUS_EFFECT_BLIND) | (1 << STATUS_EFFECT_POISION) |
                              (1 << STATUS_EFFECT_STUN) |
                              (1 << STATUS_EFFECT_SLEEP) | (1 << STATUS_EFFECT_CHARM) | (1 << STATUS_EFFECT_FREEZE) |
                              (1 << STATUS_EFFECT_PETRIFY)
                              | (1 << STATUS_EFFECT_SLOW) | (1 << STATUS_EFFECT_PARALYZE) | (1 << STATUS_EFFECT_CHAOS);

    /// <summary>
    /// MonsterContainFreezeStatusEffect tests this mask: FREEZE, STUN, SLEEP, PETRIFY, CHARM and
    /// PARALYZE.
    /// </summary>
    private const int flagFreeze = (1 << STATUS_EFFECT_FREEZE) | (1 << STATUS_EFFECT_STUN) | (1 << STATUS_EFFECT_SLEEP) |
                                 (1 << STATUS_EFFECT_PETRIFY) | (1 << STATUS_EFFECT_CHARM) | (1 << STATUS_EFFECT_PARALYZE);

    /// <summary>
    /// IsMonsterBerserk is true when either BERSERK or REVERSE is set.
    /// </summary>
    private const int flagBerserk = (1 << STATUS_EFFECT_BERSERK) | (1 << STATUS_EFFECT_REVERSE);


    private static int[] oneTimeIds = new int[]
                                          {
                                              STATUS_EFFECT_BURN, STATUS_EFFECT_SHOCK, STATUS_EFFECT_SUCK
                                          };

    /// <summary>
    /// The same four ids that MonsterSelectEnemyToAttack and both priority methods treat as
    /// disabled targets; RemoveConfuseStatusEffect clears them.
    /// </summary>
    private static int[] confuseIds = new int[]
                                          {
                                              STATUS_EFFECT_STUN, STATUS_EFFECT_SLEEP, STATUS_EFFECT_CHARM,
                                              STATUS_EFFECT_CHAOS
                                          };


    private static int[] badIds = new int[]
                                      {
                                          STATUS_EFFECT_FOG, STATUS_EFFECT_BLIND, STATUS_EFFECT_POISION,
                                          STATUS_EFFECT_STUN, STATUS_EFFECT_SLEEP, STATUS_EFFECT_CHARM,
                                          STATUS_EFFECT_FREEZE, STATUS_EFFECT_PETRIFY, STATUS_EFFECT_SLOW,
                                          STATUS_EFFECT_PARALYZE, STATUS_EFFECT_CHAOS
                                      };

    public static bool IsStatusEffectAttribute(int status_id)
    {
        return (flagStatusEffectAttribute & (1 << status_id)) != 0;
    }

    /// <summary>
    /// Skill damage is (A + skill_attack * (1 + A/1000) * se_skill * 1.15^combo - D) * (2 - T/100),
    /// where A is attack times se_attack, D is defense times se_defense, and T is tolerance times
    /// se_tolerance. Example: A 100, skill_attack 50, se_skill 1, combo 0 and D 40 give 100 + 55 -
    /// 40 = 115. With T 100 the result stays 115; with T 50 it is 115 * 1.5 = 172.
    /// </summary>
    public static int CalculateStatusEffectDamage(MonsterStats actor, MonsterStats target, Skill skill, int combo)
    {
        int result = 0;

        float attack = 0;
        float def = 0;
        float elemental_reduction = GetTolerance(target, skill.attribute);
        // Physical skills use attack and defense; every other skill type uses magic_attack and
        // magic_defense.
        if (skill.type == Skill.SKILL_TYPE_PHYSICS)
        {
            attack = actor.attack;
            def = target.defense;
        }
        else
        {
            attack = actor.magic_attack;
            def = target.magic_defense;
        }
        double damage = ((attack * actor.se_attack) +
                         (skill.skill_attack *
                          (1 + ((attack * actor.se_attack) / 1000)) * actor.se_skill *
                          Math.Pow(comboMultiplier, combo))
                         - (def * target.se_defense));
        // skill.attribute must be at least 1 and within se_tolerance, because it is indexed as
        // attribute - 1. A T of 200 or more makes the factor zero or negative, and the clamp below
        // then returns 0.
        damage *= 2 - ((elemental_reduction * target.se_tolerance[skill.attribute - 1]) / 100);

        result = (int)damage;
        if (result < 0)
            result = 0;
        return result;
    }

    /// <summary>
    /// Low resistance means T is at most 50, which makes the damage factor in
    /// CalculateStatusEffectDamage at least 1.5; for example, tolerance 50 with se_tolerance 1
    /// qualifies.
    /// </summary>
    public static bool IsLowResistance(MonsterStats target, Skill skill)
    {
        if (skill == null)
            return false;
        float elemental_reduction = GetTolerance(target, skill.attribute);
        if ((elemental_reduction * target.se_tolerance[skill.attribute - 1]) <= 50)
            return true;
        return false;
    }

    /// <summary>
    /// High resistance means T is at least 150, which makes the damage factor at most 0.5.
    /// </summary>
    public static bool IsHighResistance(MonsterStats target, Skill skill)
    {
        if (skill == null)
            return false;
        float elemental_reduction = GetTolerance(target, skill.attribute);
        if ((elemental_reduction * target.se_tolerance[skill.attribute - 1]) >= 150)
            return true;
        return false;
    }

    /// <summary>
    /// True only when strictly more than half of the targets have low resistance: 3 of 5 returns
    /// true, 2 of 4 returns false, and an empty array returns false. Each element must be non-null.
    /// </summary>
    public static bool IsShowCutInAnimation(Enemy[] targets, Skill skill)
    {
        if (skill == null)
            return false;
        int total = targets.Length;
        int lowDamage = 0;
        for (int i = 0; i < total; i++)
        {
            if (IsLowResistance(targets[i].enemyComponent, skill))
                lowDamage++;
        }
        if (lowDamage > total - lowDamage)
            return true;
        return false;
    }

    /// <summary>
    /// Computes both the physical and the magical difference, each scaled by se_attack, se_defense
    /// and the combo factor, and keeps the larger. Example: attack 100 against defense 80 gives 20,
    /// and magic 60 against magic defense 10 gives 50, so the result is 50. A negative result
    /// becomes 0.
    /// </summary>
    public static int CalculatePhysicalDamage(MonsterStats actor, MonsterStats target, int combo)
    {
        int result = 0;
        float atk = actor.attack * actor.se_attack * (float)Math.Pow(comboMultiplier, combo) - target.defense * target.se_defense;
        float mAtk = actor.magic_attack * actor.se_attack * (float)Math.Pow(comboMultiplier, combo) - target.magic_defense * target.se_defense;
        result = (int)Mathf.Max(atk, mAtk);
        if (result < 0)
            result = 0;
        return result;
    }

    /// <summary>
    /// hits is passed straight through as the combo count.
    /// </summary>
    public static int PhysicalDamageMissGesture(MonsterStats actor, MonsterStats target, int hits)
    {
        return CalculatePhysicalDamage(actor, target, hits);
    }

    /// <summary>
    /// Unlike CalculatePhysicalDamage, this uses se_magic_attack and se_magic_defense and never
    /// looks at physical stats.
    /// </summary>
    public static int MagicalDamageMissGesture(MonsterStats actor, MonsterStats target, int combo)
    {
        int result = 0;
        double damage = actor.magic_attack * actor.se_magic_attack * Math.Pow(comboMultiplier, combo) - target.magic_defense * target.se_magic_defense;
        result = (int)damage;
        if (result < 0)
            result = 0;
        return result;
    }

    /// <summary>
    /// Attributes 1 to 6 read the matching tolerance field; 7 and any other value give 100, which
    /// is neutral in the damage and cure formulas.
    /// </summary>
    public static int GetTolerance(MonsterStats character, int skill_attribute)
    {
        int tolerance = 0;
        switch (skill_attribute)
        {
            case 1:
                tolerance = character.tolerance_fire;
                break;
            case 2:
                tolerance = character.tolerance_water;
                break;
            case 3:
                tolerance = character.tolerance_earth;
                break;
            case 4:
                tolerance = character.tolerance_air;
                break;
            case 5:
                tolerance = character.tolerance_light;
                break;
            case 6:
                tolerance = character.tolerance_dark;
                break;
            case 7:
                tolerance = 100;
                break;
            default:
                tolerance = 100;
                break;
        }
        return tolerance;
    }

    /// <summary>
    /// Returns false only when filtering leaves no target. The cut-in is shown on the
    /// BattleController of the first remaining target. A range-1 skill hits one target chosen by
    /// MonsterSelectEnemyToAttack; any other range plays one untargeted animation and hits every
    /// filtered target.
    /// </summary>
    public static bool AttackEnemyBySkill(MonsterStats monster, Skill skillComponent, Enemy[] availableTargetObject, int combo, Common tools, GameObject effectHolder)
    {
        Enemy[] _AvailableTargetObject = FilterEnemyTarget(availableTargetObject);
        if (_AvailableTargetObject.Length > 0)
        {
            Enemy target = _AvailableTargetObject[0];
            target.BattleController.DisplayCutInAnimation();
            if (skillComponent.range == 1)
            {
                target = MonsterSelectEnemyToAttack(monster, _AvailableTargetObject, skillComponent, combo);

                if (target != null)
                {
                    tools.DisplaySkillAnimationOnEnemy(effectHolder, skillComponent, target.enemyComponent);
                    // The hit lands 1.5 seconds later, using the target chosen now. The
                    // single-target path passes false as BeingAttack's third argument; the area
                    // path passes true.
                    SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() => target.BeingAttack(monster, skillComponent, false), 1.5f);

                }
            }
            else
            {
                tools.DisplaySkillAnimationOnEnemy(effectHolder, skillComponent, null);
                // The lambda captures the filtered array, so the targets hit are the ones that
                // passed the filter when the skill started.
                SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
                    {
                        if (_AvailableTargetObject.Length > 0)
                        {
                            for (int i = 0; i < _AvailableTargetObject.Length; i++)
                            {
                                _AvailableTargetObject[i].BeingAttack(monster, skillComponent, true);
                            }
                        }
                    }, 1.5f); 
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true at the first entry that is non-null, not dead and not INVINSIBLE. An empty
    /// array, or one where no entry passes, returns false.
    /// </summary>
    public static bool HaveOpponentsToAttack(MonsterStats[] availableTargets)
    {
        List<MonsterStats> availableTarget = new List<MonsterStats>();
        foreach (MonsterStats target in availableTargets)
        {
            if (target == null) continue;
            if (target.IsDead || (target.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_INVINSIBLE)) != 0)
                continue;
            return true;
        }
        return false;
    }

    /// <summary>
    /// First draws a random fallback target, then drops targets that are sleeping, stunned, charmed
    /// or in chaos, and picks the highest GetAttackPriority among those left. If every target was
    /// dropped, the random fallback is returned, and it may be one of the disabled targets. Returns
    /// null only for an empty array.
    /// </summary>
    public static Enemy MonsterSelectEnemyToAttack(MonsterStats monster, Enemy[] _AvailableTargetObject, Skill skillComponent, int combo = 0)
    {       
        int enemyNumber = _AvailableTargetObject.Length;
        if (enemyNumber == 0)
            return null;
        List<Enemy> availableTarget = new List<Enemy>();
        foreach (Enemy e in _AvailableTargetObject)
        {
            availableTarget.Add(e);
        }
        // UnityEngine.Random.Range with int arguments excludes its maximum, so the index falls
        // between 0 and Count - 1.
        Enemy realTarget = availableTarget[UnityEngine.Random.Range(0, availableTarget.Count)];
        // Walking backward lets RemoveAt shift only the entries already visited.
        for (int i=enemyNumber -1; i>=0; i--)
        {
            MonsterStats target = availableTarget[i].enemyComponent;
            if ((target.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_SLEEP)) != 0
                || (target.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_STUN)) != 0
                || (target.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHARM)) != 0
                || (target.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHAOS)) != 0)
            {
                availableTarget.RemoveAt(i);
            }
        }
        if (availableTarget.Count > 0)
        {
            realTarget = availableTarget[0];
            for (int j = 1; j < availableTarget.Count; j++)
            {
                // The comparison is strict, so on a tie the earlier target in the list is kept.
                if (GetAttackPriority(monster, realTarget.enemyComponent, skillComponent, combo) < GetAttackPriority(monster, availableTarget[j].enemyComponent, skillComponent, combo))
                    realTarget = availableTarget[j];
            }
        }
        return realTarget;
    }


    /// <summary>
    /// Uses the berserk priority, which is based on physical damage only, and calls BeingAttack
    /// with no skill on the single best target.
    /// </summary>
    public static bool AutoAttackEnemy(MonsterStats monster, Enemy[] availableTargetObject, int combo)
    {
        Enemy[] _AvailableTargetObject = FilterEnemyTarget(availableTargetObject);
        if (_AvailableTargetObject.Length > 0)
        {
            Enemy target = _AvailableTargetObject[0];
            for (int i = 1; i < _AvailableTargetObject.Length; i++)
            {
                if (GetBersekAttackPriority(monster, target.enemyComponent, combo) < GetBersekAttackPriority(monster, _AvailableTargetObject[i].enemyComponent, combo))
                    target = _AvailableTargetObject[i];
            }
            target.BeingAttack(monster, null, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hits every filtered ally except the actor itself. It still returns true when the actor is
    /// the only target left.
    /// </summary>
    public static bool AttackAllyByChaos(MonsterStats monster, Monster[] availableTargetObject)
    {
        Monster[] _AvailableTargetObject = FilterMonsterTarget(availableTargetObject);
        if (_AvailableTargetObject.Length > 0)
        {
            for (int i = 0; i < _AvailableTargetObject.Length; i++)
            {
                if (_AvailableTargetObject[i].monsterComponent == monster)
                    continue;
                _AvailableTargetObject[i].BeingAttack(monster, null);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hits every other filtered enemy; if none exists, the actor attacks itself through its own
    /// entry. This method returns true in every case.
    /// </summary>
    public static bool EnemyAttackAllyByChaos(MonsterStats enemy, Enemy[] availableTargetObject)
    {
        Enemy[] _AvailableTargetObject = FilterEnemyTarget(availableTargetObject);
        bool findAnotherAlly = false;
        Enemy me = null;
        if (_AvailableTargetObject.Length > 0)
        {
            for (int i = 0; i < _AvailableTargetObject.Length; i++)
            {
                if (_AvailableTargetObject[i].enemyComponent == enemy)
                {
                    me = _AvailableTargetObject[i];
                    continue;
                }
                findAnotherAlly = true;
                _AvailableTargetObject[i].BeingAttack(enemy, null, true);
            }
            if (!findAnotherAlly)
                me.BeingAttack(enemy, null, true);
        }
        return true;
    }

    /// <summary>
    /// Returns a new array in the original order, without nulls and without targets whose
    /// CanbeAttack is false; an empty input gives an empty array.
    /// </summary>
    public static Enemy[] FilterEnemyTarget(Enemy[] availableTargetObject)
    {
        Enemy[] filteredTargets = new Enemy[availableTargetObject.Length];
        for (int i = 0; i < availableTargetObject.Length; i++)
        {
            if (availableTargetObject[i] == null || !availableTargetObject[i].CanbeAttack())
            {
                filteredTargets[i] = null;
            }
            else
            {
                filteredTargets[i] = availableTargetObject[i];
            }
        }
        return filteredTargets.Where(val => val != null).ToArray();
    }

    public static Monster[] FilterMonsterTarget(Monster[] availableTargetObject)
    {
        Monster[] filteredTargets = new Monster[availableTargetObject.Length];
        for (int i = 0; i < availableTargetObject.Length; i++)
        {
            if (availableTargetObject[i] == null || !availableTargetObject[i].CanbeAttack())
            {
                filteredTargets[i] = null;
            }
            else
            {
                filteredTargets[i] = availableTargetObject[i];
            }
        }
        return filteredTargets.Where(val => val != null).ToArray();
    }

    /// <summary>
    /// Orders the targets by random keys and takes the first, so each filtered monster is equally
    /// likely to be hit.
    /// </summary>
    public static bool EnemyAttackMonsterBySpecialEffect(MonsterStats monster, Monster[] availableTargetObject)
    {
        Monster[] _AvailableTargetObject = FilterMonsterTarget(availableTargetObject);
        if (_AvailableTargetObject.Length > 0)
        {
            System.Random rnd = new System.Random();
            _AvailableTargetObject.OrderBy(x => rnd.Next()).Take(1).Single()
                .BeingAttack(monster, null);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Disabled or invincible targets score 0. Otherwise the score is strength divided by the HP
    /// left after the hit. Example: strength 30, HP 100 and damage 40 give 30 / 60 = 0.5. A hit
    /// that would kill scores 999999 + strength, so killable targets outrank the others. A null
    /// skill uses physical damage.
    /// </summary>
    public static float GetAttackPriority(MonsterStats monster, MonsterStats enemy, Skill skill, int combo)
    {
        if ((enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_SLEEP)) != 0
               || (enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_STUN)) != 0
               || (enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHARM)) != 0
               || (enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHAOS)) != 0 || (enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_INVINSIBLE)) != 0)
            return 0;
        float damage = enemy.current_hp - (skill == null ? CalculatePhysicalDamage(monster, enemy, combo) : CalculateStatusEffectDamage(monster, enemy, skill, combo));
        if (damage <= 0)
            return 999999 + enemy.strength;
        return (float)enemy.strength/damage;
    }

    /// <summary>
    /// Same scheme as GetAttackPriority, but it uses physical damage only and does not give
    /// INVINSIBLE targets a score of 0.
    /// </summary>
    public static float GetBersekAttackPriority(MonsterStats monster, MonsterStats enemy, int combo)
    {
        if ((enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_SLEEP)) != 0
               || (enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_STUN)) != 0
               || (enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHARM)) != 0
               || (enemy.StatusEffectFlag & (1 << CharacterAttack.STATUS_EFFECT_CHAOS)) != 0)
            return 0;
        float damage = enemy.current_hp - CalculatePhysicalDamage(monster, enemy, combo);
        if (damage <= 0)
            return 999999 + enemy.strength;
        return (float)enemy.strength / damage;
    }

    /// <summary>
    /// Unlike FilterMonsterTarget, this also requires a non-null monsterComponent before it asks
    /// CanbeAttack.
    /// </summary>
    public static bool IsHasMonsterForAttack(Monster[] availableTargetObject)
    {
        for (int i = 0; i < availableTargetObject.Length; i++)
        {
            if (availableTargetObject[i] != null && availableTargetObject[i].monsterComponent != null &&
                availableTargetObject[i].CanbeAttack())
                return true;
        }
        return false;
    }

    /// <summary>
    /// probability is a percentage: 30 succeeds when NextDouble is at most 0.3, and 100 or more
    /// always succeeds.
    /// </summary>
    public static bool IsCanActiveStatusEffect(double probability)
    {
        var rnd = new System.Random();
        if (rnd.NextDouble() <= (probability / 100))
            return true;
        return false;
    }

    public static void GiveStatusEffect()
    {

    }

    /// <summary>
    /// Returns a value from 0 to max - 1; with max 0, Next returns 0.
    /// </summary>
    public int ChoseRandom(int max)
    {
        var rnd = new System.Random();
        return rnd.Next(0, max);
    }

    /// <summary>
    /// Chooses uniformly among non-null monsters whose component IsDead, or returns null if there
    /// are none. Each non-null entry must have a monsterComponent.
    /// </summary>
    public static Monster ChoseRandomDeathMonster(Monster[] monsters)
    {
        List<Monster> availableTarget = new List<Monster>();
        for (int i = 0; i < monsters.Length; i++)
        {
            if (monsters[i] != null && monsters[i].monsterComponent.IsDead)
                availableTarget.Add(monsters[i]);
        }
        if (availableTarget.Count > 0)
        {
            var rnd = new System.Random();
            return availableTarget.OrderBy(x => rnd.Next()).Take(1).Single();
        }
        return null;
    }

    /// <summary>
    /// Like ChoseRandomDeathMonster, this picks only among enemies whose enemyComponent IsDead.
    /// </summary>
    public static Enemy ChoseRandomEnemy(Enemy[] enemies)
    {
        List<Enemy> availableTarget = new List<Enemy>();
        for (int i = 0; i < enemies.Length; i++)
        {
            if (enemies[i] != null && enemies[i].enemyComponent.IsDead)
                availableTarget.Add(enemies[i]);
        }
        if (availableTarget.Count > 0)
        {
            var rnd = new System.Random();
            return availableTarget.OrderBy(x => rnd.Next()).Take(1).Single();
        }
        return null;
        
    }

    /// <summary>
    /// Weighted pick. Example: probabilities 10, 30 and 60 total 100; a roll of 35 becomes 25 after
    /// the first skill and -5 after the second, so the second skill is chosen. If the weights total
    /// 0, the roll is 1, no skill brings it to 0 or below, and skills[0] is returned.
    /// </summary>
    public static Skill ChoseRandomSkill(Skill[] skills)
    {
        int totalProbability = 0;
        for (int i = 0; i < skills.Length; i++)
        {
            totalProbability += skills[i].probability;
        }
        var rnd = new System.Random();
        int randomValue = rnd.Next(1, totalProbability + 1);
        for (int i = 0; i < skills.Length; i++)
        {
            randomValue -= skills[i].probability;
            if (randomValue <= 0)
                return skills[i];
        }
        return skills[0];
    }

    /// <summary>
    /// With a chance of skill.se_probability percent, restores current_hp to the full hp value.
    /// </summary>
    public static bool Revive(MonsterStats receiver, Skill skill)
    {
        int tolerance = GetTolerance(receiver, skill.attribute);
        double probability = skill.se_probability;
        if (IsCanActiveStatusEffect(probability))
        {
            receiver.current_hp = receiver.hp;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Heal is skill_attack * (1 + magic_attack * se_attack / 1000) * se_skill * 1.15^combo *
    /// (T/100), then tripled. Unlike damage, a higher T heals more. Example: skill_attack 20,
    /// magic_attack 100 and T 100 give 22, tripled to 66. The return value is the computed heal,
    /// even when current_hp is clamped at hp.
    /// </summary>
    public static int Cure(MonsterStats actor, MonsterStats receiver, Skill skill, int combo = 0)
    {
        int tolerance = GetTolerance(receiver, skill.attribute);
        float cureValue = (float)(skill.skill_attack * (1 + ((actor.magic_attack * actor.se_attack) / 1000)) *
                                actor.se_skill * Math.Pow(comboMultiplier, combo) *
                                (tolerance * receiver.se_tolerance[skill.attribute-1] / 100f));
        if (cureValue <= 0)
            return 0;
        cureValue *= 3;
        receiver.current_hp += cureValue;
        if (receiver.current_hp > receiver.hp)
            receiver.current_hp = receiver.hp;
        return (int)cureValue;
    }

    /// <summary>
    /// If the effect's bit is already set and the effect either is not attribute-tracked or already
    /// carries this attribute's bit, the old effect is removed first so the new one replaces it.
    /// The method always returns true.
    /// </summary>
    public static bool SetStatusEffect(MonsterStats receiver, Skill skill, Common tools, bool isAvatar = false, bool isDisplayAnimation = true)
    {
        bool mod = false;
        if ((receiver.StatusEffectFlag & (1 << skill.status_effect.status_effect_id)) != 0)
        {
            if (!IsStatusEffectAttribute(skill.status_effect.status_effect_id)
                || (receiver.StatusEffectAttributeFlag[skill.status_effect.status_effect_id] & (1 << skill.attribute)) != 0)
            {
                receiver.RemoveStatusEffect(skill.status_effect, skill.attribute);
                mod = true;
            }
        }
        int status_id =skill.status_effect.status_effect_id;
        if (IsStatusEffectAttribute(status_id))
            status_id = status_id*STATUS_EFFECT_PETRIFY + skill.attribute;

        GameObject gameMateObjectEfect = null;

        if (isDisplayAnimation)
        {
            // The old entry is removed before Add so that Add does not meet the existing key. When
            // animations are off, status_effect is not touched.
            if (mod)
            {
                Common.DestroyStatusEffect(receiver, status_id);
                receiver.status_effect.Remove(status_id);
            }
            gameMateObjectEfect = tools.DisplayStatusEffectAnimation(receiver, skill, isAvatar);
            receiver.status_effect.Add(status_id, gameMateObjectEfect);
        }

        receiver.AddStatusEffect(skill.status_effect, skill.attribute);
        

        // A timer is registered for any effect with a non-zero duration, and always for BERSERK,
        // REVERSE and CHARGE; the removal methods find it by the key's string form.
        if (skill.status_effect.se_duration != 0 || skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_BERSERK 
            || skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_REVERSE
            || skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_CHARGE)
        {
            MonsterStats.EffectTimer timer = new MonsterStats.EffectTimer();
            timer.status_id = status_id.ToString();
            timer.skill = skill;
            receiver.AddEffectTimer(timer);
        }
        else if (skill.status_effect.status_effect_id == CharacterAttack.STATUS_EFFECT_DEATH)
        {
            // DEATH gets no timer; instead its effect object is destroyed after 1 second.
            SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() => Common.DestroyStatusEffect(receiver, status_id), 1);
        }
        return true;
    }

    /// <summary>
    /// Checks the parent for a Monster component first and uses an Enemy component only when there
    /// is no Monster, then calls SetActivePoison(false, 3f) on it.
    /// </summary>
    public static void RemovePoisonRate(MonsterStats monster)
    {
        Monster monsterObj = monster.parent.GetComponent<Monster>();
        if (monsterObj != null)
        {
            monsterObj.SetActivePoison(false, 3f);            
        } else
        {
            Enemy enemyObj = monster.parent.GetComponent<Enemy>();
            if (enemyObj != null)
            {
                enemyObj.SetActivePoison(false, 3f);
            }
        }
    }

    /// <summary>
    /// Acts only when the effect's bit is set and the effect is BURN, SHOCK or SUCK. The
    /// status_effect entry is removed by the bare id, not by the combined attribute key.
    /// </summary>
    public static void RemoveOneTimeStatusEffect(MonsterStats receiver, Skill skill, Common tools)
    {
        if ((receiver.StatusEffectFlag & (1 << skill.status_effect.status_effect_id)) != 0 && (flagOneTime & (1 << skill.status_effect.status_effect_id)) != 0)
        {
            receiver.status_effect.Remove(skill.status_effect.status_effect_id);
            receiver.RemoveStatusEffect(skill.status_effect, skill.attribute);
        }
    }

    /// <summary>
    /// Clears the bit directly rather than through RemoveStatusEffect, then destroys the effect
    /// object and drops both its entry and its timer.
    /// </summary>
    public static void RemoveConfuseStatusEffect(MonsterStats monster, Common tools)
    {
        for (int i = 0; i < confuseIds.Length; i++)
        {
            if ((monster.StatusEffectFlag & (1 << confuseIds[i])) != 0)
            {
                monster.StatusEffectFlag &= ~(1 << confuseIds[i]);
                Common.DestroyStatusEffect(monster, confuseIds[i]);
                monster.status_effect.Remove(confuseIds[i]);
                monster.status_effect_timer.Remove(confuseIds[i].ToString());
            }
        }
    }

    /// <summary>
    /// Each effect object is destroyed before the dictionaries are cleared, and the poison bit is
    /// read before ResetStatusEffect is called.
    /// </summary>
    public static void RemoveAllStatusEffect(MonsterStats monster)
    {
        foreach (int key in monster.status_effect.Keys)
        {
            Common.DestroyStatusEffect(monster, key);
        }

        if ((monster.StatusEffectFlag & (1 << STATUS_EFFECT_POISION)) != 0)
            RemovePoisonRate(monster);

        monster.status_effect_timer.Clear();
        monster.status_effect.Clear();
        monster.ResetStatusEffect();
    }

    /// <summary>
    /// Undoes poison and resets speed_eff to 1 for slow, then clears each bad effect that is set.
    /// Returns whether any bad effect was found.
    /// </summary>
    public static bool RemoveAllBadStatusEffect(MonsterStats monster, Common tools)
    {
        bool haveBadEffect = false;
        if ((monster.StatusEffectFlag & (1 << STATUS_EFFECT_POISION)) != 0)
            RemovePoisonRate(monster);
        if ((monster.StatusEffectFlag & (1 << STATUS_EFFECT_SLOW)) != 0)
            monster.speed_eff = 1;
        for (int i = 0; i < badIds.Length; i++)
        {
            if ((monster.StatusEffectFlag & (1 << badIds[i])) != 0)
            {
                haveBadEffect = true;
                Common.DestroyStatusEffect(monster, badIds[i]);
                monster.status_effect.Remove(badIds[i]);
                // A set bad flag may have no timer under its id when it was applied with zero duration.
                Skill skill = monster.status_effect_timer.ContainsKey(badIds[i].ToString()) ? monster.status_effect_timer[badIds[i].ToString()].skill : null;
                if (skill != null)
                {
                    // When a timer exists, its skill lets RemoveStatusEffect undo the effect with
                    // its own attribute.
                    monster.RemoveStatusEffect(skill.status_effect, skill.attribute);
                }
                else
                {
                    monster.StatusEffectFlag &= ~(1 << badIds[i]);
                }
                monster.status_effect_timer.Remove(badIds[i].ToString());
            }
        }
        return haveBadEffect;
    }

    public static bool MonsterContainBadStatusEffect(MonsterStats monster)
    {
        return (monster.StatusEffectFlag & flagBad) != 0;
    }

    public static bool MonsterContainFreezeStatusEffect(MonsterStats monster)
    {
        return (monster.StatusEffectFlag & flagFreeze) != 0;
    }

    public static bool IsMonsterBerserk(MonsterStats monster)
    {
        return (monster.StatusEffectFlag & flagBerserk) != 0;
    }
}
