// Stands in for the game server's mix paths: the mix data, its seed cost, enhance, inherit, limit break and selling monsters for seeds.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		JObject Mix { get { return (JObject)State.Data["mix"]; } }

		/// <summary>FusionModel: balances, the monsters with their deck and mix flags, the limit break rules.</summary>
		[Api("/mix")]
		JToken MixData(Request r)
		{
			PlayerState pl = r.Player;
			string leader = (string)pl.CurrentDeck["leader"];
			return new JObject
			{
				["monster_num"] = pl.Monsters.Count, ["max_monster_num"] = pl.User["max_monster_num"],
				["crystal"] = pl.Crystal, ["seed"] = pl.Seed,
				["monsters"] = new JArray(pl.Monsters.Children<JObject>().Select(m =>
				{
					JObject c = (JObject)m.DeepClone();
					string id = (string)m["user_monster_id"];
					c["in_deck"] = pl.InDeck(id);
					c["is_leader"] = id == leader ? 1 : 0;
					c["limit_breakable"] = !pl.InDeck(id) && (int)m["max_level"] < (int)Mix["max_level_cap"];
					c["current_level"] = State.LevelInfo(m);
					return c;
				})),
				["limit_break_master"] = Mix["limit_break_master"].DeepClone(), ["global_stories"] = new JArray()
			};
		}

		/// <summary>The base and the material monsters a mix body names; materials must be other monsters, not in a deck.</summary>
		void MixMonsters(Request r, out JObject baseMonster, out List<JObject> materials)
		{
			PlayerState pl = r.Player;
			JObject b = pl.Monster((string)r.Data["base_user_monster_id"]);
			baseMonster = b;
			if (b == null) throw new ApiException(400, "NOT_HAVE_MATERIAL");
			IEnumerable<string> ids = r.Data["material_user_monster_ids"] is JArray a ? a.Select(x => (string)x)
				: new[] { (string)r.Data["material_user_monster_id"] };
			materials = ids.Distinct().Select(id => pl.Monster(id)).ToList();
			if (materials.Count == 0 || materials.Any(m => m == null || m == b || pl.InDeck((string)m["user_monster_id"])))
				throw new ApiException(400, "NOT_HAVE_MATERIAL");
		}

		/// <summary>Seeds a mix costs: the mix type's price a material, times the base's rarity.</summary>
		int MixCost(Request r, JObject baseMonster, List<JObject> materials)
		{
			return (int)Mix["seed_per_material"][((int?)r.Data["mix_type"] ?? 2).ToString()] * materials.Count * (int)baseMonster["rarity"];
		}

		[Api("/mix/get_cost_required")]
		JToken MixCost(Request r)
		{
			JObject b;
			List<JObject> materials;
			MixMonsters(r, out b, out materials);
			return new JObject { ["seed_required"] = MixCost(r, b, materials), ["crystal_required"] = 0 };
		}

		/// <summary>Checks the materials, charges the seeds and deletes the materials; the caller then changes the base.</summary>
		JObject ConsumeMaterials(Request r, out List<JObject> materials)
		{
			JObject b;
			MixMonsters(r, out b, out materials);
			int cost = MixCost(r, b, materials);
			if (r.Player.Seed < cost) throw new ApiException(400, "NOT_ENOUGH_SEED");
			r.Player.Seed -= cost;
			foreach (JObject m in materials) m.Remove();
			foreach (JObject s in b["skills"]) s["previous_skill_level"] = SkillLevel(s);
			b["updttime"] = State.Now();
			return b;
		}

		JObject SkillLevel(JToken s)
		{
			return new JObject { ["skill_level"] = s["skill_level"], ["next_skill_level_exp_rate"] = Math.Min(99, (int)s["exp"] * 100 / (int)s["exp_next_level"]) };
		}

		/// <summary>The base as the mix answers it, each skill with its level before and after.</summary>
		JToken MixResult(JObject b)
		{
			foreach (JObject s in b["skills"]) s["next_skill_level"] = SkillLevel(s);
			return b;
		}

		/// <summary>Enhance: each material skill sharing an attribute with a base skill gives that skill exp, raising its level.</summary>
		[Api("/mix/enhance")]
		JToken MixEnhance(Request r)
		{
			List<JObject> materials;
			JObject b = ConsumeMaterials(r, out materials);
			foreach (JObject s in b["skills"])
			{
				int gain = (int)Mix["enhance_skill_exp"] * materials.Sum(m => m["skills"].Count(x => (int)x["attribute"] == (int)s["attribute"]));
				int exp = (int)s["exp"] + gain, next = (int)s["exp_next_level"];
				s["skill_level"] = (int)s["skill_level"] + exp / next;
				s["exp"] = exp % next;
			}
			return MixResult(b);
		}

		/// <summary>Limit break: materials of the base's kind raise its max level, capped.</summary>
		[Api("/mix/limit_break")]
		JToken MixLimitBreak(Request r)
		{
			List<JObject> materials;
			JObject b = ConsumeMaterials(r, out materials);
			if (materials.Any(m => (int)m["monster_id"] != (int)b["monster_id"])) throw new ApiException(400, "CANNOT_LIMIT_BREAK");
			JObject rule = (JObject)Mix["limit_break_master"].First(x => (int)x["rarity"] == (int)b["rarity"]);
			int gain = materials.Sum(m => (int)m["max_level"] - (int)rule["init_max_level"] + (int)rule["up_max_level"]);
			int max = Math.Min((int)Mix["max_level_cap"], (int)b["max_level"] + gain);
			b["gained_max_level"] = (int)b["gained_max_level"] + max - (int)b["max_level"];
			b["max_level"] = max;
			return MixResult(b);
		}

		/// <summary>Inherit: the base's skills become the chosen ones (at most 5, from the base or the material, in order).</summary>
		[Api("/mix/inherit")]
		JToken MixInherit(Request r)
		{
			List<JObject> materials;
			JObject b = (JObject)r.Player.Monster((string)r.Data["base_user_monster_id"])?.DeepClone();
			JObject material = r.Player.Monster((string)r.Data["material_user_monster_id"]);
			JArray from = new JArray((b?["skills"] ?? new JArray()).Concat(material?["skills"] ?? new JArray()));
			List<JObject> chosen = (r.Data["skills"] as JArray ?? new JArray()).Take(5).Select(c => from.Children<JObject>().FirstOrDefault(s =>
				(int)s["skill_id"] == (int)c["skill_id"] && (string)s["user_monster_id"] == (string)c["user_monster_id"])).ToList();
			if (chosen.Count == 0 || chosen.Any(s => s == null)) throw new ApiException(400, "SELECT_5_SKILLS");
			JObject baseMonster = ConsumeMaterials(r, out materials);
			string id = (string)baseMonster["user_monster_id"];
			baseMonster["skills"] = new JArray(chosen.Select(s => { JObject c = (JObject)s.DeepClone(); c["user_monster_id"] = id; c["previous_skill_level"] = SkillLevel(c); return c; }));
			baseMonster["inheritable"] = false;
			return MixResult(baseMonster);
		}

		/// <summary>CostRequired of a sale: seeds for the monsters not in a deck, the rest refused.</summary>
		JObject SellList(Request r, out List<JObject> sell)
		{
			PlayerState pl = r.Player;
			sell = new List<JObject>();
			JArray refused = new JArray();
			foreach (string id in (r.Data["user_monster_ids"] as JArray ?? new JArray()).Select(x => (string)x).Distinct())
			{
				JObject m = pl.Monster(id);
				if (m == null || pl.InDeck(id)) refused.Add(id);
				else sell.Add(m);
			}
			int seeds = sell.Sum(m => (int)Mix["sell_seeds_by_rarity"][(string)m["rarity"]] + (int)Mix["sell_seeds_per_level"] * (int)m["level"]);
			return new JObject { ["total_seeds"] = seeds, ["sell_list"] = new JArray(sell.Select(m => m["user_monster_id"])), ["can_not_sell_list"] = refused };
		}

		[Api("/mix/confirm_sell")]
		JToken MixConfirmSell(Request r)
		{
			List<JObject> sell;
			return SellList(r, out sell);
		}

		/// <summary>Sells: removes the monsters not in a deck and adds their seeds.</summary>
		[Api("/mix/sell")]
		JToken MixSell(Request r)
		{
			List<JObject> sell;
			JObject c = SellList(r, out sell);
			foreach (JObject m in sell) m.Remove();
			r.Player.Seed += (int)c["total_seeds"];
			return c;
		}
	}
}
