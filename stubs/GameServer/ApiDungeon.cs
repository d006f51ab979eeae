// Stands in for the game server's dungeon paths: entering a dungeon, opening its boxes, escaping and clearing it.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>The caller's run in progress (kept as User.current_dungeon: dungeon_id, level, current_position, collect_pumpkin, cleared_boxes, pumpkins), or null.</summary>
		JObject Run(PlayerState pl) { return pl.User["current_dungeon"] as JObject; }

		/// <summary>The run of the asked dungeon and level; any other is refused.</summary>
		JObject RunOf(Request r)
		{
			JObject run = Run(r.Player);
			if (run == null || (int)run["dungeon_id"] != ((int?)r.Data["dungeon_id"] ?? 0) || (int)run["level"] != ((int?)r.Data["level"] ?? 0))
				throw new ApiException(400, "No run of that dungeon");
			return run;
		}

		/// <summary>A box is reachable when it is not cleared and one of its prev boxes is the entrance or cleared.</summary>
		static bool Reachable(JObject run, JToken master, JToken box)
		{
			JArray cleared = (JArray)run["cleared_boxes"];
			if (cleared.Any(x => (int)x == (int)box["box_id"]) || (int)box["type"] == 1) return false;
			return box["prev"].Any(p => cleared.Any(x => (int)x == (int)p) || (int)master["boxes"].First(b => (int)b["box_id"] == (int)p)["type"] == 1);
		}

		/// <summary>Dungeon: the run with its map (road_map rows of cells {road, box}), box monsters, cleared boxes and the caller's deck.</summary>
		JObject DungeonModel(PlayerState pl, JObject run)
		{
			JToken d = State.Get("dungeons", "dungeon_id", (int)run["dungeon_id"]);
			JArray cleared = (JArray)run["cleared_boxes"];
			int rows = d["boxes"].Max(b => (int)b["row"]) + 1, cols = d["boxes"].Max(b => (int)b["col"]) + 1;
			JArray map = new JArray();
			for (int row = 0; row < rows; row++)
			{
				JArray line = new JArray();
				for (int col = 0; col < cols; col++)
				{
					JToken b = d["boxes"].FirstOrDefault(x => (int)x["row"] == row && (int)x["col"] == col);
					if (b == null) { line.Add(new JObject { ["road"] = -1 }); continue; }
					JArray enemies = new JArray((b["enemies"] ?? new JArray()).Select(e => State.NewMonster((int)e["monster_id"], (int)e["level"] + (int)run["level"] - 1)));
					line.Add(new JObject
					{
						["road"] = b["road"],
						["box"] = new JObject
						{
							["box_id"] = b["box_id"], ["type"] = b["type"], ["prev"] = b["prev"], ["monsters"] = enemies,
							["status"] = cleared.Any(x => (int)x == (int)b["box_id"]) ? 1 : 0,
							["icon_default"] = enemies.Count > 0 ? enemies[0]["monster_id"] : 0
						}
					});
				}
				map.Add(line);
			}
			JObject m = (JObject)run.DeepClone();
			m.Remove("pumpkins");
			m["stage_id"] = d["stage_id"]; m["area_id"] = d["area_id"]; m["bg_img"] = d["bg_img"];
			m["status"] = 1 + ClearLevel(pl, (int)d["dungeon_id"]);
			m["road_map"] = map; m["my_monsters"] = DeckMonsters(pl);
			m["friends"] = new JArray(); m["global_stories"] = new JArray();
			return m;
		}

		/// <summary>Dungeon {dungeon_id, level}: goes on with the run in progress (dungeon_id 0, or the same one), else starts a run
		/// of an open dungeon at a level up to one above those cleared.</summary>
		[Api("/adventure/dungeon")]
		JToken AdventureDungeon(Request r)
		{
			PlayerState pl = r.Player;
			int id = (int?)r.Data["dungeon_id"] ?? 0, level = Math.Max(1, (int?)r.Data["level"] ?? 1);
			JObject run = Run(pl);
			if (run != null && (id == 0 || id == (int)run["dungeon_id"])) return DungeonModel(pl, run);
			JToken d = State.Get("dungeons", "dungeon_id", id);
			if (!StageOpen(pl, State.Get("stages", "stage_id", (int)d["stage_id"]))) throw new ApiException(400, "Dungeon locked");
			if (level > Math.Min((int)d["max_level"], ClearLevel(pl, id) + 1)) throw new ApiException(400, "Level locked");
			run = new JObject
			{
				["dungeon_id"] = id, ["level"] = level, ["current_position"] = 0, ["collect_pumpkin"] = 0,
				["cleared_boxes"] = new JArray(), ["pumpkins"] = new JArray()
			};
			pl.User["current_dungeon"] = run;
			return DungeonModel(pl, run);
		}

		/// <summary>DungeonBoxResult {dungeon_id, level, box_id, result (1 win, 2 lose, 3 escape), monsters[{user_monster_id, diff_hp, diff_sp}], boxType}:
		/// applies the HP/SP changes; a pumpkin box or a won fight clears the box, moves the player there and keeps the box's pumpkin. Answers the run.</summary>
		[Api("/adventure/dungeon/explore")]
		JToken AdventureDungeonExplore(Request r)
		{
			PlayerState pl = r.Player;
			JObject run = RunOf(r);
			JToken d = State.Get("dungeons", "dungeon_id", (int)run["dungeon_id"]);
			JToken box = d["boxes"].FirstOrDefault(b => (int)b["box_id"] == ((int?)r.Data["box_id"] ?? 0));
			if (box == null || !Reachable(run, d, box)) throw new ApiException(400, "Box not reachable");
			foreach (JToken diff in (JArray)r.Data["monsters"] ?? new JArray())
			{
				JObject m = pl.Monster((string)diff["user_monster_id"]);
				if (m == null) continue;
				m["current_hp"] = Math.Max(0, Math.Min((double)m["hp"], (double)m["current_hp"] + (int?)diff["diff_hp"] ?? 0));
				m["current_sp"] = Math.Max(0, Math.Min((double)m["sp"], (double)m["current_sp"] + (int?)diff["diff_sp"] ?? 0));
			}
			bool pumpkin = box["pumpkin"] != null;
			if (pumpkin || ((int?)r.Data["result"] ?? 0) == 1)
			{
				((JArray)run["cleared_boxes"]).Add(box["box_id"]);
				run["current_position"] = box["box_id"];
				if (pumpkin)
				{
					((JArray)run["pumpkins"]).Add(box["pumpkin"].DeepClone());
					run["collect_pumpkin"] = (int)run["collect_pumpkin"] + 1;
				}
			}
			return DungeonModel(pl, run);
		}

		/// <summary>{dungeon_id, level}: ends the run; what it found is lost.</summary>
		[Api("/adventure/dungeon/escape")]
		JToken AdventureDungeonEscape(Request r)
		{
			RunOf(r);
			r.Player.User["current_dungeon"] = null;
			return new JObject();
		}

		/// <summary>DungeonResult: the exit must be reachable. Grants the dungeon's exp to the living deck monsters and its seed with the pumpkins found
		/// (their candies to the caller's event points in the event's area),
		/// teaches them the dungeon's learn_skills for their kind, offers the awakening of a skill they hold that the dungeon's awaken_skills name
		/// (kept as the caller's awaken_offers until /adventure/dungeon/awaken_skill), records the level cleared (which opens the next level and, for a stage's last dungeon, the next stage) and ends the run.</summary>
		[Api("/adventure/dungeon/clear")]
		JToken AdventureDungeonClear(Request r)
		{
			PlayerState pl = r.Player;
			JObject run = RunOf(r);
			JToken d = State.Get("dungeons", "dungeon_id", (int)run["dungeon_id"]);
			JToken exit = d["boxes"].First(b => (int)b["type"] == 9);
			if (!Reachable(run, d, exit)) throw new ApiException(400, "Exit not reachable");
			int level = (int)run["level"], id = (int)d["dungeon_id"], before = ClearLevel(pl, id);
			int seed0 = pl.Seed, crystal0 = pl.Crystal;
			JObject rec = IsEventArea((int)d["area_id"]) ? EventRecord(pl) : null;
			int point0 = rec == null ? 0 : (int)rec["point"];
			JArray gachas = new JArray();
			foreach (JToken p in (JArray)run["pumpkins"])
			{
				pl.Seed += (int?)p["seed"] ?? 0;
				pl.Crystal += (int?)p["crystal"] ?? 0;
				if (rec != null) rec["point"] = (int)rec["point"] + ((int?)p["event_point"] ?? 0);
				gachas.Add(new JObject { ["pumpkin_type"] = p["pumpkin_type"], ["seed"] = p["seed"] ?? 0, ["crystal"] = p["crystal"] ?? 0, ["event_point"] = p["event_point"] ?? 0 });
			}
			pl.Seed += (int)d["seed"] * level;
			JArray monsters = new JArray(), offers = new JArray();
			foreach (JObject m in DeckMonsters(pl).Select(x => pl.Monster((string)x["user_monster_id"])).Where(m => (double)m["current_hp"] > 0))
			{
				JArray skills = (JArray)m["skills"];
				JArray learned = new JArray();
				foreach (JToken l in (d["learn_skills"] ?? new JArray()).Where(l => (int)l["monster_id"] == (int)m["monster_id"] && skills.Count < 5 && !skills.Any(s => (int)s["skill_id"] == (int)l["skill_id"])))
				{
					JObject skill = State.NewSkill((int)l["skill_id"], (string)m["user_monster_id"]);
					skills.Add(skill);
					learned.Add(skill.DeepClone());
				}
				JToken awaken = (d["awaken_skills"] ?? new JArray()).FirstOrDefault(a => skills.Any(s => (int)s["skill_id"] == (int)a["skill_id"]));
				JObject awakenSkill = null;
				if (awaken != null)
				{
					awakenSkill = new JObject
					{
						["current_skill"] = skills.First(s => (int)s["skill_id"] == (int)awaken["skill_id"]).DeepClone(),
						["awaken_skill"] = State.NewSkill((int)awaken["awaken_skill_id"], (string)m["user_monster_id"])
					};
					offers.Add(new JObject { ["user_monster_id"] = m["user_monster_id"], ["current_skill_id"] = awaken["skill_id"], ["awaken_skill_id"] = awaken["awaken_skill_id"] });
				}
				JObject previous = State.LevelInfo(m);
				int gained = (int)d["exp"] * level;
				m["total_exp"] = (int)m["total_exp"] + gained;
				int lv = (int)m["level"];
				while (lv < (int)m["max_level"] && (int)m["total_exp"] >= State.ExpForLevel(lv + 1)) lv++;
				if (lv != (int)m["level"]) { double hp = (double)m["current_hp"]; State.SetLevel(m, lv); m["current_hp"] = Math.Min(hp, (double)m["hp"]); }
				monsters.Add(new JObject
				{
					["user_monster_id"] = m["user_monster_id"], ["monster_id"] = m["monster_id"], ["name"] = m["name"], ["gained_exp"] = gained,
					["previous_level"] = previous, ["current_level"] = State.LevelInfo(m), ["learn_skills"] = learned, ["awaken_skill"] = awakenSkill, ["skills"] = skills.DeepClone()
				});
			}
			pl.Data["awaken_offers"] = offers;
			Adventure(pl)["cleared"][id.ToString()] = Math.Max(before, level);
			pl.User["current_dungeon"] = null;
			pl.User["latest_dungeon"] = new JObject { ["dungeon_id"] = id, ["stage_id"] = d["stage_id"], ["area_id"] = d["area_id"], ["level"] = level };
			JToken[] all = State.Data["dungeons"].ToArray();
			return new JObject
			{
				["dungeon_id"] = id, ["level"] = level, ["monsters"] = monsters, ["pumpkins"] = new JArray(), ["pumpkin_gachas"] = gachas,
				["clear_level"] = 1 + Math.Max(before, level), ["open_level"] = 1 + Math.Max(before, level),
				["previous_seed"] = seed0, ["current_seed"] = pl.Seed, ["previous_crystal"] = crystal0, ["current_crystal"] = pl.Crystal,
				["previous_point"] = point0, ["current_point"] = rec == null ? 0 : (int)rec["point"], ["is_last_dungeon"] = all.Last() == d ? 1 : 0
			};
		}
	}
}
