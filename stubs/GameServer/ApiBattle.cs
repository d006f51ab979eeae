// Stands in for the game server's revive of a whole team after a lost battle: its cost and the paid revive, for the deck and the PvP deck.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>ReviveAllModel {recover_status 1 (paid), crystal_required_per_monster, crystal_required, recover_rate}: a lost battle leaves
		/// every monster of the team dead, so the revive costs ReviveCrystals a team monster and brings them back to full.</summary>
		JObject ReviveAllCost(JArray team)
		{
			return new JObject
			{
				["recover_status"] = 1, ["crystal_required_per_monster"] = ReviveCrystals,
				["crystal_required"] = ReviveCrystals * team.Count(m => m.Type == JTokenType.Object), ["recover_rate"] = 100
			};
		}

		/// <summary>{monsters:[{user_monster_id, current_hp, current_sp}]} (the team as the battle left it): charges the revive, the living
		/// monsters keep the posted hp and sp, the dead ones come back to full. RecoverModel {crystal, seed, monsters}.</summary>
		JObject ReviveAll(Request r, JArray team)
		{
			PlayerState pl = r.Player;
			int cost = (int)ReviveAllCost(team)["crystal_required"];
			if (pl.Crystal < cost) throw new ApiException(400, "NOT_ENOUGH_CRYSTAL");
			pl.Crystal -= cost;
			JArray monsters = new JArray();
			foreach (JToken s in (JArray)r.Data["monsters"] ?? new JArray())
			{
				JObject m = pl.Monster((string)s["user_monster_id"]);
				if (m == null) continue;
				bool dead = ((double?)s["current_hp"] ?? 0) <= 0;
				m["current_hp"] = dead ? (double)m["hp"] : System.Math.Min((double)s["current_hp"], (double)m["hp"]);
				m["current_sp"] = dead ? (double)m["sp"] : System.Math.Max(0, System.Math.Min((double?)s["current_sp"] ?? 0, (double)m["sp"]));
				monsters.Add(new JObject { ["user_monster_id"] = m["user_monster_id"], ["current_hp"] = m["current_hp"], ["current_sp"] = m["current_sp"] });
			}
			return new JObject { ["crystal"] = pl.Crystal, ["seed"] = pl.Seed, ["monsters"] = monsters };
		}

		[Api("/get_recover_all_cost_required")]
		JToken ReviveAllCostRequired(Request r) { return ReviveAllCost(DeckMonsters(r.Player)); }

		[Api("/monster_recover_all")]
		JToken MonsterRecoverAll(Request r) { return ReviveAll(r, DeckMonsters(r.Player)); }

		[Api("/pvp/get_recover_all_cost_required")]
		JToken PvPReviveAllCostRequired(Request r) { return ReviveAllCost(PvPDeckMonsters(r.Player, PvPRecord(r.Player))); }

		[Api("/pvp/monster_recover_all")]
		JToken PvPMonsterRecoverAll(Request r) { return ReviveAll(r, PvPDeckMonsters(r.Player, PvPRecord(r.Player))); }
	}
}
