/*
 * Loads developer test scenes by name through GamePlayer.Boot and checks what each puts on screen
 * or in its components: the protocol handler's reply text, a list view's rows and a scroll grid's
 * children.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The developer test scenes, each loaded as the Player's --scene loads it.</summary>
public class SceneTests
{
	/// <summary>The text the protocol handler shows in its text area.</summary>
	static string Message(GamePlayer player)
	{
		TestServerProtocolHandler h = player.SceneRoot.GetComponent<TestServerProtocolHandler>();
		// The handler's private instance field _message is read by reflection; if that field is
		// renamed, GetField returns null and GetValue throws.
		return (string)typeof(TestServerProtocolHandler).GetField("_message", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(h);
	}

	[Fact]
	public void TheProtocolHandlerShowsWhatTheServerAnswers()
	{
		using (GamePlayer player = GamePlayer.Boot(null, "TestServerProtocolHandler"))
		{
			player.Command("click Adventure");
			Assert.StartsWith("OnSuccess:", Message(player));
			Assert.Contains("\"area_id\":2", Message(player));

			player.Command("click Common");
			player.Command("click MonsterStatus");
			// One status for each of a new player's monsters.
			Assert.StartsWith("OnSuccess:{\"monsters\":[", Message(player));
			// Counting "current_hp" keys in the reply text gives the number of monster statuses,
			// which must equal the size of the server's new_player monsters list.
			Assert.Equal(player.Server.State.Data["new_player"]["monsters"].Count(), Regex.Matches(Message(player), "\"current_hp\":").Count);
		}
	}

	[Fact]
	public void TheListViewShowsItsFriendRows()
	{
		using (GamePlayer player = GamePlayer.Boot(null, "TestListView"))
		{
			string dump = player.Dump();
			// Exactly 30 rows match the pattern, and one of them is Position 29.
			Assert.Equal(30, Regex.Matches(dump, "/username label=\"Position \\d+\"").Count);
			Assert.Contains("/username label=\"Position 29\"", dump);
		}
	}

	[Fact]
	public void TheScrollGridsViewFillsItsGrid()
	{
		using (GamePlayer player = GamePlayer.Boot(null, "TestScrollGridsView"))
		{
			Assert.Equal(120, player.Find("scrollGridsView/gridHolder/grid").transform.childCount);
			Assert.Contains("/grid/119\n", player.Dump());
		}
	}
}
