/*
 * Tests the candy-hunting event, first with the server's event schedule moved so that it covers
 * the present and then without it. While the event runs, the area map points at the event area and
 * disables the regular ones. Entering the event area shows its news, bonus rate and points. A
 * dungeon cleared there for 120 candies passes the first reward, which the server credits. On the
 * default boot, no event area appears.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The candy-hunting event: on while the server's schedule says so, its area on the area map, its stage map, points and rewards.</summary>
public class EventTests
{
	/// <summary>A server whose event runs now (event.json's schedule moved around the server's clock).</summary>
	static GameServer.GameServer EventServer()
	{
		GameServer.GameServer server = GameServer.GameServer.Start();
		JObject e = (JObject)server.State.Data["event"];
		// The window opens a minute before the server's current time and closes an hour after it,
		// so the event stays on for the whole test.
		e["start"] = server.State.Now() - 60;
		e["end"] = server.State.Now() + 3600;
		return server;
	}

	[Fact]
	public void WhileTheEventRunsTheAreaMapPointsAtTheEventAreaAndHoldsTheOthers()
	{
		using (GameServer.GameServer server = EventServer())
		using (GamePlayer player = GamePlayer.Boot(server.Url))
		{
			Assert.Equal(GameEventType.CandyHunting, EventManager.Instance.GetCurrentEventType());
			player.Command("click startGameButton");
			player.Command("wait 2");
			player.Command("click wgtAdventure");
			player.Command("wait 2");
			Assert.Same(AreaState.instance, State.currentState);
			string areas = player.Dump();
			Assert.Contains("Area1000/nameLabelHolder/nameLabel label=\"CANDY HUNT\"", areas);
			Assert.Contains("Area1000/Finger", areas);
			Assert.DoesNotContain("Area2/nameLabelHolder/nameLabel", areas);
			// Besides losing its name label, the regular area's button has its collider switched
			// off, so it cannot be tapped while the event runs.
			Assert.False(player.Find("AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area2/Button").GetComponent<UnityEngine.BoxCollider>().enabled);
		}
	}

	[Fact]
	public void TheEventAreaShowsItsNewsAndPointsAndADungeonClearedThereReachesARewardTheServerCredits()
	{
		using (GameServer.GameServer server = EventServer())
		using (GamePlayer player = GamePlayer.Boot(server.Url))
		{
			GameServer.PlayerState me = server.State.PlayerByUid(1000001);
			player.Command("click startGameButton");
			player.Command("wait 2");
			player.Command("click wgtAdventure");
			player.Command("wait 2");
			player.Command("click AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area1000/Button");
			player.Command("wait 3");
			string map = player.Dump();
			Assert.Same(StageState.instance, State.currentState);
			Assert.Contains("candyNewsPopupComponent(Clone)/pagePrefabHolder/pagePrefab(Clone)/Content texture=2_2", map);
			// This pattern would match a bare pagePrefab under its Holder followed by whitespace,
			// that is, the template. Only the clone may show.
			Assert.DoesNotMatch("Holder/pagePrefab\\s", map);
			Assert.Contains("candyBonusRateButton/textLabelHolder/textLabel label=\"x 1.5\"", map);
			Assert.Contains("candyPointLabel label=\"0\"", map);

			// The Candy Shed: the candy pumpkin by the entrance, then the exit.
			player.Command("click _container/1001/state");
			player.Command("wait 1");
			player.Command("click containerDungeon/0");
			player.Command("wait 3");
			player.Command("click boxContainer/2");
			player.Command("wait 2");
			// The seed count is taken just before the last box, so the later check counts only
			// what this box and the reward add.
			int seeds = me.Seed;
			player.Command("click boxContainer/3");
			player.Command("wait 8");
			Assert.Contains("candyAnim/targetLabelHolder/targetLabel label=\"120\"", player.Dump());
			player.Command("wait 12");
			// 120 candies reach the first reward (100): received, shown and credited.
			Assert.Contains("CandyRewardPopup(Clone)/rewardContainerHolder/rewardContainer/prefabRewardItem(Clone) sprite=seeds label=\"x 500\"", player.Dump());
			Assert.DoesNotMatch("Holder/prefabRewardItem\\s", player.Dump());
			// The expected total is the earlier seeds plus 100 plus the reward's 500. For example,
			// 1000 seeds before gives 1600.
			Assert.Equal(seeds + 100 + 500, me.Seed);

			player.Command("click CandyRewardPopup(Clone)/btnCloseHolder/btnClose");
			player.Command("wait 4");
			Assert.Same(StageState.instance, State.currentState);
			Assert.Contains("candyPointLabel label=\"120\"", player.Dump());
		}
	}

	[Fact]
	public void WithoutTheEventTheAreaMapHasNoEventArea()
	{
		// This test boots without the rescheduled server, and HasEvent must already be false
		// before the area map is opened.
		using (GamePlayer player = GamePlayer.Boot())
		{
			Assert.False(EventManager.Instance.HasEvent);
			player.Command("click startGameButton");
			player.Command("wait 2");
			player.Command("click wgtAdventure");
			player.Command("wait 2");
			string areas = player.Dump();
			Assert.Contains("Area2/nameLabelHolder/nameLabel label=\"PUMPKIN HOLLOW\"", areas);
			Assert.DoesNotContain("Area1000/nameLabel", areas);
		}
	}
}
