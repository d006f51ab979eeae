// Stands in for the game server's farmer market: the offers, the posters read, and the gacha that spends crystals or points for monsters drawn from market.json.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>The poster ids the player has read (Data["posters_read"], made on first use).</summary>
		static JArray PostersRead(PlayerState pl)
		{
			if (!(pl.Data["posters_read"] is JArray)) pl.Data["posters_read"] = new JArray();
			return (JArray)pl.Data["posters_read"];
		}

		/// <summary>FarmerMarketModel: balances, the offers and the posters with the player's read flags.</summary>
		[Api("/market")]
		JToken Market(Request r)
		{
			PlayerState pl = r.Player;
			JArray read = PostersRead(pl);
			return new JObject
			{
				["crystal"] = pl.Crystal, ["bonus_point"] = pl.BonusPoint,
				["items"] = State.Data["market"]["items"].DeepClone(),
				["posters"] = new JArray(State.Data["market"]["posters"].Select(p => new JObject
				{
					["poster_id"] = p["poster_id"], ["if_read"] = read.Any(x => (int)x == (int)p["poster_id"]) ? 1 : 0
				})),
				["global_stories"] = new JArray()
			};
		}

		/// <summary>Marks the posters named in poster_ids read.</summary>
		[Api("/market/view_poster")]
		JToken MarketViewPoster(Request r)
		{
			JArray read = PostersRead(r.Player);
			foreach (JToken id in r.Data["poster_ids"] as JArray ?? new JArray())
				if (!read.Any(x => (int)x == (int)id) && State.Data["market"]["posters"].Any(p => (int)p["poster_id"] == (int)id)) read.Add((int)id);
			return new JObject();
		}

		/// <summary>Charges the offer's price (701 short of crystals, 702 of points) and adds `amount` monsters drawn by weight from its gacha.</summary>
		[Api("/market/gacha")]
		JToken MarketGacha(Request r)
		{
			PlayerState pl = r.Player;
			int marketId = (int?)r.Data["market_id"] ?? 0;
			JObject item = State.Data["market"]["items"].Children<JObject>().FirstOrDefault(i => (int)i["market_id"] == marketId);
			if (item == null) throw new ApiException(400, "Unknown market_id " + marketId);
			int price = (int)item["price"], amount = (int)item["amount"];
			if ((int)item["cost_type"] == 2)
			{
				if (pl.Crystal < price) throw new ApiException(400, "NOT_ENOUGH_CRYSTAL", 701);
				pl.Crystal -= price;
				pl.User["use_crystal_num"] = (int)pl.User["use_crystal_num"] + price;
			}
			else
			{
				if (pl.BonusPoint < price) throw new ApiException(400, "NOT_ENOUGH_BONUS_POINT", 702);
				pl.BonusPoint -= price;
			}
			if (pl.Monsters.Count + amount > (int)pl.User["max_monster_num"]) throw new ApiException(400, "NO ROOM!");
			JArray pool = (JArray)State.Data["market"]["gachas"].First(g => (int)g["gacha_id"] == (int)item["gacha_id"])["monsters"];
			int total = pool.Sum(m => (int)m["weight"]);
			JArray drawn = new JArray();
			for (int i = 0; i < amount; i++)
			{
				int roll = State.Random.Next(total);
				JToken pick = pool.First(m => (roll -= (int)m["weight"]) < 0);
				JObject monster = State.NewMonster((int)pick["monster_id"], (int)pick["level"]);
				pl.Monsters.Add(monster);
				((JArray)pl.Data["hatched"]).Add(monster["user_monster_id"]);
				drawn.Add(monster.DeepClone());
			}
			return new JObject
			{
				["monsters"] = drawn,
				["share_data"] = new JObject { ["caption"] = item["name"], ["message"] = "I hatched " + string.Join(", ", drawn.Select(m => (string)m["name"])) + "!", ["link"] = Url + "/store", ["image"] = "" }
			};
		}
	}
}
