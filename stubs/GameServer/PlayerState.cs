// Stands in for the game server's player record: the UserModel fields it keeps (User) and its server-side records (Data).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class PlayerState
	{
		public readonly string Key;
		public readonly int Uid;
		/// <summary>The kept UserModel fields (currencies, monsters, decks ...); /user adds the computed ones.</summary>
		public readonly JObject User;
		/// <summary>Server-side records not sent as they are: tutorial, notices, missions_seen, registered ...</summary>
		public readonly JObject Data = new JObject();
		readonly ServerState state;
		/// <summary>The current_hp and current_sp that Recover last left on each recovering monster.</summary>
		readonly Dictionary<string, double[]> recovering = new Dictionary<string, double[]>();

		public PlayerState(ServerState state, string key, int uid, string nick, string uuid)
		{
			this.state = state;
			Key = key;
			Uid = uid;
			JObject np = (JObject)state.Data["new_player"];
			JArray monsters = new JArray(np["monsters"].Select(m => state.NewMonster((int)m["monster_id"], (int)m["level"])));
			JArray decks = new JArray(np["decks"].Select((d, i) => new JObject
			{
				["name"] = d["name"], ["is_current"] = i == 0, ["is_recommended"] = false,
				["leader"] = (int)d["leader"] < 0 ? "" : (string)monsters[(int)d["leader"]]["user_monster_id"],
				["monsters"] = new JArray(d["monsters"].Select(x => (int)x < 0 ? "" : (string)monsters[(int)x]["user_monster_id"]))
			}));
			User = new JObject
			{
				["uid"] = uid, ["uuid"] = uuid ?? "", ["facebook_id"] = "", ["nickname"] = string.IsNullOrEmpty(nick) ? np["nickname"] : nick,
				["avatar_image"] = "", ["avatar_type"] = np["avatar_type"],
				["seed"] = np["seed"], ["crystal"] = np["crystal"], ["bonus_point"] = np["bonus_point"],
				["max_monster_num"] = np["max_monster_num"], ["max_gift_num"] = np["max_gift_num"],
				["monsters"] = monsters, ["decks"] = decks, ["pumpkin"] = new JObject { ["hours"] = 0, ["start_date"] = 0 },
				["current_dungeon"] = null, ["latest_dungeon"] = null, ["num_requested_friend"] = 0, ["friend_num"] = 0,
				["monster_recover_hp_num"] = 1, ["monster_recover_sp_num"] = 1, ["monster_recover_time"] = state.Config["recover_time"],
				["pvp"] = np["pvp"].DeepClone(), ["login_bonus"] = null, ["global_stories"] = new JArray(),
				["addtime"] = state.Now(), ["use_crystal_num"] = 0,
				["event_data"] = GameServer.EventOn(state) ? new JObject { ["event_id"] = state.Data["event"]["event_id"], ["event_status"] = 0 } : null
			};
			Data["registered"] = false;
			Data["tutorial"] = np["tutorial"].DeepClone();
			Data["notices"] = new JObject();
			Data["missions_seen"] = new JArray();
			Data["hatched"] = new JArray();
			Data["gifts"] = state.Data["gifts"].DeepClone();
			Data["post_news"] = state.Data["post_news"].DeepClone();
		}

		public JArray Monsters { get { return (JArray)User["monsters"]; } }
		public JArray Decks { get { return (JArray)User["decks"]; } }
		public JObject Tutorial { get { return (JObject)Data["tutorial"]; } }
		public JObject CurrentDeck { get { return Decks.Children<JObject>().First(d => (bool)d["is_current"]); } }
		public int Seed { get { return (int)User["seed"]; } set { User["seed"] = value; } }
		public int Crystal { get { return (int)User["crystal"]; } set { User["crystal"] = value; } }
		public int BonusPoint { get { return (int)User["bonus_point"]; } set { User["bonus_point"] = value; } }

		/// <summary>The monster with a user_monster_id, or null.</summary>
		public JObject Monster(string userMonsterId)
		{
			return Monsters.Children<JObject>().FirstOrDefault(m => (string)m["user_monster_id"] == userMonsterId);
		}

		public bool InDeck(string userMonsterId)
		{
			return Decks.Any(d => d["monsters"].Any(x => (string)x == userMonsterId));
		}

		/// <summary>Auto-recovery: a monster below its maximum with a recover_time regains monster_recover_hp_num HP and monster_recover_sp_num
		/// SP every recover_time seconds (a dead one after a wait of recover_time), counted from the last change of its HP or SP. Brings
		/// current_hp and current_sp up to now as the client counts them, and keeps on the monster the fields the client counts with
		/// (start_time, start_hp, start_sp, hp_per_second, sp_per_second, required_time_to_revive).</summary>
		public void Recover()
		{
			long now = state.Now();
			foreach (JObject m in Monsters.Children<JObject>())
			{
				string id = (string)m["user_monster_id"];
				double hp = (double)m["hp"], sp = (double)m["sp"], curHp = (double)m["current_hp"], curSp = (double)m["current_sp"];
				int every = (int?)m["recover_time"] ?? 0;
				double[] left;
				if (recovering.TryGetValue(id, out left) && left[0] == curHp && left[1] == curSp)
				{
					long dif = now - ((long)m["start_time"] + (long)m["required_time_to_revive"]);
					if (dif > 0)
					{
						m["current_hp"] = curHp = Math.Min(hp, Math.Ceiling((int)m["start_hp"] + dif * (double)m["hp_per_second"]));
						m["current_sp"] = curSp = Math.Min(sp, Math.Ceiling((int)m["start_sp"] + dif * (double)m["sp_per_second"]));
					}
				}
				else if (every > 0 && (curHp < hp || curSp < sp))
				{
					m["start_time"] = now;
					m["start_hp"] = (int)curHp;
					m["start_sp"] = (int)curSp;
					m["hp_per_second"] = (double)User["monster_recover_hp_num"] / every;
					m["sp_per_second"] = (double)User["monster_recover_sp_num"] / every;
					m["required_time_to_revive"] = curHp <= 0 ? every : 0;
				}
				if (every > 0 && (curHp < hp || curSp < sp)) recovering[id] = new[] { curHp, curSp };
				else recovering.Remove(id);
			}
		}

		/// <summary>Count of items of a server-side list (Data[name]) whose field is 0, e.g. unread gifts or news.</summary>
		public int CountWhere(string list, string field)
		{
			JToken l = Data[list];
			return l is JArray ? l.Count(x => (int?)x[field] == 0) : 0;
		}

		/// <summary>The UserModel as /user answers it: the kept fields plus in_deck/is_leader flags, recover list, badges and tutorial.</summary>
		public JObject ToUserModel()
		{
			JObject u = (JObject)User.DeepClone();
			string leader = (string)CurrentDeck["leader"];
			foreach (JObject m in ((JArray)u["monsters"]).Children<JObject>())
			{
				string id = (string)m["user_monster_id"];
				m["in_deck"] = InDeck(id);
				m["is_leader"] = id == leader ? 1 : 0;
				m["current_level"] = state.LevelInfo(m);
			}
			u["recover_monsters"] = new JArray(((JArray)u["monsters"]).Where(m => (double)m["current_hp"] < (double)m["hp"] || (double)m["current_sp"] < (double)m["sp"]));
			JObject leaderMonster = Monster(leader);
			u["avatar"] = leaderMonster == null ? "" : ((int)leaderMonster["monster_id"]).ToString();
			u["avatar_profile"] = new JObject { ["monster_id"] = leaderMonster == null ? 0 : (int)leaderMonster["monster_id"], ["facebook_avatar"] = "" };
			u["post_box"] = new JObject { ["gifts"] = Data["gifts"] is JArray ? Data["gifts"].Count() : 0, ["news"] = CountWhere("post_news", "if_read") };
			u["announcement"] = state.Data["news"].Count(n => (int?)Data["notices"][(string)n["news_id"]]?["if_read"] != 1);
			u["tutorial_data"] = TutorialModel(null);
			return u;
		}

		/// <summary>TutorialModel: the player's progress, with the master place when one is asked for.</summary>
		public JObject TutorialModel(JObject place)
		{
			JObject t = (JObject)Tutorial.DeepClone();
			t["place"] = place;
			if (t["is_last_step"] == null) t["is_last_step"] = false;
			return t;
		}
	}
}
