using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The candy-hunting event: on while the server's schedule says so, its area on the area map.</summary>
public class EventTests
{
	/// <summary>A server whose event runs now (event.json's schedule moved around the server's clock).</summary>
	static GameServer.GameServer EventServer()
	{
		GameServer.GameServer server = GameServer.GameServer.Start();
		JObject e = (JObject)server.State.Data["event"];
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
			Assert.False(player.Find("AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area2/Button").GetComponent<UnityEngine.BoxCollider>().enabled);
		}
	}

	[Fact]
	public void WithoutTheEventTheAreaMapHasNoEventArea()
	{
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
