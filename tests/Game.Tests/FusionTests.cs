using Xunit;

/// <summary>The mixing screen, reached from the Lodge.</summary>
public class FusionTests
{
	[Fact]
	public void TheMixScreenShowsTheSeedsAndTheMonsters()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			player.Command("click startGameButton");
			player.Command("wait 2");
			player.Command("click wgtLodge");
			player.Command("wait 1");
			player.Command("click wgtFusion");
			player.Command("wait 2");
			Assert.Same(FusionState.Instance, State.currentState);

			string screen = player.Dump();
			Assert.Contains("FusionNew(Clone)/numberOfSeedsHolder/numberOfSeeds label=\"" + player.Server.State.PlayerByUid(1000001).Seed + "\"", screen);
			Assert.Contains(player.Server.Log, l => l == "/v1/mix 200");
		}
	}
}
