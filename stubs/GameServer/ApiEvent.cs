// Stands in for the game server's candy-hunting event: its schedule (data/event.json), its area on the area map, the player's candy points and rewards.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		JObject Event { get { return (JObject)State.Data["event"]; } }

		/// <summary>Whether an area is the event's (its stages and dungeons are the event's).</summary>
		bool IsEventArea(int areaId) { return Event != null && (int)Event["area"]["area_id"] == areaId; }

		/// <summary>The event is on while start &lt;= now &lt; end (unix seconds).</summary>
		public static bool EventOn(ServerState state)
		{
			JToken e = state.Data["event"];
			long now = state.Now();
			return e != null && (long)e["start"] <= now && now < (long)e["end"];
		}

		/// <summary>The event's area (OPEN|ACTIVE) while the event is on; none otherwise.</summary>
		JObject[] EventAreas()
		{
			if (!EventOn(State)) return new JObject[0];
			return new[] { new JObject { ["area_id"] = Event["area"]["area_id"], ["name"] = Event["area"]["name"], ["status"] = 0x06 } };
		}

		/// <summary>The caller's event record {point, received (reward indexes)}, made on first use.</summary>
		JObject EventRecord(PlayerState pl)
		{
			if (pl.Data["event"] == null) pl.Data["event"] = new JObject { ["point"] = 0, ["received"] = new JArray() };
			return (JObject)pl.Data["event"];
		}

		/// <summary>EventInfo: the caller's points, the points to the next reward, the news pages, the friend bonus and the rewards reached but not received.</summary>
		JObject EventInfo(PlayerState pl)
		{
			JObject rec = EventRecord(pl);
			int point = (int)rec["point"];
			JObject[] rewards = Event["rewards"].Children<JObject>().ToArray();
			JObject next = rewards.FirstOrDefault(x => (int)x["point"] > point);
			return new JObject
			{
				["event_point"] = point, ["event_remain_point"] = next == null ? 0 : (int)next["point"] - point,
				["event_page_num"] = Event["news_pages"], ["event_friend_bonus_rate"] = Event["friend_bonus_rate"],
				["event_rewards"] = new JArray(rewards.Where((x, i) => (int)x["point"] <= point && !rec["received"].Any(v => (int)v == i))
					.Select(x => new JObject { ["pumpkin_type"] = x["pumpkin_type"], ["seed"] = x["seed"], ["crystal"] = x["crystal"], ["event_point"] = x["event_point"] })),
				["event_complete_rewards"] = new JArray()
			};
		}

		/// <summary>Refuses event paths when the event is off (10000 INVALID_EVENT_TIME).</summary>
		void CheckEvent()
		{
			if (!EventOn(State)) throw new ApiException(400, "INVALID_EVENT_TIME", 10000);
		}

		/// <summary>EventInfo of the caller; asking for it joins the event (event_status 1).</summary>
		[Api("/info")]
		JToken EventInfoApi(Request r)
		{
			CheckEvent();
			if (r.Player.User["event_data"] is JObject d) d["event_status"] = 1;
			return EventInfo(r.Player);
		}

		/// <summary>Gives the rewards reached and not yet received (seeds and crystals to the caller) and answers the EventInfo that lists them.</summary>
		[Api("/reward")]
		JToken EventReward(Request r)
		{
			CheckEvent();
			PlayerState pl = r.Player;
			JObject info = EventInfo(pl), rec = EventRecord(pl);
			JObject[] rewards = Event["rewards"].Children<JObject>().ToArray();
			for (int i = 0; i < rewards.Length; i++)
			{
				if ((int)rewards[i]["point"] > (int)rec["point"] || rec["received"].Any(v => (int)v == i)) continue;
				pl.Seed += (int)rewards[i]["seed"];
				pl.Crystal += (int)rewards[i]["crystal"];
				((JArray)rec["received"]).Add(i);
			}
			return info;
		}
	}
}
