// Stands in for the game server's recovery of one monster: its cost in seeds or crystals, and the paid recovery to full HP and SP.
using System;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>Seeds a missing HP or SP point costs.</summary>
		const int RecoverSeedPerPoint = 2;
		/// <summary>Crystals a recovery costs, and a revive (of a monster at 0 HP, which seeds cannot pay).</summary>
		const int RecoverCrystals = 1, ReviveCrystals = 2;

		JObject MonsterOf(Request r)
		{
			JObject m = r.Player.Monster((string)r.Data["user_monster_id"]);
			if (m == null) throw new ApiException(400, "Unknown user_monster_id");
			return m;
		}

		/// <summary>{seed_required, crystal_required} of bringing a monster back to full; nothing for a monster at full.</summary>
		static JObject RecoverCost(JObject m)
		{
			double missing = (double)m["hp"] - (double)m["current_hp"] + (double)m["sp"] - (double)m["current_sp"];
			bool dead = (int)(double)m["current_hp"] <= 0;
			return new JObject
			{
				["seed_required"] = missing <= 0 || dead ? 0 : (int)Math.Ceiling(missing) * RecoverSeedPerPoint,
				["crystal_required"] = missing <= 0 ? 0 : dead ? ReviveCrystals : RecoverCrystals
			};
		}

		/// <summary>MonsterBase {user_monster_id, seed_required, crystal_required} with the monster's auto-recovery (PlayerState.Recover);
		/// recover_time 0 when the client asks with auto_recover 0.</summary>
		[Api("/get_recover_cost_required")]
		JToken RecoverCostRequired(Request r)
		{
			JObject m = MonsterOf(r), cost = RecoverCost(m);
			cost["user_monster_id"] = m["user_monster_id"];
			cost["monster_id"] = m["monster_id"];
			cost["hp"] = m["hp"]; cost["sp"] = m["sp"]; cost["current_hp"] = m["current_hp"]; cost["current_sp"] = m["current_sp"];
			cost["recover_time"] = (int?)r.Data["auto_recover"] == 0 ? 0 : m["recover_time"];
			foreach (string f in new[] { "start_time", "start_hp", "start_sp", "hp_per_second", "sp_per_second", "required_time_to_revive" })
				if (m[f] != null) cost[f] = m[f];
			return cost;
		}

		/// <summary>{user_monster_id, type (1 recover, 2 revive), recover_cost_type (1 crystal, 2 seed)}: charges the cost (seeds cannot revive)
		/// and restores full HP and SP. RecoverModel {crystal, seed, current_hp, current_sp}.</summary>
		[Api("/monster_recover")]
		JToken MonsterRecover(Request r)
		{
			PlayerState pl = r.Player;
			JObject m = MonsterOf(r), cost = RecoverCost(m);
			bool seeds = ((int?)r.Data["recover_cost_type"] ?? 1) == 2;
			if (seeds)
			{
				if ((int)cost["seed_required"] == 0 && (int)cost["crystal_required"] > 0) throw new ApiException(400, "A revive is paid in crystals");
				if (pl.Seed < (int)cost["seed_required"]) throw new ApiException(400, "NOT_ENOUGH_SEED");
				pl.Seed -= (int)cost["seed_required"];
			}
			else
			{
				if (pl.Crystal < (int)cost["crystal_required"]) throw new ApiException(400, "NOT_ENOUGH_CRYSTAL");
				pl.Crystal -= (int)cost["crystal_required"];
			}
			m["current_hp"] = m["hp"];
			m["current_sp"] = m["sp"];
			return new JObject { ["crystal"] = pl.Crystal, ["seed"] = pl.Seed, ["current_hp"] = m["current_hp"], ["current_sp"] = m["current_sp"] };
		}
	}
}
