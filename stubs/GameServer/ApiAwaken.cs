// Stands in for the game server's awakening of skills offered by a dungeon's clear.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>AwakenSkillConfirmation {dungeon_id, level, monsters[{user_monster_id, current_skill_id, awaken_skill_id, awaken_accept}]}:
		/// each accepted choice that the last clear offered swaps the monster's current skill for the awakened one. The offers end here.</summary>
		[Api("/adventure/dungeon/awaken_skill")]
		JToken AdventureDungeonAwakenSkill(Request r)
		{
			PlayerState pl = r.Player;
			JArray offers = pl.Data["awaken_offers"] as JArray ?? new JArray();
			foreach (JToken c in (JArray)r.Data["monsters"] ?? new JArray())
			{
				if (((int?)c["awaken_accept"] ?? 0) != 1) continue;
				if (!offers.Any(o => (string)o["user_monster_id"] == (string)c["user_monster_id"] && (int)o["current_skill_id"] == (int?)c["current_skill_id"] && (int)o["awaken_skill_id"] == (int?)c["awaken_skill_id"]))
					throw new ApiException(400, "No such awakening offered");
				JObject m = pl.Monster((string)c["user_monster_id"]);
				JArray skills = (JArray)m["skills"];
				JToken current = skills.First(s => (int)s["skill_id"] == (int)c["current_skill_id"]);
				current.Replace(State.NewSkill((int)c["awaken_skill_id"], (string)m["user_monster_id"]));
			}
			pl.Data.Remove("awaken_offers");
			return new JObject();
		}
	}
}
