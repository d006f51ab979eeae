using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The adventure: the area map, an area's stage map and a dungeon run.</summary>
public class AdventureTests
{
	/// <summary>Boots against a server with no notices (so no notice box stands over the screens), goes home and taps the adventure building.</summary>
	static GamePlayer ToAreaMap(GameServer.GameServer server)
	{
		server.State.Data["news"] = new JArray();
		GamePlayer player = GamePlayer.Boot(server.Url);
		player.Command("click startGameButton");
		player.Command("wait 2");
		player.Command("click wgtAdventure");
		player.Command("wait 2");
		return player;
	}

	/// <summary>Taps the stage node, then the popup's first dungeon icon.</summary>
	static void EnterFirstDungeon(GamePlayer player, string stageId)
	{
		player.Command("click _container/" + stageId + "/state");
		player.Command("wait 1");
		player.Command("click containerDungeon/0");
		player.Command("wait 3");
	}

	[Fact]
	public void AnAreaLeadsToItsStageMapAndADungeonWhosePumpkinTheServerKeeps()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		using (GamePlayer player = ToAreaMap(server))
		{
			string areas = player.Dump();
			Assert.Same(AreaState.instance, State.currentState);
			Assert.Contains("Area2/nameLabelHolder/nameLabel label=\"PUMPKIN HOLLOW\"", areas);
			// The second area is locked until the first one is cleared.
			Assert.Contains("Area3/lockSpriteHolder/lockSprite", areas);

			// A friend who has reached the first stage shows on it; a tap lists the friends there.
			server.State.PlayerByUid(1000001).Data["friends"] = new JArray(server.State.GetPlayer("2000001", "Alice", null).Uid);
			player.Command("click AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area2/Button");
			player.Command("wait 3");
			Assert.Same(StageState.instance, State.currentState);
			Assert.Contains("_container/201/stagenumb label=\"1\"", player.Dump());
			Assert.DoesNotMatch("Holder/(_prefab|_dot|candyNewsPopupComponent)\\s", player.Dump());
			player.Command("click _container/201/friend");
			Assert.Contains("FriendListPopup(Clone)/tableViewHolder/tableView/RootTransform/CellRoot0/CellContentRoot/CellContentDefault/usernameHolder/username label=\"Alice\"", player.Dump());
			Assert.DoesNotMatch("Holder/prefabCell\\s", player.Dump());
			player.Command("click FriendListPopup(Clone)/closeButtonHolder/closeButton");

			// A swipe up closes the team popup, so a stage can be picked again.
			player.Command("click _container/201/state");
			player.Command("wait 1");
			Assert.DoesNotMatch("Holder/prefabMonsterIcon\\s", player.Dump());
			player.Command("drag AdvMainPopup(Clone)/touchArea 0 300");
			player.Command("wait 1");
			Assert.DoesNotContain("AdvMainPopup(Clone)", player.Dump());

			EnterFirstDungeon(player, "201");
			Assert.Same(DungeonState.instance, State.currentState);
			Assert.Equal(2011, DungeonState.instance.CurrentDungeon.dungeon_id);
			// Only box 2, next to the entrance, can be reached: only its finger shows.
			string dungeon = player.Dump();
			Assert.Contains("boxContainer/2/Finger", dungeon);
			Assert.DoesNotContain("boxContainer/3/Finger", dungeon);
			Assert.DoesNotMatch("Holder/(roadPrefab|boxPrefab|playerPrefab|pumpkinClickEf|pumpkinTrailEf|overlayPrefab|gachaAnimPrefab|learningSkillPrefab)\\s", dungeon);
			GameServer.PlayerState me = server.State.PlayerByUid(1000001);
			Assert.Equal(2011, (int)me.User["current_dungeon"]["dungeon_id"]);

			// Box 2, next to the entrance, holds a pumpkin.
			player.Command("click boxContainer/2");
			player.Command("wait 2");
			Assert.Contains(2, me.User["current_dungeon"]["cleared_boxes"].Select(b => (int)b));
			Assert.Equal(1, (int)me.User["current_dungeon"]["collect_pumpkin"]);
		}
	}

	/// <summary>An entrance with a road out on two sides still gets one avatar, on the cell with the entrance dot.</summary>
	[Fact]
	public void AnEntranceWithTwoRoadsOutShowsOneAvatar()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			JArray boxes = (JArray)server.State.Get("dungeons", "dungeon_id", 2011)["boxes"];
			boxes.Add(JObject.Parse("{\"box_id\": 6, \"type\": 3, \"prev\": [1], \"row\": 1, \"col\": 0, \"road\": 2, \"pumpkin\": {\"pumpkin_type\": 1, \"seed\": 50}}"));
			using (GamePlayer player = ToAreaMap(server))
			{
				player.Command("click AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area2/Button");
				player.Command("wait 3");
				EnterFirstDungeon(player, "201");
				Assert.Single(Regex.Matches(player.Dump(), "boxContainer/Player\\s"));
			}
		}
	}

	[Fact]
	public void TheDoorEndsTheRunAndLeadsBackToTheStageMap()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		using (GamePlayer player = ToAreaMap(server))
		{
			player.Command("click AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area2/Button");
			player.Command("wait 3");
			EnterFirstDungeon(player, "201");
			GameServer.PlayerState me = server.State.PlayerByUid(1000001);
			Assert.NotNull(me.User["current_dungeon"] as JObject);

			// Box 1 is the entrance door: leaving asks first.
			player.Command("click boxContainer/1");
			player.Command("wait 1");
			Assert.Contains("button2/textLabelHolder/textLabel label=\"YES\"", player.Dump());
			player.Command("click button2");
			player.Command("wait 3");

			Assert.Same(StageState.instance, State.currentState);
			Assert.Null(me.User["current_dungeon"] as JObject);

			// Back on the stage map, the popup's team choice reaches the server.
			player.Command("click _container/201/state");
			player.Command("wait 1");
			player.Command("select deckPopupList Team 2");
			player.Command("wait 1");
			Assert.Equal("Team 2", (string)me.CurrentDeck["name"]);

			// The stage map's Home takes the popup away with it.
			player.Command("click AdvStage(Clone)/backButtonHolder/backButton");
			player.Command("wait 3");
			Assert.Same(MainMenuState.Instance, State.currentState);
			Assert.DoesNotContain("AdvMainPopup(Clone)", player.Dump());
		}
	}

	/// <summary>The dungeon screen is made anew for each run; the team popup it shares with the stage map keeps no handler of
	/// a screen gone: one Recover tap opens one RecoverPopup, one Fight tap on a dead team shows its message once.</summary>
	[Fact]
	public void TheTeamPopupAnswersOnceAfterADungeonRun()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			GameServer.PlayerState me = server.State.GetPlayer("1000001", null, null);
			foreach (JObject m in me.Monsters) m["current_hp"] = 0;
			using (GamePlayer player = ToAreaMap(server))
			{
				player.Command("click AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area2/Button");
				player.Command("wait 3");
				// A run left by its door.
				EnterFirstDungeon(player, "201");
				player.Command("click boxContainer/1");
				player.Command("wait 1");
				player.Command("click button2");
				player.Command("wait 3");

				player.Command("click _container/201/state");
				player.Command("wait 1");
				player.Command("click AdvMainPopup(Clone)/wgtBtnRecoverHolder/wgtBtnRecover");
				player.Command("wait 1");
				Assert.Single(Regex.Matches(player.Dump(), "RecoverPopup\\(Clone\\)\n"));
				player.Command("click RecoverPopup(Clone)/buttonCloseHolder/buttonClose");
				player.Command("wait 1");

				// The next run's screen.
				player.Command("click containerDungeon/0");
				player.Command("wait 3");
				player.Command("click boxContainer/2");
				player.Command("wait 2");
				player.Command("click boxContainer/3");
				player.Command("wait 1");
				player.Command("click wgtDungeonBtnFight");
				player.Command("wait 1");
				Assert.Single(Regex.Matches(player.Dump(), "All your monsters are dead"));
			}
		}
	}

	[Fact]
	public void RecoverOnTheStageMapPaysSeedsAndRestoresTheMonster()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			// The player, made before the login, has a hurt leader: 20 HP and 5 SP short, 50 seeds at 2 a point.
			GameServer.PlayerState me = server.State.GetPlayer("1000001", null, null);
			JObject leader = me.Monster((string)me.CurrentDeck["monsters"][0]);
			leader["current_hp"] = (double)leader["hp"] - 20;
			leader["current_sp"] = (double)leader["sp"] - 5;
			leader["recover_time"] = 0;	// no auto-recovery running
			using (GamePlayer player = ToAreaMap(server))
			{
				int seeds = me.Seed;
				player.Command("click AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area2/Button");
				player.Command("wait 3");
				player.Command("click _container/201/state");
				player.Command("wait 1");
				player.Command("click AdvMainPopup(Clone)/wgtBtnRecoverHolder/wgtBtnRecover");
				player.Command("wait 1");
				Assert.Contains("label=\"50 SEEDS\"", player.Dump());

				player.Command("click RecoverPopup(Clone)/button1Holder/button1");
				player.Command("wait 2");
				Assert.Equal(seeds - 50, me.Seed);
				Assert.Equal((double)leader["hp"], (double)leader["current_hp"]);
				Assert.Equal((double)leader["sp"], (double)leader["current_sp"]);
			}
		}
	}
}
