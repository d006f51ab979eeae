/*
 * Stores the enemy, the monster and the skill passed to its constructor; enemy_attack and
 * monster_attack each return the damage field, which starts at 10.
 */
using UnityEngine;

public class CaculateDamage
{
    const int par1 = 1000;
    const float par2 = 1.1f;

    public MonsterStats enemy;
    public MonsterStats monster;
    public Skill skill;

    int damage = 10;

    public CaculateDamage(MonsterStats _enemy, MonsterStats _monster, Skill _skill)
    {
        enemy = _enemy;
        monster = _monster;
        skill = _skill;
    }

    public int enemy_attack()
    {

        return damage;
    }

    public int monster_attack()
    {
        return damage;
    }
}
