using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Rules of the battle's turns.</summary>
public class BattleRuleTests
{
	/// <summary>The dungeon Barn's boss box as a dojo practice: a level-25 deck against a Goblin Grunt and an Emberpup of
	/// level 2. The Grunt's gauge (0.9 s) refills within its own turn; the monsters queued meanwhile still get theirs and win.</summary>
	[Fact]
	public void AFastEnemyDoesNotLockTheQueuedMonstersOut()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		{
			server.State.Data["news"] = new JArray();
			GameServer.PlayerState me = server.State.GetPlayer("1000001", null, null);
			foreach (JObject m in me.Monsters.Children<JObject>())
			{
				server.State.SetLevel(m, 25);
				m["current_hp"] = m["hp"];
			}
			using (GamePlayer player = GamePlayer.Boot(server.Url))
			{
				player.Command("click startGameButton");
				player.Command("wait 2");
				player.Command("click wgtDojo");
				player.Command("wait 2");
				BattleData data = new BattleData();
				data.monsters = UserData.Instance.User.GetDeckMonsters().Where(m => m != null).ToArray();
				data.enemies = new[] { server.State.NewMonster(10, 2), server.State.NewMonster(1, 2) }
					.Select(e => JsonFx.Json.JsonReader.Deserialize<MonsterStats>(e.ToString())).ToArray();
				DojoState.Instance.GotoBattle(data);
				player.Command("wait 1");
				BattleController battle = ViewsManager.Instance.GetController<BattleController>();
				player.Command("wait 15");
				Assert.Equal(BattleResult.WIN, battle.battleResult);
			}
		}
	}
}
