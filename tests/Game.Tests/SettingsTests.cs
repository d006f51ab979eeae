/*
 * Checks that the start page's settings button appears only on a second boot with the same
 * preferences file, and that opening and closing the settings returns to the start page.
 */
using System;
using System.IO;
using Xunit;

/// <summary>The settings reached from the start page by a user who logged in before.</summary>
public class SettingsTests
{
	[Fact]
	public void AReturningUserOpensTheSettingsFromTheStartPageAndComesBack()
	{
		// Preferences go to a fresh temp file named by a GUID, so the first boot starts with none;
		// the finally block clears the variable and deletes the file.
		string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		try
		{
			using (GameServer.GameServer server = GameServer.GameServer.Start())
			{
				using (GamePlayer first = GamePlayer.Boot(server.Url))
				{
					Assert.DoesNotContain("settingButton", first.Dump());
				}
				// The second boot shares both the server and the preferences file with the first,
				// and now shows the settings button.
				using (GamePlayer player = GamePlayer.Boot(server.Url))
				{
					Assert.Same(StartState.instance, State.currentState);
					Assert.Contains("settingButton", player.Dump());

					player.Command("click settingButton");
					string screen = player.Dump();
					Assert.Contains("/Settings(Clone)/", screen);
					Assert.DoesNotContain("startGameButton", screen);

					player.Command("click Settings(Clone)/backButtonHolder/backButton");
					player.Command("wait 1");
					screen = player.Dump();
					Assert.DoesNotContain("/Settings(Clone)/", screen);
					Assert.Contains("startGameButton", screen);
					Assert.Contains("settingButton", screen);
				}
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", null);
			File.Delete(prefs);
		}
	}
}
