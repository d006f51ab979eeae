// Stands in for the game server's lodge paths: team editing, gift box, profile and wall, collection book and avatar.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		// ---- team (ApiDeck {deck, leader, name, position, user_monster_id}) ----

		/// <summary>The caller's deck at index data.deck.</summary>
		static JObject DeckOf(Request r)
		{
			int i = (int?)r.Data["deck"] ?? -1;
			if (i < 0 || i >= r.Player.Decks.Count) throw new ApiException(400, "Unknown deck " + i);
			return (JObject)r.Player.Decks[i];
		}

		/// <summary>The slot data.position of a deck.</summary>
		static int SlotOf(Request r, JObject deck)
		{
			int p = (int?)r.Data["position"] ?? -1;
			if (p < 0 || p >= deck["monsters"].Count()) throw new ApiException(400, "Unknown position " + p);
			return p;
		}

		/// <summary>Makes the deck the current one.</summary>
		[Api("/deck_set")]
		JToken DeckSet(Request r)
		{
			JObject deck = DeckOf(r);
			foreach (JObject d in r.Player.Decks.Children<JObject>()) d["is_current"] = d == deck;
			return new JObject();
		}

		/// <summary>Makes a monster of the deck its leader.</summary>
		[Api("/deck_set_leader")]
		JToken DeckSetLeader(Request r)
		{
			JObject deck = DeckOf(r);
			string leader = (string)r.Data["leader"];
			if (string.IsNullOrEmpty(leader) || !deck["monsters"].Any(m => (string)m == leader)) throw new ApiException(400, "The leader must be in the team");
			deck["leader"] = leader;
			return new JObject();
		}

		/// <summary>Renames the deck; names are unique, whatever their case.</summary>
		[Api("/deck_change_name")]
		JToken DeckChangeName(Request r)
		{
			JObject deck = DeckOf(r);
			string name = ((string)r.Data["name"] ?? "").Trim();
			if (name.Length == 0) throw new ApiException(400, "BLANK_MESSAGE");
			if (r.Player.Decks.Any(d => d != deck && string.Equals((string)d["name"], name, StringComparison.OrdinalIgnoreCase)))
				throw new ApiException(400, "DECK_NAME_EXIST");
			deck["name"] = name;
			return new JObject();
		}

		/// <summary>Empties a slot; the leader stays.</summary>
		[Api("/deck_remove")]
		JToken DeckRemove(Request r)
		{
			JObject deck = DeckOf(r);
			int p = SlotOf(r, deck);
			if ((string)deck["monsters"][p] == (string)deck["leader"]) throw new ApiException(400, "CANNOT_REMOVE_LEADER");
			deck["monsters"][p] = "";
			return new JObject();
		}

		/// <summary>Puts one of the caller's monsters, not yet in the deck, in a slot; a team without a leader gets it as leader.</summary>
		[Api("/deck_change")]
		JToken DeckChange(Request r)
		{
			JObject deck = DeckOf(r);
			int p = SlotOf(r, deck);
			string id = (string)r.Data["user_monster_id"];
			if (r.Player.Monster(id) == null) throw new ApiException(400, "Unknown monster " + id);
			if (deck["monsters"].Any(m => (string)m == id)) throw new ApiException(400, "The monster is in the team already");
			if ((string)deck["monsters"][p] == (string)deck["leader"] || string.IsNullOrEmpty((string)deck["leader"])) deck["leader"] = id;
			deck["monsters"][p] = id;
			return new JObject();
		}

		// ---- gift box ----

		JArray Gifts(PlayerState pl) { return (JArray)pl.Data["gifts"]; }

		/// <summary>A gift as GiftItem: a monster gift shows the monster it gives.</summary>
		JObject GiftItem(PlayerState pl, JToken g)
		{
			JObject o = new JObject
			{
				["user_gift_id"] = g["user_gift_id"], ["from_uid"] = g["from_uid"], ["to_uid"] = pl.Uid, ["name"] = g["name"],
				["description"] = g["description"], ["date"] = g["date"] ?? pl.User["addtime"], ["type"] = g["type"], ["number"] = g["number"],
				["isReceived"] = false, ["pumpkin"] = g["pumpkin"]?.DeepClone()
			};
			if ((int)g["type"] == 3) o["monster"] = State.NewMonster((int)g["monster_id"], (int?)g["level"] ?? 1);
			return o;
		}

		/// <summary>The reward of a gift: its own type and number, or those of its pumpkin.</summary>
		static JToken Reward(JToken g) { return (int)g["type"] == 4 ? g["pumpkin"] : g; }

		/// <summary>GiftList: the caller's gifts with the totals of each reward.</summary>
		JObject GiftList(PlayerState pl)
		{
			JToken[] rewards = Gifts(pl).Select(Reward).ToArray();
			Func<int, int> total = t => rewards.Where(x => (int)x["type"] == t).Sum(x => (int)x["number"]);
			return new JObject
			{
				["gifts"] = new JArray(Gifts(pl).Select(g => GiftItem(pl, g))),
				["total_monsters"] = rewards.Count(x => (int)x["type"] == 3), ["total_crystals"] = total(2),
				["total_seed"] = total(1), ["total_bonus_points"] = total(5), ["global_stories"] = new JArray()
			};
		}

		/// <summary>Gives the gifts and takes them out of the box; a monster with no room left stays in the box.</summary>
		JObject Receive(PlayerState pl, JToken[] gifts)
		{
			foreach (JToken g in gifts)
			{
				JToken w = Reward(g);
				int n = (int)w["number"];
				switch ((int)w["type"])
				{
				case 1: pl.Seed += n; break;
				case 2: pl.Crystal += n; break;
				case 5: pl.BonusPoint += n; break;
				case 3:
					if (pl.Monsters.Count >= (int)pl.User["max_monster_num"]) continue;
					pl.Monsters.Add(State.NewMonster((int)w["monster_id"], (int?)w["level"] ?? 1));
					break;
				}
				g.Remove();
			}
			return GiftList(pl);
		}

		[Api("/post_box/gift")]
		JToken PostBoxGift(Request r)
		{
			return GiftList(r.Player);
		}

		/// <summary>Receives the gifts of data.user_gift_ids (those still in the box).</summary>
		[Api("/post_box/gift_receive")]
		JToken PostBoxGiftReceive(Request r)
		{
			string[] ids = (r.Data["user_gift_ids"] ?? new JArray()).Select(x => (string)x).ToArray();
			return Receive(r.Player, Gifts(r.Player).Where(g => ids.Contains((string)g["user_gift_id"])).ToArray());
		}

		[Api("/post_box/gift_receive_all")]
		JToken PostBoxGiftReceiveAll(Request r)
		{
			return Receive(r.Player, Gifts(r.Player).ToArray());
		}

		// ---- profile and wall (Feeds {comment, uid, addtime, user_wall_id, avatar, comment_uid, nickname, friend_uid, avatar_type}) ----

		static JArray Wall(PlayerState pl) { return (JArray)(pl.Data["wall"] ?? (pl.Data["wall"] = new JArray())); }

		PlayerState Owner(int uid)
		{
			PlayerState p = State.PlayerByUid(uid);
			if (p == null) throw new ApiException(400, "Unknown uid " + uid);
			return p;
		}

		/// <summary>ProfileModel of data.friend_uid: the user, the status comment, the wall newest first; friend_status as the cafe keeps it.</summary>
		[Api("/profile")]
		JToken Profile(Request r)
		{
			PlayerState p = Owner((int?)r.Data["friend_uid"] ?? r.Player.Uid);
			JObject u = p.ToUserModel();
			u["comment"] = p.Data["comment"] ?? "";
			u["friend_status"] = FriendStatus(r.Player, p);
			u["feeds"] = Wall(p).DeepClone();
			u["num_posts"] = Wall(p).Count;
			return u;
		}

		/// <summary>Sets the caller's status comment.</summary>
		[Api("/profile/comment")]
		JToken ProfileComment(Request r)
		{
			string comment = ((string)r.Data["comment"] ?? "").Trim();
			if (comment.Length == 0) throw new ApiException(400, "BLANK_MESSAGE");
			r.Player.Data["comment"] = comment;
			return new JObject { ["comment"] = comment };
		}

		/// <summary>Posts data.comment on the wall of data.friend_uid, newest first; answers the post.</summary>
		[Api("/profile/wall")]
		JToken ProfileWall(Request r)
		{
			string comment = ((string)r.Data["comment"] ?? "").Trim();
			if (comment.Length == 0) throw new ApiException(400, "BLANK_MESSAGE");
			PlayerState owner = Owner((int?)r.Data["friend_uid"] ?? r.Player.Uid);
			JObject author = r.Player.ToUserModel();
			JObject post = new JObject
			{
				["comment"] = comment, ["uid"] = owner.Uid, ["friend_uid"] = owner.Uid, ["user_wall_id"] = State.NewId(),
				["addtime"] = DateTimeOffset.FromUnixTimeSeconds(State.Now()).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff"),
				["comment_uid"] = r.Player.Uid, ["nickname"] = author["nickname"], ["avatar"] = author["avatar"], ["avatar_type"] = author["avatar_type"]
			};
			Wall(owner).Insert(0, post);
			return post;
		}

		/// <summary>Removes the post data.user_wall_id; only the wall's owner or the post's author may.</summary>
		[Api("/profile/wall_remove")]
		JToken ProfileWallRemove(Request r)
		{
			string id = (string)r.Data["user_wall_id"];
			JToken post = State.Players.Values.SelectMany(Wall).FirstOrDefault(x => (string)x["user_wall_id"] == id);
			if (post == null) throw new ApiException(400, "Unknown post " + id);
			if ((int)post["uid"] != r.Player.Uid && (int)post["comment_uid"] != r.Player.Uid) throw new ApiException(403, "Only the wall's owner or the author may remove a post");
			post.Remove();
			return new JObject();
		}

		/// <summary>AvatarSelection: the caller shows the leader monster (0) or the Facebook picture (1).</summary>
		[Api("/profile/change_avatar")]
		JToken ProfileChangeAvatar(Request r)
		{
			int type = (int?)r.Data["avatar_type"] ?? 0;
			if (type != 0 && type != 1) throw new ApiException(400, "Unknown avatar_type " + type);
			r.Player.User["avatar_type"] = type;
			JObject u = r.Player.ToUserModel();
			return new JObject { ["avatar_type"] = type, ["avatar"] = u["avatar"], ["avatar_profile"] = u["avatar_profile"] };
		}

		// ---- collection book ----

		/// <summary>MonsterCollectionModel: every master monster, active when the caller has one.</summary>
		[Api("/collection/monsters")]
		JToken CollectionMonsters(Request r)
		{
			JArray list = new JArray(State.Data["monsters"].Select(m =>
			{
				JObject c = State.NewMonster((int)m["monster_id"], 1);
				c["user_monster_id"] = "";
				c["active"] = r.Player.Monsters.Any(x => (int)x["monster_id"] == (int)m["monster_id"]) ? 1 : 0;
				return c;
			}));
			return new JObject
			{
				["total_monsters"] = list.Count, ["total_active"] = list.Count(c => (int)c["active"] == 1),
				["monsters"] = list, ["global_stories"] = new JArray()
			};
		}

		/// <summary>SkillCollectionModel: every master skill, active when a monster of the caller's has it.</summary>
		[Api("/collection/skills")]
		JToken CollectionSkills(Request r)
		{
			JArray list = new JArray(State.Data["skills"].Select(s =>
			{
				JObject c = (JObject)s.DeepClone();
				c["active"] = r.Player.Monsters.Any(m => m["skills"].Any(k => (int)k["skill_id"] == (int)s["skill_id"])) ? 1 : 0;
				return c;
			}));
			return new JObject { ["total_skills"] = list.Count, ["total_active"] = list.Count(c => (int)c["active"] == 1), ["skills"] = list };
		}
	}
}
