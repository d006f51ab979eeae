/*
 * Holds a user's state: currencies, decks, owned monsters, and recoverMonsters, a working list of
 * the owned monsters that can still recover on a timer. Monsters are looked up by their
 * user_monster_id string or by master id. The Sync methods merge server responses into the owned
 * entries, whose references the working list shares. UpdateAutoRecover ticks that list and
 * rebuilds it from monsters once any member is fully restored, and the nested PumpkinStatus turns
 * a start time and duration into a finish flag and a remaining fraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// ユーザー情報のモデルクラス
/// </summary>
public class UserModel : Model
{
    public int uid;
    public string uuid;
    public string facebook_id;
    public string nickname;
    public string avatar_image;
    public int avatar_type;
    public string avatar;
    public AvatarProfile avatar_profile;
    public int seed;
    public int crystal;
    public int bonus_point;
    public List<Deck> decks;
    public List<MonsterStats> monsters;
    public PostBox post_box;
    public PumpkinStatus pumpkin;
    public int max_monster_num;
    public int max_gift_num;
    public Dungeon current_dungeon;
    public int num_requested_friend;
    public GiftList giftList;
    public int announcement;
    public PumpkinGarden pumpkinGarden;
    public NewsList newsList;
    public int monster_recover_hp_num;
    public int monster_recover_sp_num;
    public int monster_recover_time = 60;
    public MonsterBase[] recover_monsters;
    /// <summary>
    /// Subset of monsters passing CanAutoRecover, rebuilt by UpdateRecoverList; it holds the same
    /// references, so a change through either list reaches the same object.
    /// </summary>
    public List<MonsterStats> recoverMonsters;
    public TutorialModel tutorial_data;
	public PvPUserInfo pvp;
	public LoginBonusModel login_bonus;
    public GlobalStory[] global_stories;
    public Dungeon latest_dungeon;
    public int friend_num;
    public long addtime;
    public int use_crystal_num;	
    public GameEvent event_data;

    public static bool loginBonusShowNext = false;

    public Deck CurrentDeck
    {
        get
        {
            // Requires at least one deck with is_current set; with none, the index is -1 and the
            // list indexer throws ArgumentOutOfRangeException.
            return decks[getCurrentDeckIndex()];
        }
    }

    public int SumMonsterStrength
    {
        get
        {
            // The count check matters for Average, which throws on an empty sequence; e.g.
            // strengths 10, 20 and 40 give a sum of 70 and an average of about 23.33.
            return (monsters.Count > 0) ? monsters.Select(r => r.strength).Sum() : 0;
        }
    }

    public double AverageMonsterStrength
    {
        get
        {
            return (monsters.Count > 0) ? monsters.Select(r => r.strength).Average() : 0d;
        }
    }

    public bool IsInDungeon
    {
        get
        {
            return current_dungeon != null && current_dungeon.dungeon_id > 0;
        }
    }

    public bool IsAllMonstersCurrentDeckDead
    {
        get
        {
            var deck = CurrentDeck;
            // Returns false at the first living monster. Null entries and ids that don't resolve
            // are skipped, so a deck with no resolvable monster counts as all dead.
            foreach (var entry in deck.monsters)
            {
                if (entry != null)
                {
                    var monster = getMonsterByID(entry);
                    if (monster != null && !monster.IsDead)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Find a MonsterStats by user id
    /// </summary>
    public MonsterStats FindMonster(string userMonsterId)
    {
        MonsterStats result = null;
        if (monsters != null)
        {
            // Returns the first match in list order, or null; a null list also logs a warning.
            var find = monsters.Where(x => x != null && x.user_monster_id == userMonsterId);
            if (find.Count() > 0)
            {
                result = find.FirstOrDefault();
            }
        }
        else
        {
            Debug.LogWarning("Can not found monster with id " + userMonsterId);
        }

        return result;
    }

    /// <summary>
    /// Find a monster stats by master id
    /// </summary>
    public MonsterStats FindMonster(int monsterId)
    {
        MonsterStats result = null;
        if (monsters != null)
        {
            // Searches by master monster_id, so with several copies of one monster the first in
            // list order is returned.
            var find = monsters.Where(x => x != null && x.monster_id == monsterId);
            if (find.Count() > 0)
            {
                result = find.FirstOrDefault();
            }
        }
        else
        {
            Debug.LogWarning("Can not found monster with id " + monsterId);
        }

        return result;
    }

    public MonsterStats getMonsterByID(string user_monster_id)
    {
        // Unlike FindMonster, this needs a non-null list with no null entries, since it reads a
        // field from each element.
        return monsters.Find(delegate(MonsterStats monster) { return monster.user_monster_id == user_monster_id; });
    }

    public int getCurrentDeckIndex()
    {
        return decks.FindIndex(delegate(Deck deck) { return deck.is_current; });
    }

    /// <summary>
    /// Assume that deck is valid in application layer
    /// </summary>
    /// <returns>Monsters of deck in correct order. Can be empty monster.</returns>
    public MonsterStats[] GetDeckMonsters(Deck deck = null)
    {
        if (deck == null)
        {
            deck = CurrentDeck;
        }
        
        // The result matches the deck slot for slot; e.g. entries "a", null and an unknown id give
        // the monster for "a", then null, then null.
        MonsterStats[] stats = new MonsterStats[deck.monsters.Count];
        for (int i = 0; i < stats.Length; i++)
        {
            var entry = deck.monsters[i];
            if (entry != null)
            {
                var monster = getMonsterByID(entry);
                if (monster != null)
                {
                    stats[i] = monster;
                }
            }
        }

        return stats;
    }

    public void SyncMonster(MonsterBase monster)
    {
        var find = FindMonster(monster.user_monster_id);
        if (find != null)
        {
            // The flag is cleared for the status copy and then set to true whatever it was before.
            // If the updated monster no longer qualifies for auto recovery, it is dropped from
            // recoverMonsters.
            find.EnableAutoRecover = false;
            find.UpdateStatus(monster);
            if (!find.CanAutoRecover && recoverMonsters != null)
            {
                RemoveRecoveredMonster(monster.user_monster_id);
            }
            find.EnableAutoRecover = true;
        }
    }

    public void SyncMonster(MonsterStats[] monsters)
    {
        foreach (var ms in monsters)
        {
            // Each element goes through the single-monster overload, so the array must be
            // non-null.
            SyncMonster(ms);            
        }
    }

    public void SyncMonsterAutoRecover(MonsterBase[] monsters)
    {
        if (monsters != null)
        {
            foreach (var monster in monsters)
            {
                var stat = FindMonster(monster.user_monster_id);
                if (stat != null)
                {
                    stat.SyncAutoRecover(monster);
                }
            }
        }
        // The working list is rebuilt even when the array is null; the single-monster overload
        // below does not rebuild it.
        UpdateRecoverList();
    }

    public void SyncMonsterAutoRecover(MonsterBase monster)
    {
        var find = FindMonster(monster.user_monster_id);
        if (find != null)
        {
            find.SyncAutoRecover(monster);
        }
    }

    public void SyncRecover(MonsterBase monster, RecoverModel recoverInfo)
    {
        // Order matters: the server values are applied to the passed monster first, and
        // SyncMonster then copies them into the owned entry.
        monster.Recover(recoverInfo.current_hp, recoverInfo.current_sp);
        SyncMonster(monster);

        this.crystal = recoverInfo.crystal;
        this.seed = recoverInfo.seed;
    }

    public void SyncRevive(RecoverModel recoverInfo)
    {
        crystal = recoverInfo.crystal;
        seed = recoverInfo.seed;

        // Applies values straight to owned monsters found by id and skips unknown ids;
        // recoverMonsters is not rebuilt, and recoverInfo.monsters must be non-null.
        foreach(var info in recoverInfo.monsters)
        {
            var stat = getMonsterByID(info.user_monster_id);
            if (stat != null)
            {
                stat.Recover(info.current_hp, info.current_sp);
            }
        }
    }

    public List<MonsterStats> GetRecoverableMonsters()
    {
        return monsters.Where(monster => monster != null && monster.CanAutoRecover).ToList();
    }

    public int UpdateAutoRecover()
    {
        int count = 0;
        bool update = false;
        if (recoverMonsters != null)
        {
            foreach (var monster in recoverMonsters)
            {
                monster.UpdateAutoRecover();
                // count is the number of listed monsters whose status is above zero after this
                // tick. Any that reached 3 trigger one rebuild after the loop, which drops them
                // because CanAutoRecover is then false.
                if (monster.auto_recover_status > 0)
                {
                    ++count;
                }

                if (monster.auto_recover_status == 3)
                {
                    update = true;
                }
            }

            if (update)
            {
                UpdateRecoverList();
            }
        }

        return count;
    }

    public MonsterStats FindRecoverMonster(string userMonsterId)
    {
        MonsterStats result = null;

        // recoverMonsters must be non-null here, since Where throws on a null source.
        var find = recoverMonsters.Where(x => x != null && x.user_monster_id == userMonsterId);
        if (find != null && find.Count() > 0)
        {
            result = find.FirstOrDefault();
        }

        return result;
    }

    public void RemoveRecoveredMonster(MonsterStats monster)
    {
        if (recoverMonsters.Contains(monster))
        {
            recoverMonsters.Remove(monster);
        }
    }

    public void RemoveRecoveredMonster(string userMonsterId)
    {
        var monster = FindRecoverMonster(userMonsterId);
        if (monster != null)
        {
            RemoveRecoveredMonster(monster);
        }
    }

    public void UpdateRecoverList()
    {
        recoverMonsters = GetRecoverableMonsters();
    }

    public void UpdateMonsterRecoverRequired(string msUserId, int crystalRequired)
    {
        var monster = getMonsterByID(msUserId);
        if (monster != null)
        {
            // Only the crystal cost changes; seed_required is left as it was.
            monster.crystal_required = crystalRequired;
        }
    }

    public bool IsPumpkinInProgress
    {
        get
        {
            // Checks only that a duration is set; IsFinish is not consulted.
            return pumpkin != null && pumpkin.IsAvailable;
        }
    }


    public int FindDeckIndex(string deckName)
    {
        int result = -1;
        if (decks != null)
        {
            // Case-insensitive ordinal match on name; returns the first matching deck's index, or
            // -1 when decks is null or nothing matches.
            result = decks.FindIndex(delegate(Deck deck) { return string.Equals(deck.name, deckName, StringComparison.OrdinalIgnoreCase); });
        }

        return result;
    }

    /// <summary>
    /// Validates the recover.
    /// </summary>
    /// <returns>0 = no cost required, 1 = seed can not be used, 2 = cost required, 3 = seed cost payable</returns>
    public int ValidateRecover(MonsterBase recoverInfo, bool canUseSeed)
    {
        if (!canUseSeed)
        {
            return 1;
        }

        // With seeds allowed, a null recoverInfo or zero costs give 0. A seed cost the user's seed
        // balance covers gives 3, and any other cost gives 2, e.g. seed_required 5 with only 3
        // seeds, or crystal_required 10 with seed_required 0. The balance comes from
        // UserData.Instance.User, not this object.
        int result = 0;
        bool hasSeed = false;
        if (recoverInfo != null)
        {
            if (recoverInfo.crystal_required > 0 || recoverInfo.seed_required > 0)
            {
                if (UserData.Instance.User.seed >= recoverInfo.seed_required && recoverInfo.seed_required > 0)
                {
                    hasSeed = true;
                }
                if (hasSeed)
                {
                    result = 3;
                }
                else
                {
                    result = 2;
                }
            }
        }

        return result;
    }

    public GlobalStory GetGlobalStory(int placeId, int screenId)
    {
        GlobalStory result = null;
        if (global_stories != null)
        {
            // First story matching both place_id and screen_id, or null.
            var find = global_stories.Where(x => x != null && x.place_id == placeId && x.screen_id == screenId);
            if (find.Count() > 0)
            {
                result = find.FirstOrDefault();
            }
        }

        return result;
    }

    /// <summary>
    /// CalculatePumpkinProgress must run first, since it sets finishTime; UpdatePumpkinProgress can
    /// then be called repeatedly and stops changing once finished.
    /// </summary>
    public class PumpkinStatus
    {
        public int hours;
        public int start_date;

        private DateTime finishTime;
        private bool isFinish = false;
        private float progress;

        public void UpdatePumpkinProgress()
        {
            if (!isFinish)
            {
                var now = DateTime.Now;
                // now minus finishTime is positive only after the finish, which latches isFinish
                // with progress 0. Before that, progress is the share of time left, e.g. 2 hours
                // with 1800 seconds left gives 0.25.
                var remainTime = now.Subtract(finishTime);
                if (remainTime.TotalSeconds > 0)
                {
                    isFinish = true;
                    progress = 0;
                }
                else
                {
                    int totalTime = hours * 3600;
                    progress = (float)(Math.Abs(remainTime.TotalSeconds) / totalTime);
                }
            }
        }

        public bool IsFinish
        {
            get
            {
                return isFinish;
            }
        }

        public bool IsAvailable
        {
            get
            {
                return hours > 0;
            }
        }

        public void CalculatePumpkinProgress()
        {
            if (IsAvailable)
            {
                // The finish is start_date shifted by ServerApi.Instance.DiffTime, plus the
                // duration in seconds, converted to a local DateTime.
                var timestamp = (long)start_date + (long)ServerApi.Instance.DiffTime + (hours * 3600);
                finishTime = Utility.ConvertTimestampToLocal(timestamp);
                UpdatePumpkinProgress();
            }
        }

        public float Progress
        {
            get
            {
                return progress;
            }
        }
    }


    public class PostBox
    {
        public uint gifts;
        public uint news;
    }
}
