using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The dojo, reached from the home village: a team picked from the list and a practice fought.</summary>
public class DojoTests
{
	/// <summary>
	/// Each tapped monster of the list takes the next team slot with its picture; Practice asks /dojo for the enemies and
	/// fights them with the team in slot order; the won practice goes back to the dojo, and Back goes home.
	/// </summary>
	[Fact]
	public void TappedMonstersFillTheSlotsAndTheirPracticeIsWonBackInTheDojo()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.Data["news"] = new JArray();
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				player.Command("click startGameButton");
				player.Command("wait 2");
				player.Command("click wgtDojo");
				player.Command("wait 2");
				Assert.Same(DojoState.Instance, State.currentState);
				string list = player.Dump();
				Assert.Contains("Dojo(Clone)/lblMonsterNumHolder/lblMonsterNum label=\"6/100\"", list);
				Assert.DoesNotMatch("(monsterPrefabHolder/monsterPrefab|lastBehaviorSelectedCell)/", list);

				for (int i = 0; i < 6; i++)
				{
					string cell = "CellRoot" + i + "/CellContentRoot/CellContentDefault";
					string picture = list.Split('\n').Single(l => l.Contains(cell + "/avatarHolder/avatar texture=")).Split('=').Last();
					player.Command("click " + cell);
					string screen = player.Dump();
					Assert.Contains(cell + "/iconCheckOnHolder/iconCheckOn", screen);
					Assert.Contains("Dojo(Clone)/avatar" + i + "/monsterImageHolder/monsterImage texture=" + picture + "\n", screen);
				}

				player.Command("click btnPractise");
				player.Command("wait 1");
				Assert.Same(BattleState.instance, State.currentState);
				BattleController battle = ViewsManager.Instance.GetController<BattleController>();
				string[] team = UserData.Instance.User.monsters.OrderByDescending(m => m.strength).Select(m => m.user_monster_id).ToArray();
				Assert.Equal(team, battle.monsterComponents.Select(m => m.monsterComponent.user_monster_id));
				Assert.Equal(server.State.Data["dojo"]["enemies"].Select(id => (int)id), battle.enemyComponents.Where(e => e != null).Select(e => e.enemyComponent.monster_id));

				for (int i = 0; i < 60 && battle.battleResult == 0; i++)
					player.Command("wait 1");
				player.Command("wait 3");
				Assert.Equal(BattleResult.WIN, battle.battleResult);
				Assert.Same(DojoState.Instance, State.currentState);
				Assert.Contains("Dojo(Clone)/btnPractiseHolder/btnPractise", player.Dump());

				player.Command("click btnBack");
				player.Command("wait 2");
				Assert.Same(MainMenuState.Instance, State.currentState);
			}
		}
	}

	/// <summary>A screen that logs its first analytics event after more than 36 minutes of play (game time in microseconds
	/// past the 32-bit range) still opens and wires its buttons.</summary>
	[Fact]
	public void TheDojoOpenedAfterHalfAnHourOfPlayStillOpensItsHelp()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.Data["news"] = new JArray();
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				player.Command("click startGameButton");
				player.Command("wait 2200");
				player.Command("click wgtDojo");
				player.Command("wait 2");
				player.Command("click btnHelp");
				player.Command("wait 2");
				Assert.Contains("/Help(Clone)/categoryNameHolder/categoryName label=", player.Dump());
			}
		}
	}
}
