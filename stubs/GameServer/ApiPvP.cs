// Stands in for the game server's fright club (PvP) paths: the weekly arena page, registration, the PvP deck, opponents, fights, their results and the leaderboard.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		JObject PvP { get { return (JObject)State.Data["pvp"]; } }

		long SeasonWeek { get { return PvP["season"]["phases"].Sum(p => (long)p["seconds"]); } }

		/// <summary>The season (week) number now, counted from the schedule's start.</summary>
		long SeasonNumber()
		{
			return (long)Math.Floor((State.Now() - (long)PvP["season"]["start"]) / (double)SeasonWeek);
		}

		/// <summary>The phase now (1 team page, 2 pre-battle, 3 battle) and the seconds left in it.</summary>
		int Phase(out int remaining)
		{
			long t = ((State.Now() - (long)PvP["season"]["start"]) % SeasonWeek + SeasonWeek) % SeasonWeek;
			foreach (JToken p in PvP["season"]["phases"])
			{
				if (t < (long)p["seconds"])
				{
					remaining = (int)((long)p["seconds"] - t);
					return (int)p["status"];
				}
				t -= (long)p["seconds"];
			}
			throw new InvalidOperationException("pvp.json: empty season");
		}

		int Phase() { int remaining; return Phase(out remaining); }

		/// <summary>The player's record of this season, made (or begun anew when a new season started) on first use.</summary>
		JObject PvPRecord(PlayerState pl)
		{
			JObject rec = pl.Data["pvp"] as JObject;
			if (rec == null || (long)rec["season"] != SeasonNumber())
			{
				rec = new JObject
				{
					["season"] = SeasonNumber(), ["ever_registered"] = rec != null && (bool)rec["ever_registered"],
					["registered"] = false, ["arena_id"] = 0, ["deck_id"] = -1, ["deck"] = new JArray(), ["leader"] = "",
					["vp"] = 0, ["win_num"] = 0, ["lose_num"] = 0, ["combo_count"] = 0, ["time_combo"] = 0,
					["opponents"] = new JArray(), ["fight"] = null
				};
				pl.Data["pvp"] = rec;
			}
			return rec;
		}

		/// <summary>The arena a body names; with none, the caller's arena, else the first one.</summary>
		JObject Arena(Request r)
		{
			int id = (int?)r.Data["arena_id"] ?? 0;
			if (id <= 0) id = (int)PvPRecord(r.Player)["arena_id"];
			if (id <= 0) return (JObject)PvP["arenas"][0];
			JObject arena = PvP["arenas"].Children<JObject>().FirstOrDefault(a => (int)a["arena_id"] == id);
			if (arena == null) throw new ApiException(400, "Unknown arena " + id);
			return arena;
		}

		static bool RegisteredIn(JObject rec, JObject arena)
		{
			return (bool)rec["registered"] && (int)rec["arena_id"] == (int)arena["arena_id"];
		}

		/// <summary>Locks the user's deck at deckIndex in as the PvP deck: its monsters and leader as they are now.</summary>
		static void SetPvPDeck(PlayerState pl, JObject rec, int deckIndex)
		{
			if (deckIndex < 0 || deckIndex >= pl.Decks.Count) throw new ApiException(400, "Unknown deck " + deckIndex);
			JObject deck = (JObject)pl.Decks[deckIndex];
			rec["deck_id"] = deckIndex;
			rec["deck"] = new JArray(deck["monsters"].Where(x => !string.IsNullOrEmpty((string)x)));
			rec["leader"] = deck["leader"];
		}

		/// <summary>The PvP deck as MonsterStats: the player's monsters of the locked deck, as they are now, the leader marked.</summary>
		JArray PvPDeckMonsters(PlayerState pl, JObject rec)
		{
			JArray deck = new JArray();
			foreach (JToken id in rec["deck"])
			{
				JObject m = pl.Monster((string)id);
				if (m == null) continue;
				JObject c = (JObject)m.DeepClone();
				c["is_leader"] = (string)id == (string)rec["leader"] ? 1 : 0;
				c["in_deck"] = true;
				c["current_level"] = State.LevelInfo(m);
				deck.Add(c);
			}
			return deck;
		}

		/// <summary>An opponent's fighting deck: another player's PvP deck, or a seeded opponent's monsters from pvp.json.</summary>
		JArray OpponentDeck(int uid, out string name, out int vp)
		{
			PlayerState other = State.PlayerByUid(uid);
			if (other != null)
			{
				JObject rec = PvPRecord(other);
				name = (string)other.User["nickname"];
				vp = (int)rec["vp"];
				return PvPDeckMonsters(other, rec);
			}
			JObject seeded = PvP["opponents"].Children<JObject>().FirstOrDefault(o => (int)o["uid"] == uid);
			if (seeded == null) throw new ApiException(400, "Unknown opponent " + uid);
			name = (string)seeded["name"];
			vp = (int)seeded["vp"];
			JArray deck = new JArray(seeded["monsters"].Select(m => State.NewMonster((int)m["monster_id"], (int)m["level"])));
			deck[(int)seeded["leader"]]["is_leader"] = 1;
			return deck;
		}

		/// <summary>The VP a win over the opponent at a place of the list earns before the combo: vp_per_star a star, and
		/// the stars go by twos (places 0-1 one star, 2-3 two, 4-5 three).</summary>
		int Reward(int index)
		{
			return (int)PvP["vp_per_star"] * (index / 2 + 1);
		}

		/// <summary>PvPOpponentModel of an opponent at a place of the list: name, the VP a win earns, average strength and
		/// the monsters' heads.</summary>
		JObject OpponentModel(int uid, int index)
		{
			string name;
			int vp;
			JArray deck = OpponentDeck(uid, out name, out vp);
			return new JObject
			{
				["uid"] = uid, ["name"] = name, ["vp"] = Reward(index),
				["avg_strength"] = deck.Count == 0 ? 0 : (int)deck.Average(m => (int)m["strength"]),
				["monsters"] = new JArray(deck.Select(m => new JObject
				{
					["monster_id"] = m["monster_id"], ["is_leader"] = (int)m["is_leader"] != 0, ["name"] = m["name"], ["level"] = m["level"]
				}))
			};
		}

		/// <summary>Everyone fighting in an arena this season: registered players with a deck, and the arena's seeded opponents.
		/// Each entry: uid, name, vp, monster ids; the player's own entry is flagged.</summary>
		List<JObject> Entrants(JObject arena)
		{
			List<JObject> all = new List<JObject>();
			foreach (PlayerState p in State.Players.Values)
			{
				JObject rec = PvPRecord(p);
				if (!RegisteredIn(rec, arena) || ((JArray)rec["deck"]).Count == 0) continue;
				all.Add(new JObject
				{
					["uid"] = p.Uid, ["name"] = p.User["nickname"], ["vp"] = rec["vp"],
					["monsters"] = new JArray(PvPDeckMonsters(p, rec).Select(m => m["monster_id"]))
				});
			}
			foreach (JObject o in PvP["opponents"].Children<JObject>().Where(o => (int)o["arena_id"] == (int)arena["arena_id"]))
				all.Add(new JObject { ["uid"] = o["uid"], ["name"] = o["name"], ["vp"] = o["vp"], ["monsters"] = new JArray(o["monsters"].Select(m => m["monster_id"])) });
			return all.OrderByDescending(e => (int)e["vp"]).ThenBy(e => (int)e["uid"]).ToList();
		}

		/// <summary>The player's place on the arena's board (1 is first), or 0 when not in it.</summary>
		int Ranking(PlayerState pl, JObject arena)
		{
			return Entrants(arena).FindIndex(e => (int)e["uid"] == pl.Uid) + 1;
		}

		/// <summary>Picks a new list of opponents from the arena's other entrants, weakest first (the list's place gives the stars).</summary>
		void PickOpponents(PlayerState pl, JObject rec, JObject arena)
		{
			List<int> pool = Entrants(arena).Select(e => (int)e["uid"]).Where(uid => uid != pl.Uid).ToList();
			List<int> picked = pool.OrderBy(x => State.Random.Next()).Take((int)PvP["opponents_per_list"]).ToList();
			rec["opponents"] = new JArray(picked.Select(uid => OpponentModel(uid, 0)).OrderBy(o => (int)o["avg_strength"]).Select(o => o["uid"]));
		}

		/// <summary>The combo still running: the wins in a row whose last came less than combo_seconds ago.</summary>
		int LiveCombo(JObject rec)
		{
			return State.Now() - (long)rec["time_combo"] < (long)PvP["combo_seconds"] ? (int)rec["combo_count"] : 0;
		}

		/// <summary>PvPMainPageModel: the phase and its countdown, the arena, the caller's registration, deck, score and, in
		/// the battle phase, the opponents.</summary>
		JObject PvPPage(Request r)
		{
			PlayerState pl = r.Player;
			JObject rec = PvPRecord(pl);
			JObject arena = Arena(r);
			int remaining;
			int phase = Phase(out remaining);
			bool registered = RegisteredIn(rec, arena);
			if (phase == 3 && registered && ((JArray)rec["opponents"]).Count == 0) PickOpponents(pl, rec, arena);
			int combo = LiveCombo(rec);
			return new JObject
			{
				["status"] = phase, ["remaining_time"] = remaining, ["time"] = State.Now(),
				["is_first_time"] = !(bool)rec["ever_registered"], ["is_registration_arena"] = registered,
				["arena"] = arena.DeepClone(), ["deck_id"] = rec["deck_id"], ["deck"] = registered ? PvPDeckMonsters(pl, rec) : new JArray(),
				["vp"] = rec["vp"], ["rank"] = registered ? Ranking(pl, arena) : 0, ["win_num"] = rec["win_num"], ["lose_num"] = rec["lose_num"],
				["opponents"] = new JArray(phase == 3 && registered ? rec["opponents"].Select((uid, i) => OpponentModel((int)uid, i)) : new JObject[0]),
				["combo_count"] = combo, ["time_combo"] = rec["time_combo"], ["remaining_combo_time"] = combo > 0 ? PvP["combo_seconds"] : 0,
				["global_stories"] = new JArray()
			};
		}

		[Api("/pvp/top")]
		JToken PvPTop(Request r)
		{
			return PvPPage(r);
		}

		/// <summary>Registers the caller in the arena for this season (team page phase only), with the current deck as PvP deck
		/// unless one was chosen; the home screen's PvP info then names the arena.</summary>
		[Api("/pvp/change_arena")]
		JToken PvPChangeArena(Request r)
		{
			int remaining;
			if (Phase(out remaining) != 1) throw new ApiException(400, "Registration is over for this week.");
			JObject rec = PvPRecord(r.Player);
			JObject arena = Arena(r);
			rec["registered"] = true;
			rec["ever_registered"] = true;
			rec["arena_id"] = arena["arena_id"];
			if ((int)rec["deck_id"] < 0) SetPvPDeck(r.Player, rec, r.Player.Decks.IndexOf(r.Player.CurrentDeck));
			r.Player.User["pvp"] = new JObject
			{
				["arena_id"] = arena["arena_id"], ["arena_name"] = arena["name"], ["status"] = 1, ["remaining_time"] = remaining, ["time"] = State.Now()
			};
			return PvPPage(r);
		}

		/// <summary>Makes the user's deck at deck_id the PvP deck (team page phase, registered only).</summary>
		[Api("/pvp/change_deck")]
		JToken PvPChangeDeck(Request r)
		{
			JObject rec = PvPRecord(r.Player);
			if (Phase() != 1 || !RegisteredIn(rec, Arena(r))) throw new ApiException(400, "The team can be changed only on the team page of your arena.");
			SetPvPDeck(r.Player, rec, (int?)r.Data["deck_id"] ?? -1);
			return PvPPage(r);
		}

		/// <summary>A new list of opponents (battle phase, registered only).</summary>
		[Api("/pvp/refresh")]
		JToken PvPRefresh(Request r)
		{
			JObject rec = PvPRecord(r.Player);
			JObject arena = Arena(r);
			if (Phase() != 3 || !RegisteredIn(rec, arena)) throw new ApiException(400, "There is no battle in your arena now.");
			PickOpponents(r.Player, rec, arena);
			return PvPPage(r);
		}

		/// <summary>PvPFightModel: the caller's PvP deck against the listed opponent's (uid); the fight, with the reward its
		/// place on the list earns, stays open until saved or escaped.</summary>
		[Api("/pvp/register_battle")]
		JToken PvPRegisterBattle(Request r)
		{
			JObject rec = PvPRecord(r.Player);
			int uid = (int?)r.Data["uid"] ?? 0;
			if (Phase() != 3 || !RegisteredIn(rec, Arena(r))) throw new ApiException(400, "There is no battle in your arena now.");
			if (!rec["opponents"].Any(x => (int)x == uid)) throw new ApiException(400, "This opponent is not on your list.");
			string name;
			int vp;
			JArray opponentDeck = OpponentDeck(uid, out name, out vp);
			rec["fight"] = new JObject { ["uid"] = uid, ["reward"] = Reward(rec["opponents"].Select(x => (int)x).ToList().IndexOf(uid)) };
			return new JObject { ["deck"] = PvPDeckMonsters(r.Player, rec), ["opponent_deck"] = opponentDeck };
		}

		/// <summary>Ends the open fight. A win earns the fight's reward times the combo rate (1 + 0.1 a win in a row, at
		/// most 2) and goes on with the combo; a loss ends the combo.</summary>
		void EndFight(Request r, bool win)
		{
			JObject rec = PvPRecord(r.Player);
			if (rec["fight"].Type == JTokenType.Null) throw new ApiException(400, "There is no fight to end.");
			int reward = (int)rec["fight"]["reward"];
			rec["fight"] = null;
			if (win)
			{
				int combo = LiveCombo(rec);
				rec["vp"] = (int)rec["vp"] + (int)Math.Round(reward * Math.Min(1 + combo * 0.1, 2.0));
				rec["win_num"] = (int)rec["win_num"] + 1;
				rec["combo_count"] = combo + 1;
				rec["time_combo"] = State.Now();
			}
			else
			{
				rec["lose_num"] = (int)rec["lose_num"] + 1;
				rec["combo_count"] = 0;
				rec["time_combo"] = 0;
			}
		}

		/// <summary>The open fight's result ({is_win, monsters:[{user_monster_id, current_hp, current_sp}]}): the monsters keep
		/// the hp and sp the battle left them. Answers the page.</summary>
		[Api("/pvp/save")]
		JToken PvPSave(Request r)
		{
			EndFight(r, r.Data["is_win"] != null && (r.Data["is_win"].Type == JTokenType.Boolean ? (bool)r.Data["is_win"] : (int)r.Data["is_win"] != 0));
			foreach (JToken s in r.Data["monsters"] ?? new JArray())
			{
				JObject m = r.Player.Monster((string)s["user_monster_id"]);
				if (m == null) continue;
				m["current_hp"] = Math.Max(0, Math.Min((double)s["current_hp"], (double)m["hp"]));
				m["current_sp"] = Math.Max(0, Math.Min((double)s["current_sp"], (double)m["sp"]));
			}
			return PvPPage(r);
		}

		/// <summary>Running from the open fight counts as a loss. Answers the page.</summary>
		[Api("/pvp/escape")]
		JToken PvPEscape(Request r)
		{
			EndFight(r, false);
			return PvPPage(r);
		}

		/// <summary>PvPLeaderBoardModel: one page (1-based; -1 the caller's page) of the arena's board by VP, the caller's
		/// place (0 when not in it) and VP.</summary>
		[Api("/pvp/leaderboard")]
		JToken PvPLeaderboard(Request r)
		{
			JObject arena = Arena(r);
			List<JObject> all = Entrants(arena);
			int rows = (int)PvP["leaderboard_rows_per_page"];
			int ranking = all.FindIndex(e => (int)e["uid"] == r.Player.Uid) + 1;
			int totalPage = (all.Count + rows - 1) / rows;
			int page = (int?)r.Data["page"] ?? 1;
			if (page == -1) page = ranking > 0 ? (ranking - 1) / rows + 1 : 1;
			page = Math.Max(1, Math.Min(page, Math.Max(1, totalPage)));
			return new JObject
			{
				["ranking"] = ranking, ["vp"] = PvPRecord(r.Player)["vp"], ["page"] = page, ["total_page"] = totalPage,
				["rows"] = new JArray(all.Select((e, i) => new JObject
				{
					["name"] = e["name"], ["rank"] = i + 1, ["vp"] = e["vp"], ["is_me"] = (int)e["uid"] == r.Player.Uid, ["monsters"] = e["monsters"]
				}).Skip((page - 1) * rows).Take(rows))
			};
		}
	}
}
