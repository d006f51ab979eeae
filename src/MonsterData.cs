/*
 * Character is a standalone stat block whose decreases clamp at zero. MonsterBase is an owned
 * monster's state: hp and sp are the maxima, current_hp and current_sp the live values, and most
 * methods keep the live values between zero and the maxima. Server data flows in through
 * UpdateStatus (values), SyncAutoRecover (recovery schedule) and SyncRecoverCost (costs).
 * UpdateAutoRecover then recomputes the live values from that schedule against the local clock,
 * and auto_recover_status records the outcome for callers.
 */
using System;
using System.Linq;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// キャラクターデータ
/// </summary>
public class Character
{
    /// <summary>
    /// キャラクター名
    /// </summary>
    public string name;

    /// <summary>
    /// キャラクター現在ＨＰ
    /// </summary>
    public int hp;

    /// <summary>
    /// キャラクター現在ＳＰ
    /// </summary>
    public int sp;

    /// <summary>
    /// キャラクター攻撃力
    /// </summary>
    public int attack;

    /// <summary>
    /// キャラクター魔法攻撃力
    /// </summary>
    public int magic_attack;

    /// <summary>
    /// キャラクター防御力
    /// </summary>
    public int defense;

    /// <summary>
    /// キャラクター魔法防御力
    /// </summary>
    public int magic_defense;

    /// <summary>
    /// キャラクター速力
    /// </summary>
    public float speed;

    /// <summary>
    /// 火属性耐性
    /// </summary>
    public int tolerance_fire;

    /// <summary>
    /// 水属性耐性
    /// </summary>
    public int tolerance_water;

    /// <summary>
    /// 風属性耐性
    /// </summary>
    public int tolerance_air;

    /// <summary>
    /// 土属性耐性
    /// </summary>
    public int tolerance_earth;

    /// <summary>
    /// 光属性耐性
    /// </summary>
    public int tolerance_light;

    /// <summary>
    /// 闇属性耐性
    /// </summary>
    public int tolerance_dark;

    /// <summary>
    /// エクストラ属性耐性
    /// </summary>
    public int tolerance_extra;

    /// <summary>
    /// キャラクター最大HP
    /// </summary>
    public int max_hp = 100;

    /// <summary>
    /// キャラクター最大SP
    /// </summary>
    public int max_sp = 100;

    /// <summary>
    /// キャラが使用するスキル
    /// </summary>
    public Skill[] skills = new Skill[5];

    /// <summary>
    /// 生き残ってるキャラかどうか
    /// </summary>
    public bool status = true;

    /// <summary>
    /// ＳＰの消費
    /// </summary>
    /// <param name="amount"></param>
    /// <returns>なし</returns>
    public void decreaseSP(int amount)
    {
        // Clamps only at zero, e.g. sp 10 minus 15 leaves 0; max_sp is not consulted.
        this.sp -= amount;
        if (sp < 0) sp = 0;
    }

    /// <summary>
    /// ＨＰ消費
    /// </summary>
    /// <param name="amount"></param>
    /// <returns>なし</returns>
    public void decreaseHP(int amount)
    {
        this.hp -= amount;
        if (hp < 0) hp = 0;
    }
}

/// <summary>
/// モンスター所持情報（回復処理付き、ダンジョン情報は除く）
/// </summary>
public class MonsterBase : Model
{
    public int monster_id;
    public string user_monster_id;
    /// <summary>
    /// hp and sp act as maxima and current_hp and current_sp as live values, as HPPercent and the
    /// clamps below show.
    /// </summary>
    public float hp;
    public float sp;
    public float current_hp;
    public float current_sp;
    public int crystal_required;

    public int seed_required;
    /// <summary>
    /// CanAutoRecover needs this above zero before any timed recovery runs.
    /// </summary>
    public int recover_time = 0;
    public long last_recover_time = 0;

    /// <summary>
    /// Set by UpdateAutoRecoverV2: 0 when reset or nothing has elapsed, 1 when partly recovered, 2
    /// when dead at the start of a tick with hp coming back, and 3 when fully restored.
    /// CanAutoRecover stops at 3.
    /// </summary>
    public int auto_recover_status = 0;
    public long required_time_to_revive;
    public int monster_recover_sp_num;
    public long start_time;
    public float sp_per_second;

    public long required_time_to_recover;
    public long end_time;
    public int start_sp;
    public int monster_recover_hp_num;
    public float second_per_hp;
    public int start_hp;
    public float hp_per_second;
    public float second_per_sp;

    /// <summary>
    /// Gates UpdateAutoRecover; UserModel.SyncMonster clears it while copying server values and
    /// then sets it to true.
    /// </summary>
    private bool isEnableRecover = true;

    public MonsterBase()
    {
    
    }

    public void UpdateStatus(MonsterBase monster)
    {
        hp = monster.hp;
        sp = monster.sp;
        current_hp = monster.current_hp;
        current_sp = monster.current_sp;

        // Negative maxima become 1, not 0, and negative live values become 0. Live values are then
        // capped at the maxima, e.g. hp 50 with current 80 ends at 50.
        if (hp < 0) hp = 1;
        if (sp < 0) sp = 1;
        if (current_hp < 0) current_hp = 0;
        if (current_sp < 0) current_sp = 0;

        if (hp < current_hp) current_hp = hp;
        if (sp < current_sp) current_sp = sp;
    }

    public float SPPercent
    {
        get
        {
            // Guards the division; e.g. current_sp 30 of sp 120 gives 0.25.
            if(this.sp == 0) return 0;
            return this.current_sp / this.sp;
        }
    }

    public float HPPercent
    {
        get
        {
            if (this.hp == 0) return 0;
            return (this.current_hp / this.hp);
        }
    }

    public bool IsDead
    {
        get
        {
        	// The int cast truncates, so a current_hp of 0.9 already counts as dead.
        	return (int)this.current_hp <= 0;
        }
    }
    
    public string Icon
    {
        get
        {
            string key = Utility.StringNumber(monster_id, 4);
             return DevelopmentSettings.sMonsterIconPath + key;
        }
    }

    public string LargeIcon 
    {
        get
        {
            string key = Utility.StringNumber(monster_id, 4);
            return DevelopmentSettings.sMonsterImagePath + key;
        }
    }

    public string ResourceId {
        get {
            return Utility.StringNumber(monster_id, 4);
        }
    }

    public bool IsFullHp
    {
        get
        {
            // Exact float comparison; the caps elsewhere assign hp itself, so a capped value
            // compares equal.
            return current_hp == hp;
        }
    }

    public bool IsFullSp
    {
        get
        {
            return current_sp == sp;
        }
    }

    public bool IsHeathy
    {
        get
        {
            return IsFullHp && IsFullSp;
        }
    }

    /// <summary>
    /// ＳＰの消費
    /// </summary>
    /// <param name="amount"></param>
    /// <returns>なし</returns>
    public void decreaseSP(int amount)
    {
        // Unlike Character, this lowers the live value and leaves the maximum untouched.
        this.current_sp -= amount;
        if (current_sp < 0) current_sp = 0;
    }

    /// <summary>
    /// ＨＰ消費
    /// </summary>
    /// <param name="amount"></param>
    /// <returns>なし</returns>
    public void decreaseHP(int amount)
    {
        this.current_hp -= amount;
        if (current_hp < 0) current_hp = 0;
    }

    /// <summary>
    /// 蘇生復帰処理
    /// </summary>
    public long RemainReviveTime
	{
		get
		{
			long remain;
			long now = (long)Utility.ConvertToUnixTimestamp(DateTime.Now);
			// Seconds left until start_time + required_time_to_revive, measured against the local
			// clock. E.g. start 1000, required 300 and now 1200 give 100; anything past that point
			// gives 0.
			remain = start_time + required_time_to_revive - now;
			if(remain < 0) remain = 0;
            return remain;
		}
	}

    public long RemainTimeRecover
    {
        get
        {
            long remain;
            // The longer of the HP and SP refill times, truncated to whole seconds. E.g. 60 HP
            // missing at 2 per second takes 30, and 5 SP missing at 0.5 per second takes 10, so
            // the result is 30.
            remain = (long)Mathf.Max((hp - current_hp) / hp_per_second, (sp - current_sp) / sp_per_second);
            if (remain < 0) remain = 0;
            return remain;
        }
    }

    public void Recover(float newHp, float newSp)
    {
        // Only positive values are applied, so a 0 or negative argument leaves that value as it
        // was; the caps then keep both at or below the maxima.
        if (newHp > 0)
        {
            current_hp = newHp;
        }

        if (newSp > 0)
        {
            current_sp = newSp;
        }

        if (current_hp > hp)
        {
            current_hp = hp;
        }

        if (current_sp > sp)
        {
            current_sp = sp;
        }
    }

    public void AutoRecoverHp(int addHp)
    {
        if (addHp > 0)
        {
            current_hp += addHp;
            if (current_hp > hp)
            {
                current_hp = hp;
            }
        }
    }

    public void AutoRecoverSp(int addSp)
    {
        if (addSp > 0)
        {
            current_sp += addSp;
            if (current_sp > sp)
            {
                current_sp = sp;
            }
        }
    }

    public void SyncAutoRecover(MonsterBase monster)
    {
        recover_time = monster.recover_time;
        // Resets the local tick state while copying the schedule; live and maximum values are left
        // to UpdateStatus.
        last_recover_time = 0;
        auto_recover_status = 0;
        required_time_to_revive = monster.required_time_to_revive;
        monster_recover_sp_num = monster.monster_recover_sp_num;
        // start_time is shifted by ServerApi.Instance.DiffTime here, and RemainReviveTime and
        // UpdateAutoRecoverV2 compare it with the local clock.
        start_time = monster.start_time + (long)ServerApi.Instance.DiffTime;
        sp_per_second = monster.sp_per_second;
        required_time_to_recover = monster.required_time_to_recover;
        end_time = monster.end_time;
        start_sp = monster.start_sp;
        monster_recover_hp_num = monster.monster_recover_hp_num;
        second_per_hp = monster.second_per_hp;
        start_hp = monster.start_hp;
        hp_per_second = monster.hp_per_second;
        second_per_sp = monster.second_per_sp;
    }

    public void SyncRecoverCost(MonsterBase recoverInfo)
    {
        // Only the two costs are copied; UserModel.ValidateRecover reads them.
        seed_required = recoverInfo.seed_required;
        crystal_required = recoverInfo.crystal_required;
    }

    public RecoverType RecoverStatus
    {
        get
        {
            RecoverType status = RecoverType.None;

            // Death wins over a deficit, so a dead monster is Revive even when sp is full;
            // RecoverModel.Recover sends this value as the request type.
            if (IsDead)
            {
                status = RecoverType.Revive;
            }
            else if (current_hp < hp || current_sp < sp)
            {
                status = RecoverType.Recover;
            }

            return status;
        }
    }

    public bool CanAutoRecover
    {
        get
        {
            // Needs a schedule, a status below 3, and some HP or SP missing.
            return recover_time > 0 && auto_recover_status < 3 && (current_hp < hp || current_sp < sp);
        }
    }

    public bool EnableAutoRecover
    {
        get
        {
            return isEnableRecover;
        }
        set
        {
            isEnableRecover = value;
        }
    }

    public void UpdateAutoRecover()
    {
        if (isEnableRecover)
        {
            UpdateAutoRecoverV2();
        }
    }

    private void UpdateAutoRecoverV2()
    {
        if (CanAutoRecover)
        {
            // Reset value
            auto_recover_status = 0;
            
            // Check elapsed time
            var now = (long)Utility.ConvertToUnixTimestamp(DateTime.Now);
            // Recovery starts only after the revive wait that follows start_time has passed;
            // before that, nothing changes and the status stays 0.
            var dif = now - (start_time + required_time_to_revive);
            if (dif > 0)
            {
                float recoveredHp = dif * hp_per_second;
                float recoveredSp = dif * sp_per_second;

                // IsDead is checked before current_hp is rewritten below, so it reflects the state
                // at the start of this tick.
                if (IsDead && recoveredHp > 0)
                {
                    auto_recover_status = 2;
                }

                // Values are rebuilt from the start snapshot rather than added to, so repeated
                // ticks never compound. E.g. start_hp 20 at 0.5 per second for 15 seconds gives
                // 27.5, which rounds up to 28.
                current_hp = Mathf.CeilToInt(start_hp + recoveredHp);
                current_sp = Mathf.CeilToInt(start_sp + recoveredSp);
                if (current_hp > this.hp) current_hp = this.hp;
                if (current_sp > this.sp) current_sp = this.sp;

                // Update status
                if (current_hp == this.hp && current_sp == this.sp)
                {
                    auto_recover_status = 3;
                }
                else if(auto_recover_status != 2)
                {
                    auto_recover_status = 1;
                }
            }            
        }
    }
}
