/*
 * Drives the cafe screen against the test server. ToCafe boots the game, closes the home notice,
 * creates two other players with one request pending, and opens the cafe. TypeCode enters a code
 * through the invitation popup. One test accepts the request and adds a friend by invite code. The
 * other expects both the player's own code and an unknown code to be refused.
 */
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The cafe: friend requests answered, invitation codes entered.</summary>
public class CafeTests
{
	/// <summary>
	/// The pending request is written to the server before the cafe is opened, and the first test
	/// then finds it in the incoming grid.
	/// </summary>
	static GamePlayer ToCafe(out GameServer.PlayerState me, out GameServer.PlayerState alice, out GameServer.PlayerState bob)
	{
		GamePlayer player = GamePlayer.Boot();
		player.Command("click startGameButton");
		player.Command("wait 2");
		// The home screen's notice popup is acknowledged first.
		player.Command("click button1");
		player.Command("wait 2");
		GameServer.ServerState state = player.Server.State;
		me = state.PlayerByUid(UserData.Instance.User.uid);
		alice = state.GetPlayer("2000001", "Alice", null);
		bob = state.GetPlayer("2000002", "Bob", null);
		// Alice has asked to be a friend.
		alice.Data["friend_requests"] = new JArray(me.Uid);
		player.Command("click wgtCafe");
		player.Command("wait 2");
		Assert.Same(CafeState.Instance, State.currentState);
		return player;
	}

	/// <summary>What the player types in the invitation popup.</summary>
	static void TypeCode(GamePlayer player, string code)
	{
		player.Command("click buttonInvite");
		player.Command("wait 1");
		player.Command("type friendInput " + code);
		player.Command("click OKButton");
		player.Command("wait 2");
	}

	[Fact]
	public void AnAcceptedRequestAndAnInvitationCodeMakeFriends()
	{
		GameServer.PlayerState me, alice, bob;
		using (GamePlayer player = ToCafe(out me, out alice, out bob))
		{
			Assert.Contains("gridIncoming/" + alice.Uid + "/usernameHolder/username label=\"Alice\"", player.Dump());
			// The row template is kept out of sight: no empty row shows.
			Assert.DoesNotContain("username label=\"\"", player.Dump());
			// Tapping the incoming row and then button1 accepts the request. The server then lists
			// exactly that one friend and a requested count of zero.
			player.Command("click gridIncoming/" + alice.Uid);
			player.Command("click button1");
			player.Command("wait 2");
			Assert.Equal(new[] { alice.Uid }, ((JArray)me.Data["friends"]).ToObject<int[]>());
			Assert.Equal(0, (int)me.User["num_requested_friend"]);
			Assert.Contains("gridFriends/" + alice.Uid + "/usernameHolder/username label=\"Alice\"", player.Dump());

			// The invite code creates the friendship on both sides: the other player's friends
			// hold this player, and the counter reads 2 of 30.
			TypeCode(player, GameServer.GameServer.InviteCode(bob));
			Assert.Equal(new[] { me.Uid }, ((JArray)bob.Data["friends"]).ToObject<int[]>());
			Assert.Contains("gridFriends/" + bob.Uid + "/usernameHolder/username label=\"Bob\"", player.Dump());
			Assert.Contains("labelFriendNum label=\"2/30\"", player.Dump());
		}
	}

	[Fact]
	public void OnesOwnCodeOrAnUnknownOneIsRefusedAndThePopupStaysOpen()
	{
		GameServer.PlayerState me, alice, bob;
		using (GamePlayer player = ToCafe(out me, out alice, out bob))
		{
			// Each code must fail in the same way: a 400 logged for /v1/social/invite, the
			// validation notice visible, and no friend added.
			foreach (string code in new[] { GameServer.GameServer.InviteCode(me), "NOSUCH" })
			{
				TypeCode(player, code);
				Assert.NotNull(player.Find("validateNotification"));
				Assert.True(player.Find("validateNotification").activeInHierarchy);
				Assert.Contains(player.Server.Log, l => l == "/v1/social/invite 400");
				Assert.Empty((JArray)me.Data["friends"]);
				// Cancel closes the popup, which stays open after a refusal, so the next code
				// starts again from buttonInvite.
				player.Command("click CancelButton");
				player.Command("wait 1");
			}
		}
	}
}
