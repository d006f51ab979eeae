/*
 * Checks the boot path. Login against the in-process server lands on the start page and creates
 * player 1000001, and the start button leads to the main menu. A failing /user fetch shows an
 * error dialog, and its Retry goes on to the start page once the failure is cleared.
 */
using System.Linq;
using Xunit;

/// <summary>The start: login against the server stand-in, the start page, and on to the home screen.</summary>
public class StartTests
{
	[Fact]
	public void LogsInShowsTheStartPageAndStartReachesTheHomeScreen()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			Assert.Same(StartState.instance, State.currentState);
			Assert.NotNull(player.Find("startGameButton"));
			// A first login has no settings button.
			Assert.DoesNotContain("settingButton", player.Dump());
			Assert.NotNull(player.Server.State.PlayerByUid(1000001));

			player.Command("click startGameButton");
			player.Command("wait 2");

			Assert.Same(MainMenuState.Instance, State.currentState);
			Assert.Contains("/Menu(Clone)/", player.Dump());
		}
	}

	[Fact]
	public void ARefusedUserFetchOffersARetryThatGoesOn()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			// Set before boot, so the first user fetch fails with 500 and the game stays in
			// NullState behind the error dialog.
			server.Failing["/user"] = 500;
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				string screen = player.Dump();
				Assert.Contains("titleLabel label=\"Error\"", screen);
				Assert.Contains("button2/textLabelHolder/textLabel label=\"Retry\"", screen);
				Assert.Same(NullState.instance, State.currentState);

				// Clearing the failures before clicking Retry lets the repeated fetch succeed.
				server.Failing.Clear();
				player.Command("click button2");
				player.Command("wait 2");

				Assert.Same(StartState.instance, State.currentState);
				Assert.DoesNotContain("label=\"Retry\"", player.Dump());
			}
		}
	}
}
