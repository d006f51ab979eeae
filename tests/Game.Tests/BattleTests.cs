using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle: a dojo practice won and lost, and a dungeon box fought.</summary>
public class BattleTests
{
	/// <summary>Goes home and opens the dojo, then starts a practice as the dojo's Practice button does, with the deck
	/// against one enemy of the given level (DojoTests picks the monsters through the screen).</summary>
	static BattleController PracticeAgainst(GamePlayer player, GameServer.GameServer server, int enemyLevel)
	{
		player.Command("click startGameButton");
		player.Command("wait 2");
		player.Command("click wgtDojo");
		player.Command("wait 2");
		BattleData data = new BattleData();
		data.monsters = UserData.Instance.User.GetDeckMonsters().Where(m => m != null).ToArray();
		data.enemies = new[] { JsonFx.Json.JsonReader.Deserialize<MonsterStats>(server.State.NewMonster(10, enemyLevel).ToString()) };
		DojoState.Instance.GotoBattle(data);
		player.Command("wait 1");
		Assert.Same(BattleState.instance, State.currentState);
		return ViewsManager.Instance.GetController<BattleController>();
	}

	[Fact]
	public void ADojoPracticeIsWonWithAutoSkillsAndLeavesTheMonstersAsTheyWere()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.Data["news"] = new JArray();
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				BattleController battle = PracticeAgainst(player, server, 1);
				MonsterStats first = battle.monsterComponents[0].monsterComponent;
				float hp = first.current_hp;
				Assert.Contains("monstersHolder/Monster0/hpBarHolder/hpBar", player.Dump());
				Assert.Contains("enemiesHolder/Enemy0", player.Dump());

				player.Command("wait 20");
				Assert.Equal(BattleResult.WIN, battle.battleResult);
				Assert.True(battle.enemyComponents[0].enemyComponent.IsDead);
				Assert.Same(DojoState.Instance, State.currentState);
				Assert.Equal(hp, first.current_hp);
			}
		}
	}

	[Fact]
	public void WithManualSkillsAnUncommandedTeamLosesAndATapCommandsAnAttack()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.Data["news"] = new JArray();
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				Setting.Instance.ChooseSkillAuto = false;
				try
				{
					BattleController battle = PracticeAgainst(player, server, 8);
					// A monster's turn comes; a tap is its physical attack.
					for (int i = 0; i < 50 && battle.currentActiveMonster == null; i++)
						player.Command("wait 0.1");
					Assert.NotNull(battle.currentActiveMonster);
					MonsterStats enemy = battle.enemyComponents[0].enemyComponent;
					float enemyHp = enemy.current_hp;
					Monster active = battle.currentActiveMonster.GetComponent<Monster>();
					player.Command("click tapArea");
					Assert.Equal(Monster.States.Attack, active.CurrentState);
					player.Command("wait 1.5");
					Assert.True(enemy.current_hp < enemyHp);

					// Left without commands the team falls; a practice offers no revive and goes back to the dojo.
					for (int i = 0; i < 120 && battle.battleResult == 0; i++)
						player.Command("wait 1");
					player.Command("wait 3");
					Assert.Equal(BattleResult.LOSE, battle.battleResult);
					Assert.Same(DojoState.Instance, State.currentState);
				}
				finally
				{
					Setting.Instance.ChooseSkillAuto = true;
				}
			}
		}
	}

	[Fact]
	public void ADungeonBoxFightWonIsReportedAndClearsTheBox()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.Data["news"] = new JArray();
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				player.Command("click startGameButton");
				player.Command("wait 2");
				player.Command("click wgtAdventure");
				player.Command("wait 2");
				player.Command("click AdvAreaMap(Clone)/areaContainerHolder/areaContainer/Area2/Button");
				player.Command("wait 3");
				player.Command("click _container/201/state");
				player.Command("wait 1");
				player.Command("click containerDungeon/0");
				player.Command("wait 3");
				player.Command("click boxContainer/2");
				player.Command("wait 2");

				// Box 3 holds a monster: its popup's Fight starts the battle.
				player.Command("click boxContainer/3");
				player.Command("wait 1");
				player.Command("click wgtDungeonBtnFight");
				player.Command("wait 2");
				Assert.Same(BattleState.instance, State.currentState);
				player.Command("wait 20");
				Assert.Same(DungeonState.instance, State.currentState);
				Assert.Equal((int)BattleResult.WIN, DungeonState.instance.BoxResult.result);
				GameServer.PlayerState me = server.State.PlayerByUid(1000001);
				Assert.Contains(3, me.User["current_dungeon"]["cleared_boxes"].Select(b => (int)b));
			}
		}
	}
}
