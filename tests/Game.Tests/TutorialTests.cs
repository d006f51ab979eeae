/*
 * Checks tutorial flows by seeding the server's player 1000001 with a tutorial record and booting
 * against that server. The opening story steps through its text, reveals Adventure with a hint
 * finger and leads to the stage map. Step 21 returns to the menu in tutorial mode 2 and points at
 * the pumpkin patch. The Lodge's story shows only on the first visit. Screens are checked by
 * searching the dump for object paths and labels.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The tutorial: a new player's opening story in the burnt village, the menu's pumpkin step, and the mission stories.</summary>
public class TutorialTests
{
	/// <summary>Boots against a server whose player is at a step of an unfinished tutorial.</summary>
	static GamePlayer BootInTutorial(GameServer.GameServer server, int placeId, int stepId, string opening)
	{
		// The record is left unfinished (status 0) with the given place, step and opening place
		// ids, and no completed places. The JSON is built by concatenation, so opening must
		// already be JSON array text such as "[2, 8]".
		server.State.GetPlayer("1000001", null, null).Data["tutorial"] = JObject.Parse("{\"tutorial_status\": 0, \"current_place_id\": " + placeId
			+ ", \"current_step_id\": " + stepId + ", \"opening_place_ids\": " + opening + ", \"complete_place_ids\": []}");
		return GamePlayer.Boot(server.Url);
	}

	static string Line(string screen, string name)
	{
		// Finds the first dump line whose path ends in the named object, followed either by a
		// space and its properties or by the line's end. It returns null when no such line exists,
		// which the tests read as the object not being shown.
		return screen.Split('\n').FirstOrDefault(l => l.Contains("/" + name + " ") || l.EndsWith("/" + name));
	}

	[Fact]
	public void ANewPlayerIsToldTheStoryInTheBurntVillageAndSentOnToTheStageMap()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		using (GamePlayer player = BootInTutorial(server, 2, 1, "[2]"))
		{
			player.Command("click startGameButton");
			player.Command("wait 3");
			Assert.Same(MainMenuState.Instance, State.currentState);
			string screen = player.Dump();
			Assert.Contains("page1Background texture=destroyed_village", screen);
			Assert.Contains("textBox label=\"Welcome, keeper! Wild monsters roam the Hollow.\"", screen);
			// The buildings are hidden, Adventure's tile is not shown yet.
			Assert.Null(Line(screen, "wgtPumpkin"));
			Assert.Null(Line(screen, "Adventure"));

			player.Command("click storyBoard");
			player.Command("wait 2");
			Assert.Contains("textBox label=\"Take your team into the Barn.\"", player.Dump());
			player.Command("click storyBoard");
			player.Command("wait 1");
			screen = player.Dump();
			Assert.DoesNotContain("Take your team", screen);
			Assert.NotNull(Line(screen, "Adventure"));
			Assert.NotNull(Line(screen, "hintFinger/Child0"));

			player.Command("click wgtAdventure");
			player.Command("wait 2");
			Assert.Same(StageState.instance, State.currentState);
			JObject tutorial = server.State.PlayerByUid(1000001).Tutorial;
			// Reaching the stage map moves the server's step from 1 to 2 while the tutorial stays
			// unfinished.
			Assert.Equal(2, (int)tutorial["current_step_id"]);
			Assert.Equal(0, (int)tutorial["tutorial_status"]);
		}
	}

	[Fact]
	public void BackFromTheFirstDungeonTheMenuUnlocksThePumpkinPatchAndPointsAtIt()
	{
		using (GameServer.GameServer server = GameServer.GameServer.Start())
		using (GamePlayer player = BootInTutorial(server, 2, 21, "[2, 8]"))
		{
			player.Command("click startGameButton");
			player.Command("wait 4");
			Assert.Same(MainMenuState.Instance, State.currentState);
			// Step 21 at place 2 puts the home menu's controller in tutorial mode 2.
			Assert.Equal(2, ((HomeMenu)MainMenuState.Instance.getController()).TutorialMode);
			Assert.Contains("textBox label=\"Well fought! The pumpkin patch is yours again.\"", player.Dump());

			player.Command("click storyBoard");
			player.Command("wait 1");
			player.Command("click storyBoard");
			player.Command("wait 2");
			Assert.NotNull(Line(player.Dump(), "wgtPumpkin/Finger"));
			JObject tutorial = server.State.PlayerByUid(1000001).Tutorial;
			// Pointing at the pumpkin patch leaves the server's step at 21.
			Assert.Equal(21, (int)tutorial["current_step_id"]);

			player.Command("click wgtPumpkin");
			player.Command("wait 2");
			Assert.Same(PumpkinState.Instance, State.currentState);
		}
	}

	[Fact]
	public void TheLodgeTellsItsMissionStoryOnce()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			player.Command("click startGameButton");
			player.Command("wait 2");
			player.Command("click wgtLodge");
			player.Command("wait 3");
			Assert.Contains("textBox label=\"This is the Lodge.\"", player.Dump());
			player.Command("click storyBoard");
			player.Command("wait 2");
			Assert.Contains("textBox label=\"Your team, gifts and news wait for you here.\"", player.Dump());
			player.Command("click storyBoard");
			player.Command("wait 2");
			Assert.DoesNotContain("Your team, gifts and news", player.Dump());

			player.Command("click backToHome");
			player.Command("wait 2");
			player.Command("click wgtLodge");
			player.Command("wait 2");
			Assert.Same(LodgeState.Instance, State.currentState);
			// On the second visit the Lodge opens straight into its state without its first story
			// line.
			Assert.DoesNotContain("This is the Lodge.", player.Dump());
		}
	}
}
