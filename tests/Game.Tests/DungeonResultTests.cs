using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The dungeon's exit: the clear, its result, the skills learned and the awakening offered after it.</summary>
public class DungeonResultTests
{
	/// <summary>Boots against a server whose player, made before the login, is in the Barn with its two fights won and
	/// the pumpkin by the entrance left.</summary>
	static GamePlayer BootInTheBarn(GameServer.GameServer server)
	{
		server.State.Data["news"] = new JArray();
		server.State.GetPlayer("1000001", null, null).User["current_dungeon"] = new JObject
		{
			["dungeon_id"] = 2011, ["level"] = 1, ["current_position"] = 4, ["collect_pumpkin"] = 0,
			["cleared_boxes"] = new JArray(3, 4), ["pumpkins"] = new JArray()
		};
		return GamePlayer.Boot(server.Url);
	}

	/// <summary>Goes on with the run from home, takes the pumpkin and walks out of the exit. The pumpkin's draw, the result
	/// and the notice of the leader's awakening follow; OK on the notice asks Yes or No. Answers the leader as the server holds it.</summary>
	static JObject RunToTheAwakening(GameServer.GameServer server, GamePlayer player)
	{
		GameServer.PlayerState me = server.State.PlayerByUid(1000001);
		player.Command("click startGameButton");
		player.Command("wait 2");
		player.Command("click wgtAdventure");
		player.Command("wait 3");
		Assert.Same(DungeonState.instance, State.currentState);
		player.Command("click boxContainer/2");
		player.Command("wait 2");
		player.Command("click boxContainer/5");
		player.Command("wait 1");
		Assert.Contains("gachaAnimPrefab(Clone)/offset/text_combo label=\"+50\"", player.Dump());
		player.Command("wait 7");
		string result = player.Dump();
		Assert.Contains("DungeonResultPopup(Clone)/seedAnimHolder/seedAnim/targetLabelHolder/targetLabel label=\"" + me.Seed + "\"", result);
		Assert.Contains("myMonstersContainer/myMonster2/Icon texture=0003", result);
		Assert.DoesNotMatch("DungeonResultPopup\\(Clone\\)/(starEffectPrefab|monsterLevelUpPrefab)Holder/", result);
		player.Command("wait 10");
		Assert.Contains("messageLabel label=\"Fire Claw can awaken into Blaze Claw!\"", player.Dump());
		player.Command("click AwakenSkillNoticePopup(Clone)/button1Holder/button1");
		player.Command("wait 1");
		Assert.Contains("labelConfirmation label=\"Do you want to awaken this skill?\"", player.Dump());
		return me.Monster((string)me.CurrentDeck["monsters"][0]);
	}

	[Fact]
	public void ADungeonRunToItsExitShowsTheResultAndAnAwakeningAcceptedReachesTheServer()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			using (GamePlayer player = BootInTheBarn(server))
			{
				JObject leader = RunToTheAwakening(server, player);
				player.Command("click AwakenSkillPopup(Clone)/button2Holder/button2");
				player.Command("wait 1");
				Assert.Contains("awakenSkillPrefab(Clone)/skillNameHolder/skillName label=\"Blaze Claw\"", player.Dump());
				player.Command("wait 6");
				// The third monster learned a skill on the clear.
				Assert.Contains("learningSkillPrefab(Clone)/skillNameHolder/skillName label=\"Quake\"", player.Dump());
				player.Command("wait 8");

				// The awakening reached the server; the user was read again and the stage map shows.
				Assert.Equal(new[] { 13, 2 }, leader["skills"].Select(k => (int)k["skill_id"]));
				Assert.Equal(new[] { 13, 2 }, UserData.Instance.User.getMonsterByID((string)leader["user_monster_id"]).skills.Select(k => k.skill_id));
				Assert.Same(StageState.instance, State.currentState);
			}
		}
	}

	[Fact]
	public void AFailedAnswerOffersRetryWhichSendsTheNoAndTheSkillStays()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			using (GamePlayer player = BootInTheBarn(server))
			{
				JObject leader = RunToTheAwakening(server, player);
				server.Failing["/adventure/dungeon/awaken_skill"] = 500;
				player.Command("click AwakenSkillPopup(Clone)/button1Holder/button1");
				player.Command("wait 8");
				Assert.Contains("button1Holder/button1/textLabelHolder/textLabel label=\"Retry\"", player.Dump());
				Assert.Contains("button2Holder/button2/textLabelHolder/textLabel label=\"Quit\"", player.Dump());

				server.Failing.Remove("/adventure/dungeon/awaken_skill");
				player.Command("click button1");
				player.Command("wait 2");
				Assert.Equal(2, server.Log.Count(l => l.Contains("/adventure/dungeon/awaken_skill ")));
				Assert.Equal(new[] { 1, 2 }, leader["skills"].Select(k => (int)k["skill_id"]));
				Assert.Same(StageState.instance, State.currentState);
			}
		}
	}
}
