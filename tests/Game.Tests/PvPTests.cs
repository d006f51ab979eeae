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

	/// <summary>Plays on, a second at a time, until the screen shows text.</summary>
	static void WaitFor(GamePlayer player, string text)
	{
		for (int i = 0; i < 120 && !player.Dump().Contains(text); i++)
			player.Command("wait 1");
		Assert.Contains(text, player.Dump());
	}

	/// <summary>
	/// The team page of the week: the arena, its countdown, registering (YES in the box) and the PvP team chosen in the
	/// locker room; the board, its "Find me" and reward posters. Then the battle phase: the opponents, the strongest tapped and
	/// fought; the fallen team's revive, paid and then short of crystals; the lost fight saved.
	/// </summary>
	[Fact]
	public void RegisteringOnTheTeamPageThenLosingToAnOpponentInTheBattle()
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
			Assert.Contains("currentMonsterName label=\"Breezel\"", player.Dump());
			Assert.DoesNotMatch("Holder/(ellipseDefaultItem|spriteMonsterShadowPrefab|prefabLeaderCheck|prefabRemoveCheck)\\s", player.Dump());
			player.Command("hold ItemRoot#1/ItemContentRoot/ItemContent 0.5");
			Assert.Contains("SkillPopup(Clone)/lblMonsterNameHolder/lblMonsterName label=\"[402b12]Breezel[-]\"", player.Dump());
			player.Command("drag SkillPopup(Clone)/touchComponentHolder/touchComponent 0 120");
			// The list view's rows show the team's skills.
			player.Command("click buttonDeckMode");
			Assert.Contains("gridMonsters/prefabMonsterRow(Clone)/gridSkillsHolder/gridSkills/skill0 texture=", player.Dump());
			player.Command("click buttonBack");
			player.Command("wait 1");
			Assert.Equal(1, (int)me.Data["pvp"]["deck_id"]);

			player.Command("click buttonLeaderBoad");
			player.Command("wait 1");
			Assert.Contains("CellContentDefault/lblNameHolder/lblName label=\"Scarecrow Sid\"", player.Dump());
			player.Command("click btnFindMe");
			player.Command("wait 1");
			Assert.Contains("CellRoot7/CellContentRoot/CellContentDefault/lblNameHolder/lblName label=\"Player\"", player.Dump());
			// The player's row, the last of 8 rows of 160, ends inside the view the table has scrolled to.
			UITableView2 table = player.Find("tableOpponents").GetComponent<UITableView2>();
			Assert.True(table.transform.localPosition.y + table.panel.clipRange.w >= 8 * 160);
			player.Command("click btnRankPage");
			Assert.DoesNotMatch("Holder/prefabOpponentCell\\s", player.Dump());
			player.Command("click backgroundOverlay");
			player.Command("click btnReward");
			Assert.Contains("rewardPopup(Clone)/pagePrefabHolder/pagePrefab(Clone)/Content texture=pvp_reward_hollow_pit", player.Dump());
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
			JArray list = (JArray)me.Data["pvp"]["opponents"];
			JToken strongest = player.Server.State.Data["pvp"]["opponents"].First(o => (int)o["uid"] == (int)list.Last());
			string cell = "tableOpponents/RootTransform/CellRoot" + (list.Count - 1) + "/CellContentRoot/CellContentDefault";
			string opponents = player.Dump();
			Assert.Contains(cell + "/opponentNameHolder/opponentName label=\"" + strongest["name"] + "\"", opponents);
			Assert.Contains(cell + "/opponentVPHolder/opponentVP label=\"Reward [9a0902]30 VP\"", opponents);
			Assert.DoesNotMatch("Holder/(prefabOpponentCell|prefabOpponentCellBottomPadding)\\s", opponents);

			player.Command("click " + cell);
			player.Command("wait 1");
			Assert.Contains("wgtBarOpponentName label=\"" + strongest["name"] + "\"", player.Dump());
			player.Command("click wgtBtnFight");
			player.Command("wait 1");
			Assert.Same(BattleState.instance, State.currentState);
			Assert.Equal((int)strongest["uid"], (int)me.Data["pvp"]["fight"]["uid"]);
			BattleData battle = (BattleData)PvPState.Instance.getData(BattleState.instance);
			Assert.Equal(new[] { "Breezel", "Glowmoth" }, battle.monsters.Select(m => m.name));
			Assert.Equal(strongest["monsters"].Count(), battle.enemies.Length);

			// The team falls: reviving both is offered at its cost and paid; when it falls again the crystals left fall short.
			string offer = "RecoverPopup(Clone)/messageLabelHolder/messageLabel label=\"You have {0} crystals.\\nRevive all your monsters for 4 crystals?";
			WaitFor(player, string.Format(offer, 11));
			me.Crystal = 5;
			player.Command("click RecoverPopup(Clone)/button2Holder/button2");
			player.Command("wait 1");
			Assert.Equal(1, me.Crystal);
			Assert.All(battle.monsters, m => Assert.Equal((double)me.Monster(m.user_monster_id)["hp"], (double)me.Monster(m.user_monster_id)["current_hp"]));
			WaitFor(player, string.Format(offer, 1));
			player.Command("click RecoverPopup(Clone)/button2Holder/button2");
			player.Command("wait 1");
			Assert.Contains("SmallPopup(Clone)/messageLabelHolder/messageLabel label=\"You have 1 crystals, but you need 4 to revive all your monsters.\"", player.Dump());

			// Not reviving saves the lost fight.
			player.Command("click SmallPopup(Clone)/button2Holder/button2");
			player.Command("wait 2");
			Assert.Same(PvPState.Instance, State.currentState);
			Assert.Equal(1, (int)me.Data["pvp"]["lose_num"]);
			Assert.Equal(JTokenType.Null, me.Data["pvp"]["fight"].Type);
		}
	}
}
