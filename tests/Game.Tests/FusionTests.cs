using System.Linq;
using Xunit;

/// <summary>The mixing screen, reached from the Lodge: enhancing and inheriting, and selling a monster for seeds.</summary>
public class FusionTests
{
	/// <summary>
	/// Opens the mixing screen; the monsters given (by monster id) are made after the starters and the day's login bonus
	/// monster, so the newest of them is the base the screen takes.
	/// </summary>
	static GameServer.PlayerState OpenFusion(GamePlayer player, params int[] monsterIds)
	{
		player.Command("click startGameButton");
		player.Command("wait 2");
		GameServer.PlayerState me = player.Server.State.PlayerByUid(1000001);
		foreach (int id in monsterIds) me.Monsters.Add(player.Server.State.NewMonster(id, 1));
		player.Command("click wgtLodge");
		player.Command("wait 1");
		player.Command("click wgtFusion");
		player.Command("wait 2");
		return me;
	}

	[Fact]
	public void TheMixScreenShowsTheSeedsAndTheMonsters()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			OpenFusion(player);
			Assert.Same(FusionState.Instance, State.currentState);

			string screen = player.Dump();
			Assert.Contains("FusionNew(Clone)/numberOfSeedsHolder/numberOfSeeds label=\"" + player.Server.State.PlayerByUid(1000001).Seed + "\"", screen);
			Assert.Contains(player.Server.Log, l => l == "/v1/mix 200");
			Assert.DoesNotMatch("Holder/(prefabCell|prefabSkillCell|fusionAnimation)\\s", screen);
		}
	}

	/// <summary>
	/// Enhance: a new Emberpup is the base, the day's Emberpup the first material offered and picked, Start asks for the
	/// seeds, Yes mixes; after the animation the result shows and the server has spent the seeds, removed the material
	/// and given each of the base's fire skills the exp of the material's two fire skills. A swipe closes the result.
	/// </summary>
	[Fact]
	public void EnhancingSpendsTheSeedsAndTheMaterialAndRaisesTheBaseSkills()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			GameServer.PlayerState me = OpenFusion(player, 1);
			int seeds = me.Seed;

			player.Command("click btnEnhance");
			player.Command("click selectMC/tableViewHolder/tableView/RootTransform/CellRoot0/CellContentRoot/CellContentTypeMonster");
			Fusion fusion = (Fusion)FusionState.Instance.getController();
			string baseId = fusion.baseMonster.user_monster_id, materialId = fusion.selectedMonster.Single().user_monster_id;
			player.Command("click btnStart");
			Assert.Contains("confirmMessage label=\"You will use [9ac429]100 Seeds[-]...\"", player.Dump());
			player.Command("click buttonConfirmYes");
			player.Command("wait 10");

			Assert.Contains("resultPopup(Clone)/txtMonsterNameHolder/txtMonsterName label=\"[402b12]Emberpup[-]\"", player.Dump());
			Assert.Equal(seeds - 100, me.Seed);
			Assert.Null(me.Monster(materialId));
			Assert.All(me.Monster(baseId)["skills"], s => Assert.Equal((2, 20), ((int)s["skill_level"], (int)s["exp"])));

			player.Command("drag resultPopup(Clone)/objBackgroundHolder/objBackground 0 300");
			player.Command("wait 3");
			Assert.DoesNotContain("resultPopup(Clone)", player.Dump());
			Assert.Contains("FusionNew(Clone)/btnEnhanceHolder/btnEnhance", player.Dump());
		}
	}

	/// <summary>
	/// Inherit: a new Nightwing is the base, the day's Emberpup the material; the five skills of the two are picked (the
	/// list scrolled for the last), Start asks for the seeds, Yes mixes; the server gives the base the five skills.
	/// </summary>
	[Fact]
	public void InheritingGivesTheBaseTheFiveSkillsPicked()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			GameServer.PlayerState me = OpenFusion(player, 8);
			string cell = "selectMC/tableViewHolder/tableView/RootTransform/CellRoot{0}/CellContentRoot/CellContentTypeSkill";

			player.Command("click btnInherit");
			player.Command("click btnStart");
			for (int i = 0; i < 4; i++) player.Command("click " + string.Format(cell, i));
			player.Command("drag " + string.Format(cell, 3) + " 0 400");
			player.Command("click " + string.Format(cell, 4));
			string baseId = ((Fusion)FusionState.Instance.getController()).baseMonster.user_monster_id;
			player.Command("click btnStart");
			Assert.Contains("confirmMessage label=\"You will use [9ac429]900 Seeds[-]...\"", player.Dump());
			player.Command("click buttonConfirmYes");
			player.Command("wait 10");

			Assert.Contains("resultPopup(Clone)/txtMonsterNameHolder/txtMonsterName label=\"[402b12]Nightwing[-]\"", player.Dump());
			Assert.Equal(new[] { 11, 10, 8, 1, 2 }, me.Monster(baseId)["skills"].Select(s => (int)s["skill_id"]));
		}
	}

	/// <summary>
	/// Selling: a swipe to the sell page, which lists the three monsters outside a deck, one row each; the first chosen, Sell
	/// quotes the seeds, Yes sells it; the server has removed it and added its seeds, and the screen reloads on the sell page
	/// with the new balance.
	/// </summary>
	[Fact]
	public void SellingAFreeMonsterTurnsItIntoSeeds()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			GameServer.PlayerState me = OpenFusion(player, 1, 2);
			int seeds = me.Seed;

			player.Command("drag scroller -300 0");
			string page = player.Dump();
			Assert.Contains("titleHolder/title label=\"MONSTERS\"", page);
			Assert.Contains("numberOfMonsters label=\"3/3\"", page);
			Assert.Equal(3, page.Split('\n').Count(l => l.Contains("sellMC/tableViewHolder/tableView/RootTransform/CellRoot") && l.EndsWith("/CellContentTypeSell")));

			player.Command("click sellMC/tableViewHolder/tableView/RootTransform/CellRoot0/CellContentRoot/CellContentTypeSell");
			string sold = ((Fusion)FusionState.Instance.getController()).sellMC.selectedMonster.Single().user_monster_id;
			player.Command("click buttonConfirmSellMonster");
			Assert.Contains("txtConfirm label=\"Reverse morph monsters into [9ac528] 60 seeds?[-]\"", player.Dump());
			player.Command("click sellPopup(Clone)/btnYesHolder/btnYes");
			player.Command("wait 2");

			Assert.Null(me.Monster(sold));
			Assert.Equal(seeds + 60, me.Seed);
			page = player.Dump();
			Assert.Contains("numberOfSeeds label=\"" + me.Seed + "\"", page);
			Assert.Contains("numberOfMonsters label=\"2/2\"", page);
		}
	}
}
