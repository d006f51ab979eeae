using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The home village: its buildings, the notices, the daily login bonus and the breaking news.</summary>
public class HomeTests
{
	static GamePlayer ToHome(GameServer.GameServer server = null)
	{
		GamePlayer player = GamePlayer.Boot(server == null ? null : server.Url);
		player.Command("click startGameButton");
		player.Command("wait 3");
		Assert.Same(MainMenuState.Instance, State.currentState);
		return player;
	}

	[Fact]
	public void EachBuildingGoesToItsStateAndTheBadgesShowTheCounts()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.GetPlayer("1000001", null, null).Data["gifts"] = new JArray(new JObject(), new JObject());
			using (GamePlayer player = ToHome(server))
			{
				string home = player.Dump();
				Assert.Contains("wgtAnnouncement/Idicator/Label label=\"2\"", home);
				Assert.Contains("wgtNews label=\"" + (2 + server.State.Data["post_news"].Count()) + "\"", home);

				var routes = new (string button, IState state)[]
				{
					("wgtAdventure", AreaState.instance), ("wgtFrightClub", PvPState.Instance), ("wgtPumpkin", PumpkinState.Instance),
					("wgtLodge", LodgeState.Instance), ("wgtFarmerMarket", FarmerMarketState.Instance), ("wgtCafe", CafeState.Instance),
					("wgtDojo", DojoState.Instance), ("wgtBank", BankState.Instance)
				};
				foreach (var route in routes)
				{
					player.Command("click " + route.button);
					player.Command("wait 1");
					Assert.Same(route.state, State.currentState);
					State.setState(MainMenuState.Instance);
					player.Command("wait 2");
					Assert.Same(MainMenuState.Instance, State.currentState);
				}
			}
		}
	}

	[Fact]
	public void APopupNoticeIsAcknowledgedAndAReadNoticeLowersTheBadge()
	{
		using (GamePlayer player = ToHome())
		{
			JObject notices = (JObject)player.Server.State.PlayerByUid(1000001).Data["notices"];
			Assert.Contains("messageLabel label=\"Welcome to the pumpkin patch.", player.Dump());
			player.Command("click button1");
			player.Command("wait 2");
			Assert.Equal(0, (int)notices["1"]["show_popup"]);
			Assert.DoesNotContain("messageLabel label=\"Welcome", player.Dump());

			player.Command("click wgtAnnouncement");
			player.Command("wait 2");
			Assert.Same(AnnouncementState.Instance, State.currentState);
			Assert.Contains("title label=\"The servers rest every Tuesday", player.Dump());
			player.Command("click CellRoot0/CellContentRoot/CellContentDefault");
			player.Command("wait 1");
			Assert.Contains("lblDescription label=\"The servers rest every Tuesday from 02:00 to 03:00.\"", player.Dump());

			player.Command("click backToHome");
			player.Command("wait 3");
			Assert.Equal(1, (int)notices["2"]["if_read"]);
			Assert.Same(MainMenuState.Instance, State.currentState);
			Assert.Contains("wgtAnnouncement/Idicator/Label label=\"1\"", player.Dump());
		}
	}

	[Fact]
	public void TheFirstUserFetchOfADayGrantsTheLoginBonusAndThePopupShowsItsRewards()
	{
		using (GamePlayer player = GamePlayer.Boot(null, null, 0.5f))
		{
			player.Command("wait 3");
			player.Command("click startGameButton");
			player.Command("wait 3");
			GameServer.PlayerState pl = player.Server.State.PlayerByUid(1000001);
			Assert.Equal(11, pl.Crystal);
			Assert.Equal(1100, pl.Seed);
			Assert.Equal(6, pl.Monsters.Count);
			Assert.Equal(1, UserData.Instance.User.login_bonus.day);

			// The bonus comes after the notice's popup.
			player.Command("click button1");
			player.Command("wait 2");
			string screen = player.Dump();
			Assert.Contains("LoginBonus(Clone)/reward0/dayRequiredHolder/dayRequired label=\"Day 1\"", screen);
			Assert.Contains("LoginBonus(Clone)/reward4/dayRequiredHolder/dayRequired label=\"Day 7\"", screen);
		}
	}

	[Fact]
	public void TheBreakingNewsPosterOpensAndItsPaperLeadsToTheMarket()
	{
		using (GamePlayer player = ToHome())
		{
			player.Command("click wgtBreakingNews");
			player.Command("wait 2");
			Assert.Contains("breakingNewsPopup(Clone)", player.Dump());

			player.Command("click Paper");
			player.Command("wait 2");
			Assert.Same(FarmerMarketState.Instance, State.currentState);
		}
	}
}
