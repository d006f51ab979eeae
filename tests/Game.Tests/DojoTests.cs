using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The dojo, reached from the home village.</summary>
public class DojoTests
{
	[Fact]
	public void TheDojoOpensFromHomeAndBackReturnsHome()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.Data["news"] = new JArray();
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				player.Command("click startGameButton");
				player.Command("wait 2");
				player.Command("click wgtDojo");
				player.Command("wait 2");
				Assert.Same(DojoState.Instance, State.currentState);
				Assert.Contains("/Dojo(Clone)/btnPractiseHolder/btnPractise", player.Dump());

				player.Command("click btnBack");
				player.Command("wait 2");
				Assert.Same(MainMenuState.Instance, State.currentState);
			}
		}
	}
}
