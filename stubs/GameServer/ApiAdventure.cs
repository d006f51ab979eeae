// Stands in for the game server's adventure paths: the areas, an area's stage map, and the player's progress through them.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>The caller's adventure record {area_id (the area last entered), cleared {dungeon_id: levels cleared}}, made on first use.</summary>
		JObject Adventure(PlayerState pl)
		{
			if (pl.Data["adventure"] == null) pl.Data["adventure"] = new JObject { ["area_id"] = (int)State.Data["areas"][0]["area_id"], ["cleared"] = new JObject() };
			return (JObject)pl.Data["adventure"];
		}

		/// <summary>How many levels of a dungeon the caller has cleared (0 none).</summary>
		int ClearLevel(PlayerState pl, int dungeonId)
		{
			return (int?)Adventure(pl)["cleared"][dungeonId.ToString()] ?? 0;
		}

		JToken[] StagesOf(int areaId) { return State.Data["stages"].Where(s => (int)s["area_id"] == areaId).ToArray(); }
		JToken[] DungeonsOf(int stageId) { return State.Data["dungeons"].Where(d => (int)d["stage_id"] == stageId).ToArray(); }

		/// <summary>A stage is cleared when each of its dungeons has a level cleared.</summary>
		bool StageCleared(PlayerState pl, JToken stage)
		{
			return DungeonsOf((int)stage["stage_id"]).All(d => ClearLevel(pl, (int)d["dungeon_id"]) > 0);
		}

		/// <summary>Stages open in order: the first of all (the event's stages: the first of the event's area), then each one after a cleared one.</summary>
		bool StageOpen(PlayerState pl, JToken stage)
		{
			JToken[] all = State.Data["stages"].Where(s => IsEventArea((int)s["area_id"]) == IsEventArea((int)stage["area_id"])).ToArray();
			int i = System.Array.FindIndex(all, s => (int)s["stage_id"] == (int)stage["stage_id"]);
			return i == 0 || StageCleared(pl, all[i - 1]);
		}

		/// <summary>The stage a player has reached: its first open stage not yet cleared, else the last of all.</summary>
		JToken ReachedStage(PlayerState pl)
		{
			JToken[] all = State.Data["stages"].ToArray();
			return all.FirstOrDefault(s => StageOpen(pl, s) && !StageCleared(pl, s)) ?? all.Last();
		}

		/// <summary>Friend {uid, name, avatar, monster_img (the leader's monster), avatar_type, last_login} of each of the caller's friends
		/// who has reached the stage.</summary>
		JArray StageFriends(PlayerState pl, JToken stage)
		{
			return new JArray(UidList(pl, "friends").Select(x => State.PlayerByUid((int)x)).Where(f => f != null && ReachedStage(f) == stage).Select(f =>
			{
				JObject m = FriendModel(f);
				return new JObject
				{
					["uid"] = m["uid"], ["name"] = m["nickname"], ["avatar"] = m["avatar"], ["monster_img"] = m["avatar"],
					["avatar_type"] = m["avatar_type"], ["last_login"] = m["last_login"]
				};
			}));
		}

		/// <summary>Area {area_id, name, status}: OPEN|ACTIVE once its first stage is open, CLEARED once all its stages are.</summary>
		JObject AreaModel(PlayerState pl, JToken area)
		{
			JToken[] stages = StagesOf((int)area["area_id"]);
			bool open = stages.Length > 0 && StageOpen(pl, stages[0]);
			bool cleared = stages.Length > 0 && stages.All(s => StageCleared(pl, s));
			return new JObject { ["area_id"] = area["area_id"], ["name"] = area["name"], ["status"] = (open ? 0x06 : 0) | (cleared ? 0x01 : 0) };
		}

		/// <summary>AreaResponse {areas, global_stories}: the areas with the caller's status.</summary>
		JObject Areas(PlayerState pl)
		{
			return new JObject { ["areas"] = new JArray(State.Data["areas"].Select(a => AreaModel(pl, a)).Concat(EventAreas())), ["global_stories"] = new JArray() };
		}

		/// <summary>AdventureModel: the adventure's areas.</summary>
		[Api("/adventure")]
		JToken AdventureApi(Request r) { return Areas(r.Player); }

		/// <summary>AreaResponse: the areas again, for the area map.</summary>
		[Api("/adventure/area")]
		JToken AdventureArea(Request r) { return Areas(r.Player); }

		/// <summary>Dungeon as a stage lists it: status 0 locked, else 1 + levels cleared.</summary>
		JObject StageDungeon(PlayerState pl, JToken d, bool open)
		{
			int id = (int)d["dungeon_id"];
			return new JObject
			{
				["dungeon_id"] = id, ["stage_id"] = d["stage_id"], ["area_id"] = d["area_id"], ["bg_img"] = d["bg_img"],
				["status"] = open ? 1 + ClearLevel(pl, id) : 0, ["level"] = ClearLevel(pl, id)
			};
		}

		/// <summary>StageMap {area_id (0: the area last entered), stages with status, dungeons and the friends there, monsters (the current deck), stories}. A closed area is refused.</summary>
		[Api("/adventure/stage")]
		JToken AdventureStage(Request r)
		{
			PlayerState pl = r.Player;
			JObject adv = Adventure(pl);
			int areaId = (int?)r.Data["area_id"] ?? 0;
			if (areaId == 0) areaId = (int)adv["area_id"];
			JToken area = IsEventArea(areaId) && EventOn(State) ? Event["area"] : State.Get("areas", "area_id", areaId);
			if (((int)AreaModel(pl, area)["status"] & 0x04) == 0) throw new ApiException(400, "AREA_MAP_DATA_FAIL");
			adv["area_id"] = areaId;
			JToken[] stages = StagesOf(areaId);
			JToken current = stages.FirstOrDefault(s => StageOpen(pl, s) && !StageCleared(pl, s)) ?? stages.Last();
			return new JObject
			{
				["uid"] = pl.Uid, ["area_id"] = areaId, ["bg_image"] = area["bg_image"], ["current_stage"] = current["stage_id"],
				["stages"] = new JArray(stages.Select(s =>
				{
					bool open = StageOpen(pl, s), cleared = StageCleared(pl, s);
					int status = (cleared ? 0x01 : 0) | (open ? 0x04 : 0) | (s == current && open ? 0x02 : 0);
					JToken[] ds = DungeonsOf((int)s["stage_id"]);
					return new JObject
					{
						["stage_id"] = s["stage_id"], ["name"] = s["name"], ["stage_icon"] = s["stage_icon"], ["status"] = status,
						["star"] = ds.Length == 0 ? 0 : ds.Min(d => ClearLevel(pl, (int)d["dungeon_id"])), ["friends"] = StageFriends(pl, s),
						["dungeons"] = new JArray(ds.Select(d => StageDungeon(pl, d, open)))
					};
				})),
				["monsters"] = DeckMonsters(pl), ["global_story"] = new JArray(), ["global_stories"] = new JArray(),
				["recover_monsters"] = new JArray(), ["pvp_arena"] = null, ["event_info"] = IsEventArea(areaId) ? EventInfo(pl) : null
			};
		}

		/// <summary>The monsters of the current deck, in slot order (empty slots left out).</summary>
		JArray DeckMonsters(PlayerState pl)
		{
			return new JArray(pl.CurrentDeck["monsters"].Select(x => pl.Monster((string)x)).Where(m => m != null).Select(m => m.DeepClone()));
		}
	}
}
