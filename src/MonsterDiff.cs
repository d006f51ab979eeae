/*
 * Computes per-monster HP and SP changes between an earlier and a later set of stats, pairing the
 * entries by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class MonsterDiff : Model
{
	public string user_monster_id;
	public int diff_hp;
	public int diff_sp;
	public bool if_died;
	
	/// <summary>
	/// Differences are new minus old, truncated toward zero, so HP going from 120 to 95.5 gives
	/// -24; user_monster_id is left unset here.
	/// </summary>
	public static MonsterDiff CreateInstance(MonsterStats oldStat, MonsterStats newStat)
	{
		return new MonsterDiff()
        {
            diff_hp = (int)(newStat.current_hp - oldStat.current_hp),
            diff_sp = (int)(newStat.current_sp - oldStat.current_sp),
            if_died = oldStat.current_hp == 0
        };
	}

    /// <summary>
    /// Returns null if either array is null; unequal lengths only log a warning, and just the
    /// shared prefix is compared. Null old entries are skipped, so the result can be shorter than
    /// the inputs.
    /// </summary>
    public static MonsterDiff[] CreateInstances(MonsterStats[] oldStats, MonsterStats[] newStats)
    {
        if (oldStats == null || newStats == null) return null;
        if (newStats.Length != oldStats.Length)
        {
            Debug.LogWarning("The backup monsters list should be the same with the new one");
        }

        int count = Math.Min(newStats.Length, oldStats.Length);
        List<MonsterDiff> models = new List<MonsterDiff>();
        for (int i = 0; i < count; i++)
        {
            var oldStat = oldStats[i];
            if (oldStat == null) continue;
            var newStat = newStats[i];
            var model = new MonsterDiff()
            {
                user_monster_id = newStat.user_monster_id,
                diff_hp = (int)(newStat.current_hp - oldStat.current_hp),
                diff_sp = (int)(newStat.current_sp - oldStat.current_sp),
                if_died = oldStat.current_hp == 0
            };
            models.Add(model);
        }
        return models.ToArray();
    }	
}
