using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The help screen a Help button opens, and the monster detail popup a long press opens.</summary>
public class HelpTests
{
	/// <summary>Boots with no announcements in the way and walks from the home screen into My team.</summary>
	static GamePlayer BootIntoMyTeam(GameServer.GameServer server)
	{
		server.State.Data["news"] = new JArray();
		GamePlayer player = GamePlayer.Boot(server.Url);
		player.Command("click startGameButton");
		player.Command("wait 2");
		player.Command("click wgtLodge");
		player.Command("wait 2");
		player.Command("click wgtDeck");
		player.Command("wait 1");
		Assert.Same(MyDeckState.Instance, State.currentState);
		return player;
	}

	[Fact]
	public void MyTeamsHelpButtonOpensItsArticleUnderTheLodgeASwipeTurnsItAndBackClosesIt()
	{
		File.Delete(Application.temporaryCachePath + "/help.json");
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		using (GamePlayer player = BootIntoMyTeam(server))
		{
			player.Command("click buttonHelp");
			string dump = player.Dump();
			Assert.Contains("/Help(Clone)/categoryNameHolder/categoryName label=\"The Lodge\"", dump);
			Assert.Contains("CategoryList/categoryNamePrefab(Clone)/Label label=\"Gift Box\"", dump);
			Assert.Contains("helpPopup(Clone)/categoryNameHolder/categoryName label=\"My Team\"", dump);
			Assert.Contains("helpPopup(Clone)/TxtContent label=\"Choose up to six monsters", dump);
			Assert.DoesNotMatch("Holder/(categoryNamePrefab|pageIndicatorPrefab)\\s", dump);

			// A swipe to the left turns the article to the next one of its category.
			player.Command("drag helpPopup(Clone)/touchArea -80 0");
			Assert.Contains("helpPopup(Clone)/categoryNameHolder/categoryName label=\"Gift Box\"", player.Dump());

			player.Command("click helpPopup(Clone)/btnCloseHolder/btnClose");
			player.Command("click Help(Clone)/btnBackHolder/btnBack");
			dump = player.Dump();
			Assert.DoesNotContain("Help(Clone)", dump);
			Assert.DoesNotContain("helpPopup(Clone)", dump);
			Assert.Same(MyDeckState.Instance, State.currentState);

			// Opened again, the screen comes from the saved copy merged with what changed since (nothing).
			player.Command("click buttonHelp");
			Assert.Contains("/Help(Clone)/categoryNameHolder/categoryName label=\"The Lodge\"", player.Dump());
		}
	}

	[Fact]
	public void HoldingAMonsterInMyTeamShowsItsStatsAndSkillsAndSwipingUpClosesIt()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		using (GamePlayer player = BootIntoMyTeam(server))
		{
			GameServer.PlayerState me = server.State.PlayerByUid(UserData.Instance.User.uid);
			JObject held = me.Monster((string)me.CurrentDeck["monsters"][0]);
			// The wheel's front monster opens the same popup.
			player.Command("hold ItemRoot#1/ItemContentRoot/ItemContent 0.5");
			Assert.Contains("lblMonsterNameHolder/lblMonsterName label=\"[402b12]" + (string)held["name"] + "[-]\"", player.Dump());
			player.Command("drag SkillPopup(Clone)/touchComponentHolder/touchComponent 0 120");
			player.Command("click buttonDeckMode");
			player.Command("hold gridMonsters/prefabMonsterRow(Clone) 0.5");
			string dump = player.Dump();
			Assert.Contains("lblMonsterNameHolder/lblMonsterName label=\"[402b12]" + (string)held["name"] + "[-]\"", dump);
			Assert.Contains("lblHPHolder/lblHP label=\"" + (int)held["hp"] + "\"", dump);
			Assert.Contains("lblAttackHolder/lblAttack label=\"" + (int)held["attack"] + "\"", dump);
			Assert.DoesNotMatch("Holder/prefabSkill\\s", dump);
			foreach (JToken skill in held["skills"])
				Assert.Contains("skillNameHolder/skillName label=\"" + (string)skill["skill_name"] + "\"", dump);

			player.Command("drag SkillPopup(Clone)/touchComponentHolder/touchComponent 0 120");
			Assert.DoesNotContain("SkillPopup(Clone)", player.Dump());
		}
	}
}
