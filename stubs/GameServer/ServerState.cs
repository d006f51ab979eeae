// Stands in for the game server's storage: master data from data/*.json, players, tokens and analytics kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class ServerState
	{
		/// <summary>Master data: each data/NAME.json under the key NAME.</summary>
		public readonly Dictionary<string, JToken> Data = new Dictionary<string, JToken>();
		/// <summary>Players by key (the ZERO-UID value).</summary>
		public readonly Dictionary<string, PlayerState> Players = new Dictionary<string, PlayerState>();
		public readonly Dictionary<string, string> RequestTokens = new Dictionary<string, string>();
		public readonly Dictionary<string, string> AuthCodes = new Dictionary<string, string>();
		public readonly Dictionary<string, string> AccessTokens = new Dictionary<string, string>();
		/// <summary>Analytics events received (the parsed "data" of each post).</summary>
		public readonly List<JObject> AnalyticEvents = new List<JObject>();
		public readonly string DefaultUid;
		/// <summary>Server clock in unix seconds; tests may replace it.</summary>
		public Func<long> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		public Random Random = new Random(7);
		int nextUid;
		long nextId;

		public ServerState(string dataDir)
		{
			foreach (string f in Directory.GetFiles(dataDir, "*.json"))
				Data[Path.GetFileNameWithoutExtension(f)] = JToken.Parse(File.ReadAllText(f));
			DefaultUid = (string)Config["default_uid"];
			nextUid = (int)Config["first_new_uid"];
			GetPlayer(DefaultUid, null, null);
		}

		public JObject Config { get { return (JObject)Data["server"]; } }
		/// <summary>The seeded local player, used when a request carries no ZERO-UID.</summary>
		public PlayerState DefaultPlayer { get { return Players[DefaultUid]; } }
		public long Now() { return Clock(); }
		/// <summary>From now on the clock runs with a host's time in seconds (the game's time), from the clock's time now.</summary>
		public void RunWith(Func<double> seconds) { long start = Clock(); Clock = () => start + (long)seconds(); }

		/// <summary>1 (normal), or 401 (upgrade needed) when the app's version is below min_app_version.</summary>
		public int AppStatus(string appVersion)
		{
			Version v;
			return Version.TryParse(appVersion ?? "", out v) && v < Version.Parse((string)Config["min_app_version"]) ? 401 : 1;
		}

		/// <summary>The entry of master list <paramref name="file"/> whose <paramref name="idField"/> is id, or null.</summary>
		public JObject Find(string file, string idField, long id)
		{
			JToken list;
			if (!Data.TryGetValue(file, out list)) return null;
			return list.Children<JObject>().FirstOrDefault(o => (long?)o[idField] == id);
		}

		public JObject Get(string file, string idField, long id)
		{
			JObject o = Find(file, idField, id);
			if (o == null) throw new ApiException(400, "Unknown " + idField + " " + id);
			return o;
		}

		/// <summary>A new 24-hex id (user_monster_id and the like).</summary>
		public string NewId() { return (++nextId).ToString("x24"); }
		public string NewToken() { return Guid.NewGuid().ToString("N"); }

		public PlayerState GetPlayer(string key, string nick, string uuid)
		{
			PlayerState p;
			if (Players.TryGetValue(key, out p)) return p;
			int uid;
			if (!int.TryParse(key, out uid) || uid <= 0 || Players.Values.Any(x => x.Uid == uid)) uid = nextUid++;
			p = new PlayerState(this, key, uid, nick, uuid);
			Players[key] = p;
			return p;
		}

		public PlayerState PlayerByUid(int uid) { return Players.Values.FirstOrDefault(p => p.Uid == uid); }

		/// <summary>Total exp needed to reach a level.</summary>
		public int ExpForLevel(int level) { return (int)Config["exp_per_level"] * level * (level - 1) / 2; }

		/// <summary>A new monster (MonsterStats fields) of a master monster at a level, with full HP and SP.</summary>
		public JObject NewMonster(int monsterId, int level)
		{
			JObject m = Get("monsters", "monster_id", monsterId);
			string id = NewId();
			JObject u = new JObject
			{
				["monster_id"] = monsterId, ["user_monster_id"] = id, ["name"] = m["name"], ["rarity"] = m["rarity"],
				["size"] = m["size"], ["offset"] = m["offset"], ["cut_in_size"] = m["cut_in_size"], ["max_level"] = m["max_level"],
				["gained_max_level"] = 0, ["total_exp"] = ExpForLevel(level), ["gained_exp"] = 0, ["active"] = 1, ["is_leader"] = 0,
				["in_deck"] = false, ["inheritable"] = true, ["limit_breakable"] = false, ["addtime"] = Now(), ["updttime"] = Now(),
				["crystal_required"] = 0, ["seed_required"] = 0, ["recover_time"] = Config["recover_time"],
				["skills"] = new JArray(m["skills"].Select(s => NewSkill((int)s, id)))
			};
			SetLevel(u, level);
			u["current_hp"] = u["hp"];
			u["current_sp"] = u["sp"];
			u["current_level"] = LevelInfo(u);
			return u;
		}

		/// <summary>Sets level and the level's stats from the master monster (each stat grows by stat_growth_per_level a level).</summary>
		public void SetLevel(JObject u, int level)
		{
			JObject m = Get("monsters", "monster_id", (int)u["monster_id"]);
			double f = 1 + (double)Config["stat_growth_per_level"] * (level - 1);
			u["level"] = level;
			foreach (string s in new[] { "hp", "sp", "attack", "defense", "magic_attack", "magic_defense" })
				u[s] = (int)Math.Round((int)m[s] * f);
			foreach (string s in new[] { "luck", "speed", "tolerance_fire", "tolerance_water", "tolerance_air", "tolerance_earth", "tolerance_light", "tolerance_dark" })
				u[s] = m[s];
			u["strength"] = (int)u["attack"] + (int)u["defense"] + (int)u["magic_attack"] + (int)u["magic_defense"] + ((int)u["hp"] + (int)u["sp"]) / 5;
		}

		/// <summary>MonsterLevel {level, next_level_exp_rate, current_hp} of a user monster.</summary>
		public JObject LevelInfo(JObject u)
		{
			int level = (int)u["level"];
			int from = ExpForLevel(level), to = ExpForLevel(level + 1);
			return new JObject { ["level"] = level, ["next_level_exp_rate"] = Math.Min(99, ((int)u["total_exp"] - from) * 100 / (to - from)), ["current_hp"] = (int)(double)u["current_hp"] };
		}

		/// <summary>A skill (Skill fields) of a master skill at level 1, owned by a user monster.</summary>
		public JObject NewSkill(int skillId, string userMonsterId)
		{
			JObject s = (JObject)Get("skills", "skill_id", skillId).DeepClone();
			s["user_monster_id"] = userMonsterId;
			s["skill_level"] = 1;
			s["exp"] = 0;
			s["exp_next_level"] = (int)Config["exp_per_level"];
			s["active"] = 1;
			return s;
		}
	}
}
