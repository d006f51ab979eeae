using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The mixing screen and the mix and sell rules the server keeps. The Lodge, whose button leads
/// here, is another job's screen, so the test enters FusionState directly after the start.
/// </summary>
public class FusionTests
{
	[Fact]
	public void TheMixScreenShowsTheSeedsAndTheMonsters()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			player.Command("click startGameButton");
			player.Command("wait 2");
			State.setState(FusionState.Instance);
			player.Command("wait 2");

			string screen = player.Dump();
			Assert.Contains("FusionNew(Clone)/numberOfSeedsHolder/numberOfSeeds label=\"" + player.Server.State.PlayerByUid(1000001).Seed + "\"", screen);
			Assert.Contains(player.Server.Log, l => l == "/v1/mix 200");
		}
	}

	/// <summary>Posts a body as the client does (form field data, the player's ZERO-UID) and returns the reply's data.</summary>
	static JToken Post(GameServer.GameServer server, GameServer.PlayerState me, string path, JObject body)
	{
		using (HttpClient http = new HttpClient())
		{
			HttpRequestMessage m = new HttpRequestMessage(HttpMethod.Post, server.Url + "/v1" + path);
			m.Headers.Add("ZERO-UID", me.Key);
			m.Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "data", body.ToString() } });
			HttpResponseMessage r = http.SendAsync(m).Result;
			JObject reply = JObject.Parse(r.Content.ReadAsStringAsync().Result);
			return r.IsSuccessStatusCode ? reply["data"] : reply["message"];
		}
	}

	[Fact]
	public void EnhanceSpendsSeedsAndTheMaterialAndSellingSkipsDeckMonsters()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			GameServer.PlayerState me = server.State.DefaultPlayer;
			JObject b = server.State.NewMonster(1, 1), material = server.State.NewMonster(6, 1);
			me.Monsters.Add(b);
			me.Monsters.Add(material);
			string baseId = (string)b["user_monster_id"], materialId = (string)material["user_monster_id"];
			JObject enhance = new JObject { ["base_user_monster_id"] = baseId, ["material_user_monster_ids"] = new JArray(materialId), ["mix_type"] = 2 };

			// Enhance costs 100 seeds a material times the base's rarity 1; Fire Claw shares the material's attribute.
			Assert.Equal(100, (int)Post(server, me, "/mix/get_cost_required", enhance)["seed_required"]);
			JToken result = Post(server, me, "/mix/enhance", enhance);
			Assert.Equal(900, me.Seed);
			Assert.Null(me.Monster(materialId));
			Assert.Equal(1, (int)result["skills"][0]["previous_skill_level"]["skill_level"]);
			Assert.True((int)me.Monster(baseId)["skills"][0]["exp"] > 0);

			me.Seed = 0;
			JObject material2 = server.State.NewMonster(1, 1);
			me.Monsters.Add(material2);
			enhance["material_user_monster_ids"] = new JArray(material2["user_monster_id"]);
			Assert.Equal("NOT_ENOUGH_SEED", (string)Post(server, me, "/mix/enhance", enhance));
			Assert.NotNull(me.Monster((string)material2["user_monster_id"]));

			// Selling: the deck's leader stays; the free monster goes for 50 seeds (rarity 1) + 10 a level.
			string deckId = (string)me.CurrentDeck["leader"];
			JObject sell = new JObject { ["user_monster_ids"] = new JArray(material2["user_monster_id"], deckId) };
			Assert.Equal(60, (int)Post(server, me, "/mix/confirm_sell", sell)["total_seeds"]);
			JToken sold = Post(server, me, "/mix/sell", sell);
			Assert.Equal(new[] { deckId }, sold["can_not_sell_list"].Select(x => (string)x));
			Assert.Equal(60, me.Seed);
			Assert.Null(me.Monster((string)material2["user_monster_id"]));
			Assert.NotNull(me.Monster(deckId));
		}
	}
}
