// Stands in for the game server's pumpkin patch: growing a crop for 1 or 8 hours on the server clock, picking its pumpkins (seeds, crystals or monsters as garden.json says) into the diary.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>The diary has a page of 8 for each of 64 kinds.</summary>
		const int GardenDiarySize = 64;

		/// <summary>The player's patch (Data["garden"], made on first use): the crop grown (PumpkinItems, order = cell) and the diary ({pumpkin_id, if_read}).</summary>
		static JObject Garden(PlayerState pl)
		{
			if (!(pl.Data["garden"] is JObject)) pl.Data["garden"] = new JObject { ["crop"] = new JArray(), ["diary"] = new JArray() };
			return (JObject)pl.Data["garden"];
		}

		/// <summary>The kind of pumpkin (garden.json "pumpkins") with an id.</summary>
		JObject PumpkinKind(int id)
		{
			JObject kind = State.Data["garden"]["pumpkins"].Children<JObject>().FirstOrDefault(k => (int)k["pumpkin_id"] == id);
			if (kind == null) throw new ApiException(400, "Unknown pumpkin_id " + id);
			return kind;
		}

		/// <summary>Seconds until the crop is ripe; 0 when ripe or when nothing grows.</summary>
		long GardenRemaining(PlayerState pl)
		{
			int hours = (int)pl.User["pumpkin"]["hours"];
			return hours <= 0 ? 0 : Math.Max(0, (long)pl.User["pumpkin"]["start_date"] + hours * 3600L - State.Now());
		}

		/// <summary>PumpkinGarden: balances, the growth, the crop once ripe and the diary of kinds picked.</summary>
		JObject GardenModel(PlayerState pl)
		{
			JObject g = Garden(pl);
			long remaining = GardenRemaining(pl);
			JArray diary = new JArray(g["diary"].Select(d =>
			{
				JObject kind = PumpkinKind((int)d["pumpkin_id"]);
				return new JObject
				{
					["pumpkin_id"] = d["pumpkin_id"], ["if_read"] = d["if_read"], ["name"] = kind["name"],
					["rarity"] = kind["rarity"], ["description"] = kind["description"], ["order"] = kind["order"]
				};
			}));
			return new JObject
			{
				["seed"] = pl.Seed, ["crystal"] = pl.Crystal, ["remaining"] = remaining, ["hours"] = pl.User["pumpkin"]["hours"],
				["completionRate"] = diary.Count * 100 / GardenDiarySize,
				["pumpkins"] = remaining > 0 ? new JArray() : g["crop"].DeepClone(),
				["diary"] = diary, ["global_stories"] = new JArray()
			};
		}

		/// <summary>Empties the patch: no crop, nothing growing.</summary>
		static void ClearGarden(PlayerState pl)
		{
			Garden(pl)["crop"] = new JArray();
			pl.User["pumpkin"] = new JObject { ["hours"] = 0, ["start_date"] = 0 };
		}

		[Api("/garden")]
		JToken GardenInfo(Request r)
		{
			return GardenModel(r.Player);
		}

		/// <summary>Plants the crop of the grow option of `time` hours: spends its seeds and draws its pumpkins by weight. The patch must be empty.</summary>
		[Api("/garden_grow")]
		JToken GardenGrow(Request r)
		{
			PlayerState pl = r.Player;
			int hours = (int?)r.Data["time"] ?? 0;
			JObject option = State.Data["garden"]["grow"].Children<JObject>().FirstOrDefault(o => (int)o["hours"] == hours);
			if (option == null) throw new ApiException(400, "Unknown grow time " + hours);
			if ((int)pl.User["pumpkin"]["hours"] > 0) throw new ApiException(400, "GARDEN_NOT_EMPTY");
			if (pl.Seed < (int)option["seed"]) throw new ApiException(400, "NOT_ENOUGH_SEED");
			pl.Seed -= (int)option["seed"];
			JArray pool = (JArray)option["pool"];
			int total = pool.Sum(p => (int)p["weight"]);
			JArray crop = new JArray();
			for (int i = 0; i < (int)option["pumpkins"]; i++)
			{
				int roll = State.Random.Next(total);
				JObject kind = PumpkinKind((int)pool.First(p => (roll -= (int)p["weight"]) < 0)["pumpkin_id"]);
				crop.Add(new JObject
				{
					["type"] = kind["type"], ["pumpkin_id"] = kind["pumpkin_id"], ["number"] = (int?)kind["number"] ?? 1, ["status"] = 1,
					["name"] = kind["name"], ["rarity"] = kind["rarity"], ["description"] = kind["description"], ["icon_url"] = "", ["order"] = i,
					["monster"] = (int)kind["type"] == 3 ? State.NewMonster((int)kind["monster_id"], (int)kind["level"]) : null
				});
			}
			Garden(pl)["crop"] = crop;
			pl.User["pumpkin"] = new JObject { ["hours"] = hours, ["start_date"] = State.Now() };
			return GardenModel(pl);
		}

		/// <summary>Picks the ripe pumpkins whose cells (order) are in `pumpkins`: seeds and crystals are added, monsters join the roster, each kind goes into the diary unread. The last one empties the patch.</summary>
		[Api("/garden_collect")]
		JToken GardenCollect(Request r)
		{
			PlayerState pl = r.Player;
			JObject g = Garden(pl);
			if (GardenRemaining(pl) > 0) throw new ApiException(400, "GARDEN_NOT_RIPE");
			JArray crop = (JArray)g["crop"], diary = (JArray)g["diary"];
			foreach (JToken cell in r.Data["pumpkins"] as JArray ?? new JArray())
			{
				JObject p = crop.Children<JObject>().FirstOrDefault(x => (int)x["order"] == (int)cell);
				if (p == null) throw new ApiException(400, "Unknown pumpkin " + cell);
				int type = (int)p["type"];
				if (type == 1) pl.Seed += (int)p["number"];
				else if (type == 2) pl.Crystal += (int)p["number"];
				else
				{
					if (pl.Monsters.Count >= (int)pl.User["max_monster_num"]) throw new ApiException(400, "NO ROOM!");
					pl.Monsters.Add(p["monster"].DeepClone());
				}
				if (!diary.Any(d => (int)d["pumpkin_id"] == (int)p["pumpkin_id"])) diary.Add(new JObject { ["pumpkin_id"] = p["pumpkin_id"], ["if_read"] = 0 });
				p.Remove();
			}
			if (crop.Count == 0) ClearGarden(pl);
			return GardenModel(pl);
		}

		/// <summary>Marks the diary entries of `pumpkin_ids` read.</summary>
		[Api("/garden_diary")]
		JToken GardenDiary(Request r)
		{
			PlayerState pl = r.Player;
			foreach (JToken id in r.Data["pumpkin_ids"] as JArray ?? new JArray())
				foreach (JToken d in Garden(pl)["diary"].Where(d => (int)d["pumpkin_id"] == (int)id)) d["if_read"] = 1;
			return GardenModel(pl);
		}

		/// <summary>Throws the crop away, growing or ripe, so a new one can be planted.</summary>
		[Api("/reset_garden")]
		JToken ResetGarden(Request r)
		{
			ClearGarden(r.Player);
			return GardenModel(r.Player);
		}
	}
}
