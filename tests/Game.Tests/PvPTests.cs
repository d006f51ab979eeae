using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The fright club: registering in the arena on the team page, choosing the PvP team, and in the battle phase
/// the opponents and a fight.</summary>
public class PvPTests
{
	/// <summary>Moves the server's season schedule so that now lies in a phase (1 team page, 2 pre-battle, 3 battle) with
	/// secondsLeft to go.</summary>
	static void SetPhase(GameServer.GameServer server, int phase, long secondsLeft)
	{
		JObject season = (JObject)server.State.Data["pvp"]["season"];
		long end = season["phases"].Take(phase).Sum(p => (long)p["seconds"]);
		season["start"] = server.State.Now() - (end - secondsLeft);
	}

	/// <summary>
	/// The team page of the week: the arena, its countdown, registering (YES in the box) and the PvP team chosen in the
	/// locker room; the board. Then the battle phase: the opponents, one tapped and fought, which hands over to the battle.
	/// </summary>
	[Fact]
	public void RegisteringOnTheTeamPageThenFightingAnOpponentInTheBattle()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			SetPhase(player.Server, 1, 2 * 86400 + 3 * 3600 + 600);
			player.Command("click startGameButton");
			player.Command("wait 3");
			player.Command("click button1");
			player.Command("click wgtFrightClub");
			player.Command("wait 2");
			Assert.Same(PvPState.Instance, State.currentState);
			string page = player.Dump();
			Assert.Contains("arenaName label=\"Hollow Pit\"", page);
			Assert.Contains("countdownDays label=\"2\"", page);
			Assert.Contains("countdownHours label=\"3\"", page);

			player.Command("click buttonUnRegister");
			player.Command("click button2");
			player.Command("wait 1");
			GameServer.PlayerState me = player.Server.State.PlayerByUid(UserData.Instance.User.uid);
			Assert.True((bool)me.Data["pvp"]["registered"]);
			Assert.Contains("buttonRegisterHolder/buttonRegister", player.Dump());

			player.Command("click buttonLockerRoom");
			player.Command("select popupDecks Team 2");
			player.Command("click buttonBack");
			player.Command("wait 1");
			Assert.Equal(1, (int)me.Data["pvp"]["deck_id"]);

			player.Command("click buttonLeaderBoad");
			player.Command("wait 1");
			Assert.Contains("CellContentDefault/lblNameHolder/lblName label=\"Scarecrow Sid\"", player.Dump());
			player.Command("click btnBack");
			player.Command("wait 1");

			SetPhase(player.Server, 3, 20 * 3600);
			player.Command("click buttonBack");
			player.Command("wait 1");
			Assert.Same(MainMenuState.Instance, State.currentState);
			player.Command("click wgtFrightClub");
			player.Command("wait 1");
			player.Command("click buttonLockerRoom");
			player.Command("wait 1");
			JToken first = player.Server.State.Data["pvp"]["opponents"].First(o => (int)o["uid"] == (int)me.Data["pvp"]["opponents"][0]);
			Assert.Contains("CellRoot0/CellContentRoot/CellContentDefault/opponentNameHolder/opponentName label=\"" + first["name"] + "\"", player.Dump());

			player.Command("click tableOpponents/RootTransform/CellRoot0/CellContentRoot/CellContentDefault");
			player.Command("wait 1");
			Assert.Contains("wgtBarOpponentName label=\"" + first["name"] + "\"", player.Dump());
			player.Command("click wgtBtnFight");
			player.Command("wait 1");
			Assert.Same(BattleState.instance, State.currentState);
			Assert.Equal((int)first["uid"], (int)me.Data["pvp"]["fight"]["uid"]);
			BattleData battle = (BattleData)PvPState.Instance.getData(BattleState.instance);
			Assert.Equal(new[] { "Breezel", "Glowmoth" }, battle.monsters.Select(m => m.name));
			Assert.Equal(first["monsters"].Count(), battle.enemies.Length);
		}
	}
}
