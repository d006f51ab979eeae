/*
 * Holds one deck: a display name, the leader's id, current and recommended flags, and an ordered
 * list of user monster id strings. The helpers search that list with plain string equality. Count
 * resolves each id through UserData.Instance.User, so it depends on that user's monster list being
 * loaded.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// デッキ情報クラス
/// </summary>
[Serializable]
public class Deck : Model
{
    /// <summary>
    /// デッキ表示名
    /// </summary>
    public string name;

    /// <summary>
    /// リーダー情報
    /// </summary>
    public string leader;

    /// <summary>
    /// 使用中かどうか
    /// </summary>
    public bool is_current;

    /// <summary>
    /// 推奨デッキかどうか
    /// </summary>
    public bool is_recommended;

    /// <summary>
    /// 編成しているモンスター
    /// </summary>
    public List<string> monsters;

    public int leaderIndex
    {
        get
        {
            // Index of the first entry equal to leader, or -1 when it is absent; unlike
            // FindMonsterIndex, this needs monsters to be non-null.
            return monsters.FindIndex(delegate(string obj) { return obj == leader; });
        }
    }

    public int FindMonsterIndex(string monsterId)
    {
        int result = -1;
        if (monsters != null)
        {
            result = monsters.FindIndex(delegate(string obj) { return obj == monsterId; });
        }

        return result;
    }

    public bool IsLeader(string userMonsterId)
    {
        return userMonsterId == leader;
    }

    public int Count
    {
        get
        {
            int result = 0;
            if (monsters != null)
            {
                for (int i = 0, n = monsters.Count; i < n; i++)
                {
                    // Only ids that FindMonster resolves are counted, so stale ids are skipped;
                    // e.g. three entries with one unresolved give 2.
                    var monster = UserData.Instance.User.FindMonster(monsters[i]);
                    if (monster != null) result++;
                }
            }
            return result;
        }
    }
}
