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
			Assert.DoesNotMatch("Holder/(prefabCell|lastBehaviorSelectedCell|announcementPopup)\\s", player.Dump());
			// Each notice of the list opens in its popup, which a swipe up closes.
			foreach (var notice in new[] { ("CellRoot0", "The servers rest every Tuesday"), ("CellRoot1", "Welcome to the pumpkin patch.") })
			{
				player.Command("click " + notice.Item1 + "/CellContentRoot/CellContentDefault");
				player.Command("wait 1");
				Assert.Contains("lblDescription label=\"" + notice.Item2, player.Dump());
				player.Command("drag announcementPopup(Clone) 0 100");
				player.Command("wait 1");
				Assert.Null(player.Find("announcementPopup(Clone)"));
			}

			player.Command("click backToHome");
			player.Command("wait 3");
			Assert.Equal(1, (int)notices["1"]["if_read"]);
			Assert.Equal(1, (int)notices["2"]["if_read"]);
			Assert.Same(MainMenuState.Instance, State.currentState);
			Assert.DoesNotContain("wgtAnnouncement/Idicator", player.Dump());
		}
	}

	[Fact]
	public void TheFirstUserFetchOfADayGrantsTheLoginBonusAndThePopupShowsItsRewards()
	{
		using (GamePlayer player = GamePlayer.Boot(null, null, 0.5f))
		{
			player.Command("wait 3");
			// Held back on the start page, for home.
			Assert.Same(StartState.instance, State.currentState);
			Assert.True(UserModel.loginBonusShowNext);
			Assert.DoesNotContain("LoginBonus(Clone)", player.Dump());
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
			// Shown once: nothing is left to show it again on the next return home.
			Assert.False(UserModel.loginBonusShowNext || UserData.Instance.User.login_bonus.show);
			string screen = player.Dump();
			Assert.Contains("LoginBonus(Clone)/reward0/dayRequiredHolder/dayRequired label=\"Day 1\"", screen);
			Assert.Contains("LoginBonus(Clone)/reward4/dayRequiredHolder/dayRequired label=\"Day 7\"", screen);

			// OK on a reward day asks to share; not sharing closes the popup.
			player.Command("click btnOK");
			player.Command("wait 1");
			player.Command("click button1");
			player.Command("wait 2");
			Assert.False(LoginBonusController.IsShowing);
			Assert.DoesNotContain("LoginBonus(Clone)", player.Dump());
		}
	}

	[Fact]
	public void TheBreakingNewsPosterShowsTheNewestWinnersAndItsPaperLeadsToTheMarket()
	{
		using (GamePlayer player = ToHome())
		{
			// Alice and then Bob hatch an egg of the market.
			GameServer.ServerState state = player.Server.State;
			foreach (var winner in new[] { ("2000001", "Alice", 6, 60), ("2000002", "Bob", 8, 120) })
			{
				JObject m = state.NewMonster(winner.Item3, 1);
				m["addtime"] = state.Now() + winner.Item4;
				GameServer.PlayerState pl = state.GetPlayer(winner.Item1, winner.Item2, null);
				pl.Monsters.Add(m);
				((JArray)pl.Data["hatched"]).Add(m["user_monster_id"]);
			}
			// The player signed up yesterday: today's login-bonus monster (of an egg's pool) is no winner.
			state.PlayerByUid(1000001).User["addtime"] = state.Now() - 86400;
			// The poster and the firework are templates, kept out of sight until the newspaper is tapped.
			Assert.DoesNotContain("breakingNewsPopupHolder/breakingNewsPopup", player.Dump());
			Assert.DoesNotContain("fireworkPrefabHolder/fireworkPrefab", player.Dump());
			player.Command("click wgtBreakingNews");
			player.Command("wait 2");
			string poster = player.Dump();
			Assert.Contains("breakingNewsPopup(Clone)/1/playerName label=\"Bob\\njust got ...\"", poster);
			Assert.Contains("breakingNewsPopup(Clone)/1/monster texture=0008", poster);
			Assert.Contains("breakingNewsPopup(Clone)/2/playerName label=\"Alice\\njust got ...\"", poster);
			Assert.Contains("breakingNewsPopup(Clone)/2/monsterName label=\"Gloomcat\"", poster);
			Assert.Contains("breakingNewsPopup(Clone)/3/playerName label=\"\"", poster);

			player.Command("click Paper");
			player.Command("wait 2");
			Assert.Same(FarmerMarketState.Instance, State.currentState);
		}
	}

	[Fact]
	public void SwipingTheHomeScreenLeftTurnsToItsSecondPage()
	{
		using (GamePlayer player = ToHome())
		{
			// The notice and the day's bonus popup (which holds the scroll while shown) are closed first.
			foreach (string line in new[] { "click button1", "wait 2", "click btnOK", "click button1", "wait 1" }) player.Command(line);
			player.Command("drag Menu(Clone) -400 0");
			string dump = player.Dump();
			Assert.Contains("_pageIndicatorGroup/Child0 sprite=page_other", dump);
			Assert.Contains("_pageIndicatorGroup/Child1 sprite=page_current", dump);
			// A tap after the swipe reaches the building.
			player.Command("click wgtBank");
			player.Command("wait 1");
			Assert.Same(BankState.Instance, State.currentState);
		}
	}
}
