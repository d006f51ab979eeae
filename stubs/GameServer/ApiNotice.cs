// Stands in for the game server's notice acknowledgements, the daily login bonus and the market's breaking news.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>The caller's record of one notice (if_read, show_popup), made on first use.</summary>
		static JObject NoticeRecord(PlayerState pl, JToken newsId)
		{
			JObject seen = (JObject)pl.Data["notices"];
			string id = (string)newsId;
			return (JObject)seen[id] ?? (JObject)(seen[id] = new JObject());
		}

		/// <summary>The popups of news_ids were acknowledged: they pop up no more. Answers the Announcement.</summary>
		[Api("/notice/news_popup")]
		JToken NoticeNewsPopup(Request r)
		{
			foreach (JToken id in r.Data["news_ids"] ?? new JArray())
				NoticeRecord(r.Player, id)["show_popup"] = 0;
			return NoticeNews(r);
		}

		/// <summary>The notices of news_ids were read. Answers the caller's GiftList.</summary>
		[Api("/notice/news_status")]
		JToken NoticeNewsStatus(Request r)
		{
			foreach (JToken id in r.Data["news_ids"] ?? new JArray())
				NoticeRecord(r.Player, id)["if_read"] = 1;
			return new JObject { ["gifts"] = r.Player.Data["gifts"]?.DeepClone() ?? new JArray() };
		}

		/// <summary>BreakingNewsModel {monsters}: the three newest monsters any player hatched by a market draw,
		/// each with its owner's nickname and avatar.</summary>
		[Api("/market/newest_gacha_monsters")]
		JToken NewestGachaMonsters(Request r)
		{
			var won = State.Players.Values.SelectMany(pl => pl.Monsters.Children<JObject>()
				.Where(m => pl.Data["hatched"].Any(id => (string)id == (string)m["user_monster_id"]))
				.Select(m => new { pl, m }));
			return new JObject
			{
				["monsters"] = new JArray(won.OrderByDescending(x => (long)x.m["addtime"]).ThenByDescending(x => (string)x.m["user_monster_id"]).Take(3)
					.Select(x =>
					{
						JObject m = (JObject)x.m.DeepClone();
						JObject leader = x.pl.Monster((string)x.pl.CurrentDeck["leader"]);
						m["nickname"] = x.pl.User["nickname"];
						m["avatar_type"] = x.pl.User["avatar_type"];
						m["avatar"] = leader == null ? "" : ((int)leader["monster_id"]).ToString();
						return m;
					}))
			};
		}

		/// <summary>The daily login bonus, for /user: the first call of a (UTC) day counts a login, grants that day's reward of
		/// login_bonus.json (crystal, seed, monster) and shows the popup; later calls that day answer the same bonus unshown.</summary>
		void GrantLoginBonus(PlayerState pl)
		{
			JObject data = (JObject)State.Data["login_bonus"];
			JObject rec = (JObject)pl.Data["login_bonus"] ?? (JObject)(pl.Data["login_bonus"] = new JObject { ["last_day"] = -1, ["logins"] = 0 });
			long today = State.Now() / 86400;
			bool show = (long)rec["last_day"] != today;
			if (show)
			{
				rec["last_day"] = today;
				rec["logins"] = (int)rec["logins"] + 1;
			}
			int day = ((int)rec["logins"] - 1) % (int)data["cycle_days"] + 1;
			JObject reward = data["rewards"].Children<JObject>().FirstOrDefault(x => (int)x["login_num"] == day);
			if (show && reward != null)
			{
				pl.Crystal += (int)reward["crystal"];
				pl.Seed += (int)reward["seed"];
				pl.Monsters.Add(State.NewMonster((int)reward["monster_id"], 1));
			}
			JObject share = (JObject)data["share"].DeepClone();
			share["message"] = string.Format((string)share["message"], day);
			pl.User["login_bonus"] = new JObject
			{
				["day"] = day, ["show"] = show, ["share_data"] = share,
				["rewards"] = new JArray(data["rewards"].Select(x =>
				{
					JObject m = State.Get("monsters", "monster_id", (int)x["monster_id"]);
					return new JObject
					{
						["login_num"] = x["login_num"], ["crystal"] = x["crystal"], ["seed"] = x["seed"],
						["monster"] = new JObject { ["monster_id"] = m["monster_id"], ["size"] = m["size"], ["name"] = m["name"] }
					};
				}))
			};
		}
	}
}
