/*
 * Drives ServerApi and UserData against the in-process game server and checks how each outcome
 * reaches the caller. A normal fetch fills UserData, and a failing status goes to the error
 * callback and the log. An outdated app, an unknown token and an offline request each show a
 * dialog and call neither callback. The offline cases restart the server on the same port and
 * click the dialog's button to send the request again.
 */
using Xunit;

/// <summary>The API client against the server stand-in: the answer, the app status and the error branches.</summary>
public class ServerApiTests
{
	/// <summary>
	/// Set by the callbacks of the last ReadUser call; null means that callback did not run.
	/// </summary>
	ApiError error;
	UserModel answer;

	void ReadUser(GamePlayer player)
	{
		// Both are cleared first so that a test sees only this call's outcome.
		error = null;
		answer = null;
		ServerApi.Instance.ReadObject<ServerApiResponse<UserModel>, UserModel>(ApiCommon.User,
			(object e) => error = (ApiError)e, (object r) => answer = (UserModel)r);
		// One second of play lets the request complete and its callback run before the test
		// asserts.
		player.Command("wait 1");
	}

	[Fact]
	public void FetchUserDataGetsThePlayerTheServerHolds()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			GameServer.PlayerState held = player.Server.State.PlayerByUid(1000001);
			held.Crystal = 123;
			bool? fetched = null;
			UserData.Instance.FetchUserData(success => fetched = success);
			player.Command("wait 1");

			Assert.True(fetched);
			Assert.Equal(123, UserData.Instance.User.crystal);
			Assert.Equal(held.Monsters.Count, UserData.Instance.User.monsters.Count);
			Assert.Equal((string)held.User["nickname"], UserData.Instance.User.nickname);
		}
	}

	[Fact]
	public void AServerErrorGoesToTheCallerAndToTheLog()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			player.Server.Failing[ApiCommon.User] = 500;
			ReadUser(player);

			Assert.Null(answer);
			Assert.Equal(500, error.code);
			// The log message may arrive after the callback, so this polls up to 50 times at 20
			// ms, about a second, before asserting.
			for (int i = 0; i < 50 && player.LogReceiver.Messages.Count == 0; i++) System.Threading.Thread.Sleep(20);
			Assert.Contains(player.LogReceiver.Messages, m => m.ToString().Contains(ApiCommon.User));
		}
	}

	[Fact]
	public void AnOutdatedAppIsAskedToUpgradeAndGetsNoAnswer()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			// With a minimum app version of 99.0 in the server's config, neither callback runs and
			// the upgrade message shows.
			player.Server.State.Config["min_app_version"] = "99.0";
			ReadUser(player);

			Assert.Null(answer);
			Assert.Null(error);
			Assert.Contains("New version now available", player.Dump());
		}
	}

	[Fact]
	public void AnUnknownAccessTokenShowsTheClockDialogWhoseOkGoesHome()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			// A token from before the server forgot it, as a re-authorization leaves it in the header.
			HttpRequest.AddHeader(new System.Collections.Hashtable { { "AUTHORIZATION", "Bearer forgotten" } });
			ReadUser(player);

			Assert.Null(answer);
			Assert.Null(error);
			Assert.Contains("titleLabel label=\"Whoops\"", player.Dump());
			player.Command("click button1");
			player.Command("wait 1");
			Assert.Same(MainMenuState.Instance, State.currentState);
		}
	}

	[Fact]
	public void OfflineARefusedConnectionOffersARetryThatSendsTheRequestAgain()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			// The port is kept so that the restarted server answers at the address the client
			// already uses.
			int port = player.Server.Port;
			player.Server.Dispose();
			// The stopped server and the unreachable network together end the request in the
			// offline dialog rather than in either callback.
			UnityEngine.Engine.InternetReachability = UnityEngine.NetworkReachability.NotReachable;
			ReadUser(player);

			Assert.Null(answer);
			Assert.Null(error);
			Assert.Contains("No internet connection.", player.Dump());

			UnityEngine.Engine.InternetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
			using (GameServer.GameServer again = GameServer.GameServer.Start(port))
			{
				player.Command("click button1");
				player.Command("wait 1");
				Assert.NotNull(answer);
			}
		}
	}

	/// <summary>Two requests made offline each keep their own parameters: the first one's retry sends its own data.</summary>
	[Fact]
	public void ARetryOfferedOfflineSendsTheParametersOfItsOwnRequest()
	{
		using (GamePlayer player = GamePlayer.Boot())
		{
			int port = player.Server.Port;
			player.Server.Dispose();
			UnityEngine.Engine.InternetReachability = UnityEngine.NetworkReachability.NotReachable;
			// The avatar change is sent before the user read; after the restart, the retry must
			// still carry avatar_type 1, so the first request keeps its parameters despite the
			// second.
			ServerApi.Instance.ReadObject<ServerApiResponse<AvatarSelection>, AvatarSelection>(ApiCommon.ChangeAvatar, "{\"avatar_type\":1}");
			player.Command("wait 1");
			ServerApi.Instance.ReadObject<ServerApiResponse<UserModel>, UserModel>(ApiCommon.User, "{}");
			player.Command("wait 1");

			UnityEngine.Engine.InternetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
			using (GameServer.GameServer again = GameServer.GameServer.Start(port))
			{
				player.Command("click button1");
				player.Command("wait 1");
				Assert.Equal(1, (int)again.State.PlayerByUid(1000001).User["avatar_type"]);
			}
		}
	}
}
