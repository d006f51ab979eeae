// Stands in for the game server's notice, tutorial, mission and analytics paths.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>Announcement {news}: the notices, newest first, with the caller's if_read and show_popup.</summary>
		[Api("/notice/news")]
		JToken NoticeNews(Request r)
		{
			JObject seen = (JObject)r.Player.Data["notices"];
			return new JObject
			{
				["news"] = new JArray(State.Data["news"].OrderByDescending(n => (int)n["date"]).Select(n => new JObject
				{
					["news_id"] = n["news_id"], ["title"] = n["title"], ["content"] = n["content"], ["date"] = n["date"],
					["if_read"] = (int?)seen[(string)n["news_id"]]?["if_read"] ?? 0,
					["show_popup"] = (int?)seen[(string)n["news_id"]]?["show_popup"] ?? (int)n["show_popup"]
				}))
			};
		}

		JObject TutorialPlace(int placeId)
		{
			JObject p = State.Data["tutorial"]["places"].Children<JObject>().FirstOrDefault(x => (int)x["place_id"] == placeId);
			if (p == null) throw new ApiException(400, "Unknown place_id " + placeId);
			return p;
		}

		/// <summary>Place {place_id, next_place_id, steps, place_data, is_complete} of the master place for the caller.</summary>
		JObject PlaceModel(PlayerState pl, JObject p)
		{
			int[] ids = p["steps"].Select(s => (int)s).ToArray();
			JObject stories = (JObject)p["stories"] ?? new JObject(), opens = (JObject)p["opens"] ?? new JObject();
			int id = (int)p["place_id"];
			return new JObject
			{
				["place_id"] = id, ["next_place_id"] = p["next_place_id"], ["place_datas"] = new JArray(),
				["place_data"] = PlaceData(pl, id),
				["is_complete"] = pl.Tutorial["complete_place_ids"].Any(x => (int)x == id),
				["steps"] = new JArray(ids.Select((s, i) => new JObject
				{
					["step_id"] = s, ["next_step_id"] = i + 1 < ids.Length ? ids[i + 1] : 0,
					["open_place_ids"] = opens[s.ToString()] ?? new JArray(), ["global_story"] = stories[s.ToString()] ?? new JArray()
				}))
			};
		}

		/// <summary>The place's data as a JSON string: the home menu's unlock flags, the cafe's friend count.</summary>
		string PlaceData(PlayerState pl, int placeId)
		{
			switch (placeId)
			{
				case 16:
					JObject unlock = new JObject();
					foreach (JProperty u in ((JObject)State.Data["tutorial"]["unlocks"]).Properties())
						unlock[u.Name] = u.Value.Any(x => pl.Tutorial["opening_place_ids"].Any(o => (int)o == (int)x)) ? 1 : 0;
					return unlock.ToString(Newtonsoft.Json.Formatting.None);
				case 6:
					return new JObject { ["num_friend"] = pl.User["friend_num"] }.ToString(Newtonsoft.Json.Formatting.None);
			}
			return null;
		}

		/// <summary>TutorialModel with the asked place; entering an open, unfinished place with steps makes it the current one at its first step.</summary>
		[Api("/tutorial/place")]
		JToken TutorialPlaceApi(Request r)
		{
			PlayerState pl = r.Player;
			JObject p = TutorialPlace((int?)r.Data["place_id"] ?? 0), t = pl.Tutorial;
			int id = (int)p["place_id"];
			bool complete = t["complete_place_ids"].Any(x => (int)x == id), open = t["opening_place_ids"].Any(x => (int)x == id);
			if ((int)t["tutorial_status"] == 0 && !complete && open && p["steps"].Any() && (int)t["current_place_id"] != id)
			{
				t["current_place_id"] = id;
				t["current_step_id"] = p["steps"][0];
				t["is_last_step"] = false;
			}
			return pl.TutorialModel(PlaceModel(pl, p));
		}

		/// <summary>Records a step: it opens the places of the steps up to it; the place's last step completes it and moves on to the next place
		/// (none left: the tutorial ends, tutorial_status 1).</summary>
		[Api("/tutorial/mark")]
		JToken TutorialMark(Request r)
		{
			PlayerState pl = r.Player;
			JObject p = TutorialPlace((int?)r.Data["place_id"] ?? 0), t = pl.Tutorial;
			int id = (int)p["place_id"], step = (int?)r.Data["step_id"] ?? 0;
			JArray complete = (JArray)t["complete_place_ids"], opening = (JArray)t["opening_place_ids"];
			if (!complete.Any(x => (int)x == id))
			{
				int[] ids = p["steps"].Select(s => (int)s).ToArray();
				foreach (int s in ids.Where(s => s <= step))
					foreach (JToken o in (JArray)p["opens"]?[s.ToString()] ?? new JArray())
						if (!opening.Any(x => (int)x == (int)o)) opening.Add((int)o);
				t["current_place_id"] = id;
				t["current_step_id"] = step;
				t["is_last_step"] = ids.Length == 0 || step >= ids.Last();
				if ((bool)t["is_last_step"])
				{
					complete.Add(id);
					int next = (int)p["next_place_id"];
					JObject np = next == 0 ? null : TutorialPlace(next);
					if (np != null && !opening.Any(x => (int)x == next)) opening.Add(next);
					t["current_place_id"] = next;
					t["current_step_id"] = np != null && np["steps"].Any() ? np["steps"][0] : 0;
					if (np == null) t["tutorial_status"] = 1;
				}
			}
			return pl.TutorialModel(PlaceModel(pl, p));
		}

		/// <summary>MissionApi {global_stories}: the caller's unseen mission stories of the asked categories; the first (the one the client plays) becomes seen.</summary>
		[Api("/mission")]
		JToken Mission(Request r)
		{
			JArray seen = (JArray)r.Player.Data["missions_seen"];
			int[] cats = (r.Data["mission_categories"] ?? new JArray()).Select(c => (int)c).ToArray();
			JObject[] found = State.Data["missions"].Children<JObject>()
				.Where(m => cats.Contains((int)m["category"]) && !seen.Any(s => (int)s == (int)m["mission_id"])).ToArray();
			if (found.Length > 0) seen.Add(found[0]["mission_id"]);
			return new JObject { ["global_stories"] = new JArray(found.Select(m => m["global_story"].DeepClone())) };
		}

		/// <summary>Analytics (AnalyticAPI posts here, outside /v1): records the event.</summary>
		[Api("/analytic/api/logEvents")]
		JToken AnalyticEvents(Request r)
		{
			JObject e = r.Data;
			if (string.IsNullOrEmpty((string)e["eventName"])) throw new ApiException(400, "eventName is required");
			State.AnalyticEvents.Add(e);
			return new JObject { ["received"] = State.AnalyticEvents.Count };
		}
	}
}
