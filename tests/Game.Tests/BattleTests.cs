using System.Collections.Generic;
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

	/// <summary>Goes home, enters the first dungeon, opens box 2, then box 3, which holds a monster: its popup's Fight
	/// starts the battle.</summary>
	static void FightTheThirdBox(GamePlayer player)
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
		player.Command("click boxContainer/3");
		player.Command("wait 1");
		player.Command("click wgtDungeonBtnFight");
	}

	/// <summary>Waits for a monster to wait for the player's command.</summary>
	static Monster NextActive(GamePlayer player, BattleController battle)
	{
		for (int i = 0; i < 100 && (battle.currentActiveMonster == null || battle.currentActiveMonster.GetComponent<Monster>().CurrentState != Monster.States.Active); i++)
			player.Command("wait 0.1");
		return battle.currentActiveMonster.GetComponent<Monster>();
	}

	/// <summary>Draws the skill's shipped stroke on the battle field, 50 pixels a unit, from point to point.</summary>
	static void DrawGesture(GamePlayer player, Skill skill)
	{
		List<Vector2> stroke = GestureRecognitonClass.Load(skill.SkillHint).points;
		player.Command("drag tapArea " + string.Join(" ", stroke.Skip(1).Select((p, i) => (p.x - stroke[i].x) * 50 + " " + (p.y - stroke[i].y) * 50)));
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

	/// <summary>With manual skills, the active monster's skill gesture drawn on the battle field fires that skill (its
	/// cut-in, its SP spent in a dungeon fight); a stroke like none of its skills' gestures is a miss, the attack
	/// with no skill, and so is the gesture of a skill its SP can't pay.</summary>
	[Fact]
	public void ADrawnGestureFiresTheActiveMonstersSkillAndAnUnknownStrokeMisses()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.Data["news"] = new JArray();
			// The team's second monster, the second to act, is 1 SP short of its first skill.
			GameServer.PlayerState me = server.State.GetPlayer("1000001", null, null);
			JObject second = me.Monster((string)me.CurrentDeck["monsters"][1]);
			second["current_sp"] = (int)second["skills"][0]["sp"] - 1;
			second["recover_time"] = 0;
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				Setting.Instance.ChooseSkillAuto = false;
				try
				{
					FightTheThirdBox(player);
					BattleController battle = ViewsManager.Instance.GetController<BattleController>();
					Monster active = NextActive(player, battle);
					player.Command("drag tapArea 100 0 0 100 -50 -50");
					Assert.Equal(Monster.States.Attack, active.CurrentState);
					Assert.Null(battle.GetCurrentActiveSkill());

					// Short of its first skill's SP, the second monster's gesture of that skill is a plain hit.
					active = NextActive(player, battle);
					DrawGesture(player, active.monsterComponent.skills[0]);
					Assert.Equal(Monster.States.Attack, active.CurrentState);
					Assert.Null(battle.GetCurrentActiveSkill());

					active = NextActive(player, battle);
					Skill skill = active.monsterComponent.skills[0];
					float sp = active.monsterComponent.current_sp;
					DrawGesture(player, skill);
					Assert.Contains("cutInLabel label=\"" + skill.name + "\"", player.Dump());
					Assert.Equal(sp - skill.sp, active.monsterComponent.current_sp);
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
				FightTheThirdBox(player);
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
